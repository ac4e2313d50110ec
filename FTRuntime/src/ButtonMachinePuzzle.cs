/*
 * Checks that interactables are completed in the order set through SetIndexes. A completion whose
 * position in the interactables list matches the next expected index advances the sequence. A
 * wrong one resets the sequence and the main machine puzzle. When the whole sequence is done,
 * every interactable is turned green.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonMachinePuzzle : PuzzleBase
{
    /// <summary>
    /// Must be set through SetIndexes before any interactable completes, because the order check
    /// reads it directly.
    /// </summary>
    private List<int> indexes;

    private int index;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if (IsFinished)
        {
            return;
        }
        base.InteractableCompleted(isFinished, interactable);

        // Example: with indexes {2,0,1}, completing interactables 2, 0, 1 brings index to 3 and
        // finishes the puzzle. Completing 1 first sends index back to 0.
        if (interactables.IndexOf(interactable) == indexes[index])
        {
            index++;

            if (index == indexes.Count)
            {
                CompletePuzzle();
            }
        }
        else
        {
            index = 0;
            MachineMainPuzzle.instance.Reset();
        }
    }

    private void CompletePuzzle()
    {
        IsFinished = true;

        foreach (InteractableBase ib in interactables)
        {
            ib.ShouldUpdateColor = false;

            ib.GetComponent<MeshRenderer>().material.color = Color.green;
        }
    }

    public void SetIndexes(List<int> newIndexes)
    {
        indexes = newIndexes;
    }
}
