/*
 * Runs a two-step book puzzle: the book is picked up, then placed on the altar. LoadStep1 and
 * LoadStep2 rebuild the scene for a step already reached, and Initialize replays each step below
 * CurrentPuzzleStep, so a saved step of 2 runs both. InteractableCompleted handles live play: it
 * sets CurrentPuzzleStep and repeats the same scene changes. interactables[0] is the pickup, [1]
 * is the place target, and [2] is switched on and off together with [1].
 */
using UnityEngine;
using System.Collections.Generic;

public class BookInitPuzzle : PuzzleBase
{
	[SerializeField] private List<GameObject> parents;

	public override void Initialize()
	{
		base.Initialize();

		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i]();
		}
	}

	private void LoadStep1()
	{
		interactables[0].enabled = false;
		foreach (var renderer in ((PickUpInteractable)interactables[0]).RenderersToDisable)
		{
			renderer.enabled = false;
		}
		interactables[0].GetComponent<SpriteRenderer>().enabled = false;
		// At step 2 the book is already placed, so the place targets stay off.
		if (CurrentPuzzleStep < 2)
		{
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;

			interactables[2].enabled = true;
			interactables[2].onInteractableComplete += InteractableCompleted;
		}
	}

	private void LoadStep2()
	{
		foreach (var renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
		{
			renderer.enabled = true;
		}
		foreach (var parent in parents)
		{
			parent.SetActive(true);
		}
		// The static instance is used only after a search shows a Book2DInteractable exists in the
		// scene.
		if (FindObjectOfType<Book2DInteractable>() != null)
		{
			Book2DInteractable.instance.canInteractAgain = true;
		}
	}

	protected override void Start()
	{
		// The step list is filled before base.Start runs, and list order matches step numbers.
		puzzleStepMethods = new List<System.Action> { LoadStep1, LoadStep2 };

		base.Start();
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);

		// Picking up the book moves to step 1 and arms both place targets.
		if (interactable is PickUpInteractable)
		{
			CurrentPuzzleStep = 1;
			interactables[1].enabled = true;
			interactables[1].onInteractableComplete += InteractableCompleted;

			interactables[2].enabled = true;
			interactables[2].onInteractableComplete += InteractableCompleted;
		}

		if (interactable is PlaceInteractable)
		{
			FindObjectOfType<AltarPuzzleFlesh>().BookPlaced();
			CurrentPuzzleStep = 2;
			
			foreach (var parent in parents)
			{
				parent.SetActive(true);
			}
			if (FindObjectOfType<Book2DInteractable>() != null)
			{
				Book2DInteractable.instance.canInteractAgain = true;
			}

			// Both targets are turned off so the book cannot be placed a second time.
			interactables[1].enabled = false;
			interactables[2].enabled = false;
		}
	}

}
