/*
 * Enables the second interactable once the rotate interactable completes; nothing here subscribes
 * to that second interactable's completion.
 */
using UnityEngine;

public class OilPuzzle : PuzzleBase
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is RotateInteractable)
        {
            interactables[1].enabled = true;
        }
    }
}
