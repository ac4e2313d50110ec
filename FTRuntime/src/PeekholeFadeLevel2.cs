/*
 * Runs the same eye blink as PeekholeFade, without the pulsing overlay and with all renderers in
 * spriteRenderers fading together to 0.3 and back. The localized line and the view-change
 * subscription happen on the first blink only; after that, each entry into myView redraws whether
 * the eye reacts, with about one chance in three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

public class PeekholeFadeLevel2 : PuzzleBase
{
	private Coroutine blink = null;
	[SerializeField] private List<SpriteRenderer> spriteRenderers;
	[SerializeField] private SimpleAudioEvent eye;
	[SerializeField] private LocalizedString textWho;
	[SerializeField] private Camera2DView myView;
	private bool playedText = false;

	protected override void Start()
	{
		base.Start();
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		// blink blocks overlapping runs, and eyeWorking stays false after each blink until
		// CheckEyeWorking redraws it on a later visit to myView.
		if (blink == null && eyeWorking)
		{
			blink = StartCoroutine(BlinkEye());

		}
	}

    bool eyeWorking = true;
	IEnumerator BlinkEye()
	{
        if (!eyeWorking)
            yield break;

		eye.Play(interactables[0].GetComponent<AudioSource>());
        eyeWorking = false;

		foreach (SpriteRenderer s in spriteRenderers)
		{          
			s.DOFade(0.3f, 0.5f);
		}

		yield return new WaitForSeconds(0.5f);

		if (!playedText)
		{
			CameraManager2D.instance.onViewChanged += CheckEyeWorking;
			playedText = true;
			UISpaceText.instance.ShowText(textWho.ToString());
		}

		yield return new WaitForSeconds(2f);

		foreach (SpriteRenderer s in spriteRenderers)
		{
			s.DOFade(1f, 0.5f);
		}

		yield return new WaitForSeconds(1f);

		// Cleared 3.5 s after the blink started: 0.5 s fade, 2 s hold, then 1 s covering the 0.5 s
		// restore fade.
		blink = null;
	}

    private void CheckEyeWorking(Camera2DView view)
    {
        if (view == myView)
        {
            // An else branch that sets false means re-entering the view can also leave the eye
            // unresponsive.
            if (Random.Range(0f, 1f) < 0.333f)
            {
                eyeWorking = true;
            }
            else eyeWorking = false;
        }
    }
}
