/*
 * Reacts to completions from its interactables. A ChessRotateBackInteractable completion enables
 * the Animator, and the second PickUpInteractable completion moves the camera to newNode.
 */
using UnityEngine;

public class ChessDoorPuzzle : PuzzleBase
{
    [SerializeField] private CameraNode newNode;

    private int pickUpCount;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is ChessRotateBackInteractable)
        {
            GetComponent<Animator>().enabled = true;
        }

        if (interactable is PickUpInteractable)
        {
            pickUpCount++;

            // The exact equality means only the second pickup switches the camera; any further
            // pickups do nothing.
            if (pickUpCount == 2)
            {
                CameraManager3D.instance.SetCameraNode(newNode, false, false, false);
            }
        }
    }
}
