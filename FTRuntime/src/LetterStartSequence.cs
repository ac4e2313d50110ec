/*
 * Enables the interactables in sequence: each completion enables and subscribes the next one in
 * the list, up to index 3, and an interactable not found in the list enables index 0.
 */
using UnityEngine;

public class LetterStartSequence : PuzzleBase
{
    protected override void Start()
    {
        base.Start();    
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        Debug.Log(interactable);
        if(isFinished && interactables.IndexOf(interactable) + 1 <= 3)
        {
            interactables[interactables.IndexOf(interactable) + 1].enabled = true;
            interactables[interactables.IndexOf(interactable) + 1].onInteractableComplete -= InteractableCompleted;
            interactables[interactables.IndexOf(interactable) + 1].onInteractableComplete += InteractableCompleted;

        }
    }
}
