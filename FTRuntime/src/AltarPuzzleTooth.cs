/*
 * Saves and restores the tooth compartment. A displace completion saves step 1, which on load
 * opens the altar's first door and sets the slider back down. A pickup saves step 2, which hides
 * that item.
 */
using System.Collections.Generic;
using UnityEngine;

public class AltarPuzzleTooth : PuzzleBase
{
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
        FindObjectOfType<AltarPuzzle>().OpenFirstAltarDoor();

        interactables[0].enabled = false;
        // Moves the disabled slider down 1.055446 units to put it back at its pushed-down
        // position.
        interactables[0].transform.localPosition -= 1.055446f * Vector3.up;
    }

    private void LoadStep2()
    {
        interactables[1].enabled = false;
        foreach (Renderer renderer in ((PickUpInteractable)interactables[1]).RenderersToDisable)
        {
            renderer.enabled = false;
        }
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;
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

        if (interactable is DisplaceInteractable)
        {
            CurrentPuzzleStep = 1;
        }
        // Sets step 2 directly whatever the current step is. On load LoadStep1 still runs first.
        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 2;
        }
    }
}
