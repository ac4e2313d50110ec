/*
 * Tracks a two-item pickup puzzle as a step count, and on Initialize replays one loader per
 * completed step to disable and hide items already taken. Start registers the loaders in order,
 * and InteractableCompleted sets the count from which item finished.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PickUpPuzzle2D : PuzzleBase
{
    public override void Initialize()
    {
        base.Initialize();
        // With CurrentPuzzleStep 2, LoadStep1 then LoadStep2 run, so both items stay hidden.
        for (int i = 0; i < CurrentPuzzleStep; i++)
            puzzleStepMethods[i]();
    }

    // Methods that can be called to set the state of the Puzzle.
    void LoadStep1()
    {
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        foreach (var item in ((PickUpInteractable)interactables[0]).RenderersToDisable)
            item.enabled = false;
    }
    void LoadStep2()
    {
        interactables[1].enabled = false;
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;
        foreach (var item in ((PickUpInteractable)interactables[1]).RenderersToDisable)
            item.enabled = false;
    }

    // Handle whatever we need at startup.
    protected override void Start()
    {
        // The list is built before base.Start is called, and position i loads the state for
        // interactables[i].
        puzzleStepMethods = new List<Action>();

        // Add every step we have.
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Index 0 sets step 1; any other index, including -1 when the interactable is not in the
        // list, sets step 2.
        if (interactables.IndexOf(interactable) == 0)
            CurrentPuzzleStep = 1;
        else
            CurrentPuzzleStep = 2;
    }
}
