/*
 * Runs a scripted talk with a character, one voiced line at a time. Each time an interactable
 * completes, the next click release is subscribed once. That release either clears the text
 * already on screen or moves on to the next of five lines. A line shows localized text, plays a
 * voice clip, and loops the mouth animation for as long as the clip lasts. The fifth line also
 * turns on the pocket camera view, and the first camera change to that view opens the pocket.
 * Saved step 1 swaps the closet figure for the standing one, and the eyes blink on their own all
 * the time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using TMPro;
using DG.Tweening;

public class AlbertTalkPuzzle : PuzzleBase
{
    [SerializeField]
    LocalizedString rememberText;

    [SerializeField]
    LocalizedString daughterText;

    [SerializeField]
    LocalizedString trappedText;

    [SerializeField]
    LocalizedString wayOutText;

    [SerializeField]
    LocalizedString pocketText;

    [SerializeField]
    private TMP_Text text;

    /// <summary>
    /// How many lines have been spoken. It goes 1 to 5 and is set back to 4 after the fifth line,
    /// so every later click repeats the pocket line.
    /// </summary>
    int count = 0;

    Coroutine textRoutine;

    string string1 = "I remember now.";
    string string2 = "It's you, my daughter.";
    string string3 = "Look into my pocket.";

    bool ready = false;

    [SerializeField]
    private GameObject standingAlbertInCloset;

    [SerializeField]
    private GameObject standingAlbert;

    [SerializeField]
    private ChangeCameraView2D pocketView;

    [SerializeField]
    private Animator mouthAnimator;

    [SerializeField]
    private AudioClip VoiceOver1;
    [SerializeField]
    private AudioClip VoiceOver2;
    [SerializeField]
    private AudioClip VoiceOver3;
    [SerializeField]
    private AudioClip VoiceOver4;
    [SerializeField]
    private AudioClip VoiceOver5;

    [SerializeField]
    private GameObject closedPocket;

    [SerializeField]
    private GameObject openPocket;

    //EyeBlink
    [SerializeField]
    private Sprite eyeOpen;
    [SerializeField]
    private Sprite eyeClosed;
    [SerializeField]
    private SpriteRenderer eyeRenderer;

    /// <summary>
    /// Holds the running mouth-sync coroutine so a new line or a view change can stop it before it
    /// finishes.
    /// </summary>
    Coroutine talkRoutine;

    public override void Initialize()
    {
        base.Initialize();

        // Replays every saved step in order. This list has one entry, so CurrentPuzzleStep must be
        // 0 or 1.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    /// <summary>
    /// Restores step 1 after loading. It makes the same sprite swap as ReadyToMove but does not set
    /// the step again.
    /// </summary>
    private void LoadStep1()
    {
        standingAlbertInCloset.SetActive(false);
        standingAlbert.SetActive(true);
    }

    protected override void Start()
    {
        // The step list is built before base.Start is called, so it already exists when Initialize
        // indexes into it.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);

        base.Start();

        StartCoroutine(BlinkEyes());
    }

    IEnumerator BlinkEyes()
    {
        while(true)
        {
            // Waits a random 2 to 6 seconds, then shows the closed-eye sprite for 0.1 s. The loop
            // never ends and runs for the object's whole life.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 6f));
            eyeRenderer.sprite = eyeClosed;
            yield return new WaitForSeconds(0.1f);
            eyeRenderer.sprite = eyeOpen;
        }
    }

    /// <summary>
    /// Keeps the mouth moving for exactly the clip's length. It restarts the one-shot animation
    /// each time normalizedTime passes 1. For example, a 3 s clip with a 0.5 s mouth cycle restarts
    /// it about six times.
    /// </summary>
    IEnumerator CheckAnimationTiming(AudioClip clip)
    {
        float totalTime = clip.length;
        float timeStartTime = Time.timeSinceLevelLoad;

        while(Time.timeSinceLevelLoad - timeStartTime < totalTime)
        {
            if (mouthAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
            {
                mouthAnimator.Play("AlbertMouthAnim", 0, 0f);
            }

            yield return null;
        }

        // Play followed by Update(0f) applies the first frame at once, so the animator is disabled
        // with the mouth resting closed rather than mid-frame.
        mouthAnimator.Play("AlbertMouthAnim", 0, 0f);
        mouthAnimator.Update(0f);
        mouthAnimator.enabled = false;

        talkRoutine = null;
    }

    /// <summary>
    /// Runs on the first camera view change after a line starts. It removes itself from the event,
    /// silences the AudioSource on the first child, and resets the mouth the same way
    /// CheckAnimationTiming does when it ends.
    /// </summary>
    void StopVoiceOver(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= StopVoiceOver;
        transform.GetChild(0).GetComponent<AudioSource>().Stop();

        if(talkRoutine != null)
        {
            StopCoroutine(talkRoutine);

            mouthAnimator.Play("AlbertMouthAnim", 0, 0f);
            mouthAnimator.Update(0f);
            mouthAnimator.enabled = false;

            talkRoutine = null;
        }
    }

    void PlayText(Vector2 screenPoint, float duration, float distance)
    {
        // The handler removes itself on every release, so each completed interactable allows only
        // one click to be handled.
        InputProcessor.instance.onClickRelease -= PlayText;

        // A line only advances when no text is showing. Otherwise this click just clears the shown
        // text and count stays the same.
        if (UISpaceText.instance.textShowing == null)
        {
            CameraManager2D.instance.onViewChanged += StopVoiceOver;

            if (talkRoutine != null)
            {
                StopCoroutine(talkRoutine);
            }

            count++;

            mouthAnimator.enabled = true;
            mouthAnimator.Play("AlbertMouthAnim", 0, 0f);

            if (count == 1)
            {
                UISpaceText.instance.ShowText(rememberText.ToString(), false);
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(VoiceOver1);

                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver1));
            }
            if (count == 2)
            {
                UISpaceText.instance.ShowText(daughterText.ToString(), false);
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(VoiceOver2);

                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver2));
            }
            if (count == 3)
            {
                UISpaceText.instance.ShowText(trappedText.ToString(), false);
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(VoiceOver3);

                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver3));
            }
            if (count == 4)
            {
                UISpaceText.instance.ShowText(wayOutText.ToString(), false);
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(VoiceOver4);

                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver4));
            }

            if (count == 5)
            {
                UISpaceText.instance.ShowText(pocketText.ToString(), false);
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(VoiceOver5);

                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver5));
                // Sets count back to 4 so the next click increments it to 5 and repeats this line,
                // with its pocket view and view check, rather than going past the end.
                count = 4;

                pocketView.enabled = true;
                CameraManager2D.instance.onViewChanged += CheckView;
                return;
            }
        }
        else
        {
            UISpaceText.instance.ShowText("", false);
        }
    }

    /// <summary>
    /// Runs only once the camera reaches the pocket view. It then unsubscribes and opens the pocket
    /// after a short delay.
    /// </summary>
    void CheckView(Camera2DView view)
    {
        if (view == pocketView.view)
        {
            CameraManager2D.instance.onViewChanged -= CheckView;

            StartCoroutine(DelayOpen());
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Subscribes to the next click release only. PlayText removes itself when it runs, so
        // another completion is needed for the line after.
        InputProcessor.instance.onClickRelease += PlayText;
    }

    /// <summary>
    /// Types the string onto the text field one character every 0.05 s. For example, "abc" shows
    /// "a", "ab", then "abc" over about 0.15 s.
    /// </summary>
    IEnumerator ShowText(string textString)
    {
        int currentCount = 0;
        while (currentCount < textString.Length)
        {
            currentCount++;
            text.text = textString.Substring(0, currentCount);
            yield return new WaitForSeconds(0.05f);
        }

        text.text = textString;
        textRoutine = null;
    }

    /// <summary>
    /// Saves step 1 and clears the on-screen text before swapping the closet figure for the
    /// standing one, so the step is kept when it is reloaded.
    /// </summary>
    public void ReadyToMove()
    {
        CurrentPuzzleStep = 1;

        text.text = "";

        standingAlbertInCloset.SetActive(false);
        standingAlbert.SetActive(true);
    }

    public IEnumerator DelayOpen()
    {
        // Waits 0.3 s after the camera arrives, then swaps the closed pocket for the open one.
        yield return new WaitForSeconds(0.3f);

        openPocket.SetActive(true);
        closedPocket.SetActive(false);
    }
}
