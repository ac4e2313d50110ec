/*
 * When the rotate-release knob completes, enables the second interactable and subscribes to its
 * completion. It then removes the knob component and picks the second interactable up as a
 * PickUpInteractable.
 */
using UnityEngine;

public class MaskKnobPuzzle : PuzzleBase
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is RotateReleaseInteractable)
        {
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            Destroy(interactable);
           ((PickUpInteractable)interactables[1]).PickUp();
        }
    }
}
