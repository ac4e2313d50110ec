/*
 * Saves and restores a two-step altar compartment. Placing an item saves step 1. On load that step
 * shows the placed renderers, disables the place interactable, and opens the second altar door. A
 * pickup made after that saves step 2, and on load step 2 hides and disables the two pickups at
 * indices 1 and 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class AltarPuzzleBlood : PuzzleBase
{
    public override void Initialize()
    {
        base.Initialize();

        // Replays the steps in order, so a saved step 2 runs LoadStep1 and then LoadStep2.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        interactables[0].enabled = false;
        foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
        {
            renderer.enabled = true;
        }

        FindObjectOfType<AltarPuzzle>().OpenSecondAltarDoor();
    }

    private void LoadStep2()
    {
        interactables[1].enabled = false;
        // The casts need interactables[1] and [2] to be PickUpInteractable; any other type throws
        // here.
        foreach (Renderer renderer in ((PickUpInteractable)interactables[1]).RenderersToDisable)
        {
            renderer.enabled = false;
        }
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;

        interactables[2].enabled = false;
        foreach (Renderer renderer in ((PickUpInteractable)interactables[2]).RenderersToDisable)
        {
            renderer.enabled = false;
        }
        interactables[2].GetComponent<SpriteRenderer>().enabled = false;
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
        }
        // A pickup only counts once the placement has been saved, so a pickup made while the step
        // is 0 is not recorded.
        if (interactable is PickUpInteractable && CurrentPuzzleStep == 1)
        {
            CurrentPuzzleStep = 2;
        }
    }
}
