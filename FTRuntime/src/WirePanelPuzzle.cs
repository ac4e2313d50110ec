/*
 * Puzzle with no behaviour of its own: start-up and completion handling go straight to PuzzleBase.
 */
using UnityEngine;

public class WirePanelPuzzle : PuzzleBase
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
    }
}
