/*
 * Door puzzle logic. Completing the PlaceInteractable enables the second interactable and hooks
 * this handler to it. Each completed RotateInteractable is counted and disabled, and the second
 * one starts OpenDoor.
 */
using System.Collections;
using UnityEngine;

public class RingDoorPuzzle : PuzzleBase
{
    [SerializeField]
    private Transform door;

    [SerializeField]
    private AnimationCurve curve;

    private int ringCount;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        if (interactable is RotateInteractable)
        {
            ringCount++;
            if (ringCount == 2)
            {
                StartCoroutine(OpenDoor());
            }

            interactable.enabled = false;
        }
    }

    IEnumerator OpenDoor()
    {
        float timer = 0;
        Vector3 closedPosition = new Vector3(0.002546845f, -0.05923279f, 0.007305069f);

        while (timer < 1)
        {
            // The door rises from a fixed closed position by up to 0.05923279 units, scaled by the
            // curve at timer seconds; the line after the loop applies the curve's value at 1 in
            // case the loop ended short of it.
            door.localPosition = closedPosition + Vector3.up * 0.05923279f * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        door.localPosition = closedPosition + Vector3.up * 0.05923279f * curve.Evaluate(1);
    }
}
