/*
 * Animates smoke, shaking items and a swaying skirt while activated. Activate starts looping audio
 * with a fade-in, and it starts coroutines that rotate each listed item and the skirt's children
 * back and forth and restart themselves while activated remains true. The smoke sprite moves only
 * while the camera shows one of availableViews, and it is restarted or hidden on each view change.
 * Deactivate stops every coroutine, kills the tweens and resets all rotations to zero. Other code
 * reaches the component through the static instance, which the last one to wake overwrites.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmokeEffectBehaviour : MonoBehaviour
{
    public static SmokeEffectBehaviour instance;

    public bool activated = false;

    [SerializeField]
    private List<Camera2DView> availableViews;
    [SerializeField]
    private List<Transform> effectedTransforms;
    [SerializeField]
    private Transform skirtTransform;

    private Coroutine smoke;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        CameraManager2D.instance.onViewChanged += ChangedView;
    }

    private void ChangedView(Camera2DView view)
    {
        // Entering a listed view while activated restarts the pass from the left edge; any other
        // view stops the smoke and hides its sprite.
        if (availableViews.Contains(view) && activated)
        {
            if (smoke != null)
            {
                StopCoroutine("MoveSmoke");
            }
            smoke = StartCoroutine("MoveSmoke");
        }
        else
        {
            StopCoroutine("MoveSmoke");
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    private IEnumerator MoveSmoke()
    {
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<SpriteRenderer>().enabled = true;

        // Each pass picks a new height between -1 and 2. Moving from x -5.6 to 6 at 2.5 units per
        // second takes about 4.6 seconds.
        float minY = UnityEngine.Random.Range(-1f, 2f);
        float startX = -5.6f;

        transform.localPosition = new Vector3(startX, minY, 3.4f);

        while (transform.localPosition.x < 6f)
        {
            transform.localPosition += Vector3.right * 2.5f * Time.deltaTime;

            yield return null;
        }

        // Starts the next pass by name, so StopCoroutine("MoveSmoke") can still end the loop.
        smoke = StartCoroutine("MoveSmoke");
    }

    public void Activate()
    {
        activated = true;
        GetComponent<AudioSource>().Play();
        GetComponent<AudioSource>().volume = 0;
        GetComponent<AudioSource>().DOFade(1, 1);

        foreach (Transform trans in effectedTransforms)
        {
            // Only the last listed transform swings to the negative side; all the others swing to
            // the positive side.
            StartCoroutine(MoveItem(trans, effectedTransforms.IndexOf(trans) == effectedTransforms.Count - 1));
        }

        StartCoroutine(MoveSkirt());
    }

    public void Deactivate()
    {
        activated = false;
        // This also ends the MoveItem and MoveSkirt loops, which would otherwise only stop after
        // their current wait.
        StopAllCoroutines();
        GetComponent<SpriteRenderer>().enabled = false;

        GetComponent<AudioSource>().Stop();
        
        foreach (Transform trans in effectedTransforms)
        {
            trans.DOKill();
            trans.localEulerAngles = Vector3.zero;
        }

        foreach (Transform trans in skirtTransform)
        {
            trans.DOKill();
            trans.localEulerAngles = Vector3.zero;
        }
    }

    private IEnumerator MoveItem(Transform item, bool reverse = false)
    {
        // An item at exactly zero is first set to -10 degrees, so its first tween has a visible
        // swing.
        if (item.localEulerAngles.z == 0)
        {
            item.localEulerAngles = new Vector3(0, 0, -10f);
        }

        float endRotation = 0;

        if (reverse)
        {
            endRotation = UnityEngine.Random.Range(-8f, -12f);
        }
        else
        {
            endRotation = UnityEngine.Random.Range(8f, 12);
        }

        float duration = UnityEngine.Random.Range(0.5f, 0.8f);
        item.DORotate(new Vector3(0, 0, endRotation), duration).SetEase(Ease.OutCubic);

        yield return new WaitForSeconds(duration);
        if (activated)
        {
            StartCoroutine(MoveItem(item, reverse));
        }
    }

    private IEnumerator MoveSkirt()
    {
        float duration = UnityEngine.Random.Range(0.5f, 0.8f);
        float endRotation = UnityEngine.Random.Range(12f, 16f);

        float count = 0;
        // Only the first nine children move. Child n goes to endRotation times n over 8, so with
        // 16 degrees child 0 stays at 0, child 4 goes to 8 and child 8 goes to 16.
        foreach (Transform trans in skirtTransform)
        {
            if (count < 9)
            {
                trans.DORotate(new Vector3(0, 0, endRotation * (count / 8.0f)), duration).SetEase(Ease.OutCubic);
            }

            count++;
        }

        yield return new WaitForSeconds(duration);

        // A second, smaller swing of 2 to 4 degrees follows the 12 to 16 degree one before the
        // cycle repeats.
        duration = UnityEngine.Random.Range(0.5f, 0.8f);
        endRotation = UnityEngine.Random.Range(2f, 4f);
        count = 0;
        foreach (Transform trans in skirtTransform)
        {
            if (count < 9)
            {
                trans.DORotate(new Vector3(0, 0, endRotation * (count / 8.0f)), duration).SetEase(Ease.OutCubic);
            }
            count++;
        }

        yield return new WaitForSeconds(duration);

        if (activated)
        {
            StartCoroutine(MoveSkirt());
        }
    }
}
