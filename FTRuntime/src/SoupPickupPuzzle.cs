/*
 * A one-step puzzle. Completing any interactable sets CurrentPuzzleStep to 1. Initialize then
 * replays the step methods up to that step, so LoadStep1 hides and disables the first
 * interactable.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoupPickupPuzzle : PuzzleBase
{
    public override void Initialize()
    {
        base.Initialize();
        // Replays steps 0 to CurrentPuzzleStep-1 in order; at step 1 only LoadStep1 runs.
        for (int x = 0; x < CurrentPuzzleStep; x++)
        {
            puzzleStepMethods[x].Invoke();
        }
    }

    private void LoadStep1()
    {
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
    }

    //RUNS ON PUZZLE START
    protected override void Start()
    {
        //Set puzzle step methods
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);

        base.Start();
    }

    //Happens when an interactable has been completed
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        CurrentPuzzleStep = 1;
    }
}
