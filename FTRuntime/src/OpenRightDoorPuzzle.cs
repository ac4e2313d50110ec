/*
 * Unlocks the right door in two stages, like the left door, but the first stage can also be
 * finished through zoomedOutInteractable. That path disables interactables[0], moves the camera to
 * thisView facing forward and arms interactables[1], just as placing the item in the close view
 * does. Turning the RotateInteractable sets step 2, plays the sounds, turns the camera to backView
 * and replaces the old door and its key with the new door. Start registers two loaders, and
 * Initialize replays those below CurrentPuzzleStep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpenRightDoorPuzzle : PuzzleBase
{
	[SerializeField] private Camera2DView thisView;
	[SerializeField] private Camera2DView backView;
	[SerializeField] private GameObject oldDoor;
	[SerializeField] private GameObject keyoldDoor;
	[SerializeField] private GameObject newDoor;
	[SerializeField] private SimpleAudioEvent openEvent;
	[SerializeField] private SimpleAudioEvent lastKeySound;
	[SerializeField] private PlaceInteractable zoomedOutInteractable;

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
		interactables[0].enabled = false;
		interactables[0].GetComponent<SpriteRenderer>().enabled = true;
		foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
		{
			renderer.enabled = true;
		}
		// interactables[1] is only armed if the save stopped at step 1; at step 2 the door is
		// already open.
		if (CurrentPuzzleStep < 2)
		{
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;
		}
	}
	private void LoadStep2()
	{
		oldDoor.GetComponent<SpriteRenderer>().enabled = false;
		keyoldDoor.GetComponent<SpriteRenderer>().enabled = false;
		oldDoor.GetComponent<ChangeCameraView2D>().enabled = false;
		newDoor.SetActive(true);
	}

	protected override void Start()
	{
		puzzleStepMethods = new List<Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		base.Start();
		zoomedOutInteractable.onInteractableComplete += ZoomedOutDone;
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		if (interactable is PlaceInteractable)
		{
			// Placing the item in the close view disables the zoomed-out counterpart, so only one
			// of the two paths can complete step 1.
			zoomedOutInteractable.enabled = false;
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;
			CurrentPuzzleStep = 1;
		}
		if (interactable is RotateInteractable)
		{
			CurrentPuzzleStep = 2;
			// open door sound met de transform van het eerste object.
			openEvent.Play(transform.GetChild(0).GetComponent<AudioSource>());
			CameraManager2D.instance.SetCameraNode(backView, E_ViewDirection.Back);
			lastKeySound.Play(interactable.GetComponent<AudioSource>());
			// These are the same three changes as in LoadStep2, so the live and restored scenes
			// match.
			oldDoor.GetComponent<SpriteRenderer>().enabled = false;
			keyoldDoor.GetComponent<SpriteRenderer>().enabled = false;
			oldDoor.GetComponent<ChangeCameraView2D>().enabled = false;
			newDoor.SetActive(true);

		}
	}
	private void ZoomedOutDone(bool isFinished, InteractableBase interactable)
	{
		interactables[0].enabled = false;
		CameraManager2D.instance.SetCameraNode(thisView, E_ViewDirection.Forward);
		interactables[1].enabled = true;
		interactables[1].onInteractableComplete += InteractableCompleted;
		CurrentPuzzleStep = 1;
	}
}
