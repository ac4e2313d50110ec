/*
 * Whenever a mask reports completion, counts the masks with isCorrect set and ejects the floppy
 * once every mask is correct.
 */
using UnityEngine;

public class MaskPuzzle : PuzzleBase
{
    [SerializeField] private EjectFloppy maskFloppy;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        int correctCount = 0;

        // The foreach casts each entry to MaskDragInteractable, so every interactable here must be
        // one.
        foreach(MaskDragInteractable mask in interactables)
        {
            if(mask.isCorrect)
            {
                correctCount++;
            }
        }

        if(correctCount == interactables.Count)
        {
            Debug.Log("Complete!!!!!!!!!!!!!!!");
            CompletePuzzle();
        }
    }

    private void CompletePuzzle()
    {
        maskFloppy.Eject();
    }
}
