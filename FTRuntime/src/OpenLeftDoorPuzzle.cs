/*
 * Unlocks the left door in two stages: placing an item (PlaceInteractable) arms a second
 * interactable, and turning that one (RotateInteractable) opens the door. Opening swaps the old
 * door for the new one, turns the camera to backView, plays the unlock sounds and makes a jacket
 * wobble. Start registers three loaders, and Initialize replays those below CurrentPuzzleStep to
 * rebuild a saved state. BlockedDoor only records step 3.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class OpenLeftDoorPuzzle : PuzzleBase
{
	[SerializeField] private Camera2DView backView;
	[SerializeField] private GameObject oldDoor;
	[SerializeField] private GameObject newDoor;
	[SerializeField] private SimpleAudioEvent lockerUnlock;
	[SerializeField] private Transform jacket;
	[SerializeField] private SimpleAudioEvent lastKeySound;

	public override void Initialize()
	{
		base.Initialize();

		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i].Invoke();
		}
	}

	private void LoadStep1()
	{
		// Shows the item as already placed while keeping interactables[0] disabled; the cast
		// requires interactables[0] to be a PlaceInteractable.
		interactables[0].enabled = false;
		interactables[0].GetComponent<SpriteRenderer>().enabled = true;
		foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
		{
			renderer.enabled = true;
		}
		// interactables[1] is only armed if the save stopped at step 1, because from step 2 on the
		// turn is already done.
		if (CurrentPuzzleStep < 2)
		{
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;
		}
	}
	private void LoadStep2()
	{
		// At step 2 the old door sprite is hidden and the new door is shown; at step 3 both
		// actions are skipped, and only the old door's camera-view change is switched off.
		if (CurrentPuzzleStep < 3)
		{
			oldDoor.GetComponent<SpriteRenderer>().enabled = false;
			newDoor.SetActive(true);
		}
		oldDoor.GetComponent<ChangeCameraView2D>().enabled = false;

	}
	private void LoadStep3()
	{

	}


	protected override void Start()
	{
		puzzleStepMethods = new List<Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		base.Start();

	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		if (interactable is PlaceInteractable)
		{
			CurrentPuzzleStep = 1;
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;
		}
		if (interactable is RotateInteractable)
		{
			CurrentPuzzleStep = 2;
			CameraManager2D.instance.SetCameraNode(backView, E_ViewDirection.Back);
			// The live path deactivates the whole old door object, whereas LoadStep2 only hides
			// its sprite.
			oldDoor.SetActive(false);
			newDoor.SetActive(true);
			lockerUnlock.Play(transform.GetChild(0).GetComponent<AudioSource>());
			lastKeySound.Play(interactable.GetComponent<AudioSource>());
			StartCoroutine(DelayJacketWobble());
		}
	}

	// when you can open the door but are not gonna do it, so this part wont do anything.
	public void BlockedDoor()
	{
		CurrentPuzzleStep = 3;
	}

	IEnumerator DelayJacketWobble()
	{
		yield return new WaitForSeconds(0.25f);
		// Four 0.2 s rotations to z 1.5, -0.9, 0.5 and 0 make a damped swing that comes to rest
		// 0.8 s after the 0.25 s delay.
		Sequence sequence = DOTween.Sequence();
		sequence.Append(jacket.DORotate(new Vector3(0, 0, 1.5f), 0.2f).SetEase(Ease.OutSine));
		sequence.Append(jacket.DORotate(new Vector3(0, 0, -0.9f), 0.2f).SetEase(Ease.OutSine));
		sequence.Append(jacket.DORotate(new Vector3(0, 0, 0.5f), 0.2f).SetEase(Ease.OutSine));
		sequence.Append(jacket.DORotate(new Vector3(0, 0, 0f), 0.2f).SetEase(Ease.OutSine));
	}
}
