/*
 * Slides the fan door down at one unit per second when a place interactable completes, stopping
 * once its local Y is no longer above zero; the last frame can leave it slightly below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FanPuzzle : PuzzleBase
{
    [SerializeField] private Transform fanDoor;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            StartCoroutine(OpenDoor());
        }
    }

    IEnumerator OpenDoor()
    {
        while (fanDoor.localPosition.y > 0)
        {
            fanDoor.localPosition += Vector3.down * Time.deltaTime;
            yield return null;
        }
    }
}
