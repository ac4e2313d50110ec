/*
 * Runs the pawn placement stage. EnablePlacementPoints turns on each RailPlaceInteractable and its
 * collider and subscribes to its completion. Once the base handler reports the whole puzzle
 * finished, the sliders of the linked movement puzzle are enabled.
 */
using UnityEngine;

public class MazePlacementPuzzle : PuzzleBase
{
    public MazeMovementPuzzle mazeMovementPuzzle;

    protected override void Start()
    {
        base.Start();
    }

    public void EnablePlacementPoints()
    {
        Debug.Log("Enabling placement points");
        foreach (InteractableBase interactable in interactables)
        {
            if (interactable is RailPlaceInteractable placementInteractable)
            {
                placementInteractable.enabled = true;
                placementInteractable.GetComponent<Collider>().enabled = true;
                placementInteractable.onInteractableComplete += InteractableCompleted;
            }
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {

        base.InteractableCompleted(isFinished, interactable);
        Debug.Log("Placement complete: " + IsFinished);

        // IsFinished is read only after the base handler has processed this completion.
        if (IsFinished)
        {
            EnableMovementPuzzle();
        }
    }

    private void EnableMovementPuzzle()
    {
        mazeMovementPuzzle.EnableSliders();
    }
}
