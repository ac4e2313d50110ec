/*
 * Records six answer flags; once all six are true, it tells the flesh altar puzzle the book is
 * done and, after a 0.2 second delay, completes the puzzle. Completing closes the book, opens the
 * altar's third door and plays the close sound. Complete can also be called directly with
 * playAudio false, which skips the sound and passes the same flag to OpenThirdDoor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class BookPuzzle : PuzzleBase
{
    public static BookPuzzle instance;

    /// <summary>
    /// One flag per answer slot; Answer throws IndexOutOfRangeException for an index outside 0 to
    /// 5.
    /// </summary>
    bool[] answers = new bool[6];
    bool completed = false;

    [SerializeField]
    Camera2DView altar;

    [SerializeField]
    ChangeCameraView2D link;

    [SerializeField]
    GameObject bookVisual;
    [SerializeField]
    GameObject bookVisualDone;

    [SerializeField]
    AudioEvent closeBookEvent;

    AudioSource myAudio;
    [SerializeField]
    GameObject bookOpenSmall;
    [SerializeField]
    GameObject bookClosedSmall;

    [SerializeField]
    GameObject bookOpenMedium;
    [SerializeField]
    GameObject bookClosedMedium;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        myAudio = GetComponent<AudioSource>();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
    }

   
    public bool Answer(int index, bool answer)
    {
        if (!completed)
        {
            answers[index] = answer;
            // Returns true on the call that makes all six flags true; completed is set here so
            // later calls are ignored, and Complete runs after DelayComplete's wait.
            if (answers.Count(a => a) == 6)
            {
                completed = true;
                FindObjectOfType<AltarPuzzleFlesh>().BookDone();
                StartCoroutine(DelayComplete());
                return true;

            }
        }
        return false;
    }

    IEnumerator DelayComplete()
    {
        yield return new WaitForSeconds(0.2f);
        Complete();
    }

    public void Complete(bool playAudio = true)
    {
        if (playAudio)
        {
            closeBookEvent.Play(myAudio);
        }
        completed = true;
        FindObjectOfType<AltarPuzzle>().OpenThirdDoor(playAudio);
        bookVisual.SetActive(false);
        // Also hides every direct child of this object.
        foreach(Transform c in transform)
        {
            c.gameObject.SetActive(false);
        }
        bookVisualDone.SetActive(true);
        // Stores the resting position before lifting the closed book 0.3 up, so the tween drops it
        // back there over 0.5 seconds with a bounce.
        Vector3 pos = bookVisualDone.transform.localPosition;
        bookVisualDone.transform.localPosition += Vector3.up * 0.3f;
        bookVisualDone.transform.DOLocalMove(pos, 0.5f).SetEase(Ease.OutBounce);
        // Disables the ChangeCameraView2D link, then replaces the small and medium open books with
        // closed ones.
        link.enabled = false;
        bookOpenSmall.SetActive(false);
        bookClosedSmall.SetActive(true);
        bookOpenMedium.SetActive(false);
        bookClosedMedium.SetActive(true);

    }
}
