/*
 * Counts completion reports, and on the third swaps the closed doll body for the open one and
 * enables the key pickup.
 */
using UnityEngine;

public class VoodooDollPuzzle : PuzzleBase
{
    [SerializeField] private GameObject voodooBody;
    [SerializeField] private GameObject voodooBodyOpen;
    [SerializeField] private PickUpInteractable key;

    private int completedCount;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        completedCount++;
        // Equality means only the third report triggers this, and later ones do nothing.
        if (completedCount == 3)
        {
            voodooBody.SetActive(false);
            voodooBodyOpen.SetActive(true);
            key.enabled = true;
        }
    }
}
