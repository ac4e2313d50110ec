/*
 * Runs a one-step soup-table scene with a preta character and the puzzle's first interactable.
 * Start plays the preta's general sound on that interactable's AudioSource. When the interactable
 * completes, the preta object is hidden and the interactable disabled. A coroutine then shows
 * localized text and plays a voice-over, and three seconds later plays the duck sound and drops
 * the interactable down. Reset plays the general sound and puts the interactable back at its start
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PretaSoupTable : PuzzleBase
{
	[SerializeField] private GameObject preta;

	[SerializeField] private SimpleAudioEvent PretaGeneral;
	[SerializeField] private SimpleAudioEvent PretaDuck;

	[SerializeField] private LocalizedString textString;
	[SerializeField] private AudioClip voiceOver1;

	protected override void Start()
	{
		base.Start();
		PretaGeneral.Play(interactables[0].GetComponent<AudioSource>(), 0);
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		// The coroutine runs on this component, so hiding the preta object on the next line does
		// not stop it.
		StartCoroutine(MovePreta(interactable.transform));
		preta.SetActive(false);
		interactable.enabled = false;
	}

	private void StopVoiceOver(Camera2DView view)
	{
		CameraManager2D.instance.onViewChanged -= StopVoiceOver;
		GetComponent<AudioSource>().Stop();
	}

	private IEnumerator MovePreta(Transform moveTransform)
	{
		UISpaceText.instance.ShowText(textString.ToString(), false);
		
		GetComponent<AudioSource>().PlayOneShot(voiceOver1);
		
		// Stops the voice-over on the next camera view change; the handler then removes itself, so
		// it fires only once.
		CameraManager2D.instance.onViewChanged += StopVoiceOver;
		Debug.Log("ADAWDAWDAWD");
		
		yield return new WaitForSeconds(3);
		
		PretaDuck.Play(interactables[0].GetComponent<AudioSource>(), 0);
		// Moves the completed interactable down to local y -8.57 over half a second, three seconds
		// after the text appears.
		moveTransform.DOLocalMoveY(-8.57f, 0.5f);
	}

	public void Reset()
	{
		
		PretaGeneral.Play(interactables[0].GetComponent<AudioSource>(), 0);
		// Puts the interactable back at a fixed local position, undoing the drop in MovePreta.
		interactables[0].transform.localPosition = new Vector3(6.366563f,-5.93f,0);
		
		
		PretaGeneral.Play(interactables[0].GetComponent<AudioSource>(), 0);
	}
}
