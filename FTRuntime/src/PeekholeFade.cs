/*
 * Handles a peephole. Until the player enters myView, a white overlay pulses between alpha 0.5 and
 * 0 every 0.5 s; entering the view, or restoring step 1, stops the pulse, hides the overlay and
 * unsubscribes. Clicking the eye plays a sound, fades spriteRenderers[0] to 0.3 and brings it back
 * after 2 s, and the first blink also shows a localized line. After that first blink, every return
 * to myView redraws whether the eye will react again, with about one chance in three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

public class PeekholeFade : PuzzleBase
{
    private Coroutine blink = null;
    [SerializeField] private List<SpriteRenderer> spriteRenderers;
    private Coroutine blinkSmall = null;
    [SerializeField] private Camera2DView myView;
    [SerializeField] private SpriteRenderer fadeWhite;
    [SerializeField] private SimpleAudioEvent eyeSound;
    [SerializeField] private LocalizedString textWho;
    private bool playedText = false;

    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        base.Start();
        CameraManager2D.instance.onViewChanged += CheckView;

        blinkSmall = StartCoroutine(BlinkSmallPeek());

    }
    private void LoadStep1()
    {
        CameraManager2D.instance.onViewChanged -= CheckView;
        StopCoroutine(blinkSmall);
        // Stopping the coroutine leaves the current colour tween running, so the renderer is
        // disabled to hide the overlay whatever its alpha is.
        fadeWhite.enabled = false;
    }

    private void CheckView(Camera2DView view)
    {
        if (myView == view)
        {
            CurrentPuzzleStep = 1;
            CameraManager2D.instance.onViewChanged -= CheckView;
            StopCoroutine(blinkSmall);
            fadeWhite.enabled = false;
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
        // blink blocks overlapping runs, and eyeWorking stays false after a blink until
        // CheckEyeWorking redraws it.
        if (blink == null && eyeWorking)
        {
            blink = StartCoroutine(BlinkEye());

        }
    }
    IEnumerator BlinkSmallPeek()
    {
        while (true)
        {
            fadeWhite.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.5f), 0.5f);
            yield return new WaitForSeconds(0.5f);
            fadeWhite.DOColor(new Color(1.0f, 1.0f, 1.0f, 0f), 0.5f);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Starts true, is cleared by every blink, and is only set again by CheckEyeWorking.
    /// </summary>
    bool eyeWorking = true;
    IEnumerator BlinkEye()
    {
        if (!eyeWorking)
            yield break;
        eyeWorking = false;
        eyeSound.Play(interactables[0].GetComponent<AudioSource>());

       
        spriteRenderers[0].DOFade(0.3f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        if (!playedText)
        {
            // playedText ensures both the text and this subscription happen only once.
            CameraManager2D.instance.onViewChanged += CheckEyeWorking;
            playedText = true;
            UISpaceText.instance.ShowText(textWho.ToString());
        }
        yield return new WaitForSeconds(2f);
        spriteRenderers[0].DOFade(1f, 0.5f);
        yield return new WaitForSeconds(1f);

        // One blink lasts 3.5 s: a 0.5 s fade down, a 2 s hold, then the restore fade plus 0.5 s
        // before another blink may start.
        blink = null;
    }

    private void CheckEyeWorking(Camera2DView view)
    {
        if(view == myView)
        {
            // Returns true for about one draw in three; the else branch also sets false, so
            // re-entering the view can switch a working eye off again.
            if (Random.Range(0f,1f) < 0.333f)
            {
                eyeWorking = true;
            }
            else eyeWorking = false;
        }
                    
    }
}
