/*
 * Smoke that follows a set of camera views and wobbles until it fades away. Start hooks
 * ViewChanged to the camera manager and records the local position. The first matching view
 * triggers the puzzle effect and a slow five-second descent, and later matching views get a short
 * settle. OnEnable starts the per-child wobble loops, and DisableSmoke stops the following, fades
 * the audio, then deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SmokeBehaviour : MonoBehaviour
{
    [SerializeField] List<Camera2DView> views;
    Vector3 startPos;
    bool firstView = true;
    [SerializeField] SimpleAudioEvent smokeFillsRoom;
    void Start()
    {
        CameraManager2D.instance.onViewChanged += ViewChanged;
        smokeFillsRoom.Play(GetComponent<AudioSource>(), 1);
        startPos = transform.localPosition;
    }

    void ViewChanged(Camera2DView newView)
    {
        if (views.Contains(newView))
        {
            if (firstView)
            {
                ClockTimePuzzle.instance.CanPlayFirstEffect();

                // Passing false keeps the local offset, so the startPos-based placement is
                // relative to the new view.
                transform.SetParent(newView.transform, false);
                transform.localPosition = startPos + Vector3.up*2;
                transform.DOLocalMoveY(startPos.y, 5).SetEase(Ease.OutCirc);
                firstView = false;
            }
            else
            {
                // Stops any unfinished descent so it doesn't fight the new short move; child
                // wobble tweens are untouched.
                transform.DOKill();

                transform.SetParent(newView.transform, false);
                transform.localPosition = startPos + Vector3.up * 0.3f;
                transform.DOLocalMoveY(startPos.y, 0.3f).SetEase(Ease.OutCirc);
            }
        }
    }

    void OnEnable()
    {
        // Only direct children wobble, each on its own independent loops.
        foreach (Transform t in transform)
        {
            StartCoroutine(ChangeScale(t));
            StartCoroutine(ChangeRotation(t, 90));
        }
    }

    IEnumerator ChangeScale(Transform t)
    {
        var time = Random.Range(1.67f, 2.3f);
        var targetScale = Random.Range(1f, 1.3f);
        t.DOScale(targetScale, time).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(time);
        // Each pass starts a fresh coroutine, so the loop runs until the object is deactivated.
        StartCoroutine(ChangeScale(t));
    }

    IEnumerator ChangeRotation(Transform t, float LastRotation)
    {
        var time = Random.Range(1.91f, 2.1f);
        // The step drifts from the previous step: the first step is 85–95 degrees, and after 87
        // the next is 82–92.
        var rotation = Random.Range(LastRotation - 5, LastRotation + 5);
        t.DORotate(new Vector3(0,0, t.localEulerAngles.z + rotation), time).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(time);
        StartCoroutine(ChangeRotation(t, rotation));
    }

    public void DisableSmoke()
    {
        CameraManager2D.instance.onViewChanged -= ViewChanged;
        // Unsubscribing first means no view change can move the smoke while the five-second fade
        // runs.
        GetComponent<AudioSource>().DOFade(0, 5).OnComplete(TurnOff);
    }

    void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
