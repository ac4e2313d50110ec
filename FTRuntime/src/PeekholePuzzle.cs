/*
 * Reacts to completed interactables: after a placement it subscribes to the first interactable's
 * completion events, and after a key rotation it shows the zoomed node.
 */
using UnityEngine;

public class PeekholePuzzle : PuzzleBase
{
    [SerializeField]
    private GameObject zoomedNode;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();       
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            interactables[0].onInteractableComplete += InteractableCompleted;
        }

        if (interactable is KeyRotateInteractable)
        {
            zoomedNode.SetActive(true);
        }
    }
}
