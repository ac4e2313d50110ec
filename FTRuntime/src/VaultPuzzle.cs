/*
 * Rechecks nine press buttons after each interactable completes, and tells the clock puzzle the
 * vault is done when they match one fixed on/off pattern.
 */
using UnityEngine;

public class VaultPuzzle : PuzzleBase
{
    private bool isOpened;

    [SerializeField] private ClockPuzzle clock;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (!isOpened)
        {
            // Requires interactables 0–8 to be PressButtonInteractable, in this order. Buttons 1,
            // 3, 4, 5 and 7 must be on, and buttons 0, 2, 6 and 8 must be off.
            if (!((PressButtonInteractable)interactables[0]).currentState &&
                ((PressButtonInteractable)interactables[1]).currentState &&
               !((PressButtonInteractable)interactables[2]).currentState &&
                ((PressButtonInteractable)interactables[3]).currentState &&
                ((PressButtonInteractable)interactables[4]).currentState &&
                ((PressButtonInteractable)interactables[5]).currentState &&
               !((PressButtonInteractable)interactables[6]).currentState &&
                ((PressButtonInteractable)interactables[7]).currentState &&
               !((PressButtonInteractable)interactables[8]).currentState)
            {
                CompletePuzzle();
            }
        }
    }

    private void CompletePuzzle()
    {
        clock.VaultCompleted();
    }
}
