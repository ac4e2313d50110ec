/*
 * Runs a two-step talking-preta scene. The first completion of the interactable shows localized
 * text and plays a voice-over. After a wait that scales with the text's length, it re-enables the
 * interactable and re-subscribes to its completion event. The second completion (talked is true)
 * stops the looping sound, plays the duck sound, clears the text and moves the preta down. Reset
 * restores the looping sound, position, text and subscription. Two AudioSources are needed: the
 * first for preta sounds, the second for the voice-over.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;

using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class PretaTalk : PuzzleBase
{
	[SerializeField] private TMP_Text text;

	[SerializeField] LocalizedString youKnowText;

	[SerializeField] SimpleAudioEvent PretaGeneral;
	[SerializeField] SimpleAudioEvent PretaMove;
	[SerializeField] SimpleAudioEvent PretaDuck;
	[SerializeField] private AudioClip voiceOver1;

	/// <summary>
	/// Set by ShowText; it makes the next completion take the duck-and-hide branch instead of
	/// showing the text again.
	/// </summary>
	private bool talked = false;
	
	protected override void Start()
	{
		base.Start();
		PretaGeneral.Play(GetComponent<AudioSource>(), 0);
	}

	private bool firstTimeDone = false;
	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		if (talked)
		{
			// Turns off looping so the duck sound plays once instead of repeating.
			GetComponent<AudioSource>().loop = false;
			
			PretaDuck.Play(GetComponent<AudioSource>(),0);
			
			text.text = "";
			interactable.enabled = false;
			talked = false;
			// Moves this preta down to local y -11.39 over one second; Reset moves it back to
			// -5.981.
			transform.DOLocalMoveY(-11.39f, 1);
			return;
		}

		if (!firstTimeDone)
		{
			firstTimeDone = true;
		}
		
		StartCoroutine(ShowText(youKnowText.ToString()));
	}

	private void StopVoiceOver(Camera2DView view)
	{
		CameraManager2D.instance.onViewChanged -= StopVoiceOver;
		// Index 1 is the second AudioSource, which carries the voice-over, so the preta's own
		// sounds on the first keep playing.
		GetComponents<AudioSource>()[1].Stop();
	}

	private IEnumerator ShowText(string textString)
	{
		// Displays youKnowText itself; the parameter is used only for its length in the wait loop.
		UISpaceText.instance.ShowText(youKnowText.ToString(), false);

		GetComponents<AudioSource>()[1].PlayOneShot(voiceOver1);
		CameraManager2D.instance.onViewChanged += StopVoiceOver;
		talked = true;
		// Waits 0.05 s per character, e.g. 40 characters give about 2 s, before the interactable
		// can be used again.
		for (int i = 0; i < textString.Length; i++)
		{
			yield return new WaitForSeconds(0.05f);
		}

		interactables[0].enabled = true;
		// Removing the handler before adding it keeps repeated calls from stacking duplicate
		// subscriptions.
		interactables[0].onInteractableComplete -= InteractableCompleted;
		interactables[0].onInteractableComplete += InteractableCompleted;
	}

	public void Reset()
	{
		// Re-enables looping, which the duck branch turned off.
		GetComponent<AudioSource>().loop = true;
		
		PretaGeneral.Play(GetComponent<AudioSource>(), 0);
		
		transform.DOLocalMoveY(-5.981f, 0.1f);
		text.text = "";
		interactables[0].enabled = true;
		interactables[0].onInteractableComplete -= InteractableCompleted;
		interactables[0].onInteractableComplete += InteractableCompleted;
		
	}
}
