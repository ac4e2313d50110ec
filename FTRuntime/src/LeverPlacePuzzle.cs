/*
 * Opens a door with a lever. Placing the lever disables this collider, subscribes to
 * interactables[1] and parents the lever to it so they move together. Completing the
 * RotateBackInteractable marks the puzzle finished and swings the door to 167.646 × curve(t)
 * degrees on x over about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeverPlacePuzzle : PuzzleBase
{
    [SerializeField]
    Transform leverDoor;
    [SerializeField]
    AnimationCurve curve;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if(interactable is PlaceInteractable)
        {
            GetComponent<BoxCollider>().enabled = false;

            interactables[1].onInteractableComplete += InteractableCompleted;
            interactables[0].transform.SetParent(interactables[1].transform);

        }
        if(interactable is RotateBackInteractable)
        {
            interactable.enabled = false;
            FinishPuzzle();

        }
    }

    private void FinishPuzzle()
    {
        IsFinished = true;
        StartCoroutine(OpenDoor());
    }

    IEnumerator OpenDoor()
    {
        float timer = 0;
        while(timer < 1)
        {
            leverDoor.localEulerAngles = new Vector3(167.646f, 0, 0) * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        leverDoor.localEulerAngles = new Vector3(167.646f, 0, 0) * curve.Evaluate(1);
    }
}
