/*
 * Opens the door once the button pattern is right. After any completion it checks that buttons 1,
 * 3, 4, 5 and 7 are on and 0, 2, 6 and 8 are off. If so, it shows tableLeg, hides coal and slides
 * the door up, and this happens only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeycodePuzzle : PuzzleBase
{
    [SerializeField]
    private GameObject tableLeg;
    [SerializeField]
    private Transform door;
    [SerializeField]
    private GameObject coal;
    private bool isOpened;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (isOpened == false)
        {
            // Each of the nine entries must be a PressButtonInteractable, or the cast throws.
            if (((PressButtonInteractable)interactables[6]).currentState == false && ((PressButtonInteractable)interactables[8]).currentState == false && ((PressButtonInteractable)interactables[2]).currentState == false && ((PressButtonInteractable)interactables[0]).currentState == false && ((PressButtonInteractable)interactables[1]).currentState == true && ((PressButtonInteractable)interactables[3]).currentState == true && ((PressButtonInteractable)interactables[4]).currentState == true && ((PressButtonInteractable)interactables[5]).currentState == true && ((PressButtonInteractable)interactables[7]).currentState == true)
            {
                isOpened = true;
                tableLeg.SetActive(true);
                coal.SetActive(false);
                StartCoroutine(OpenDoor());
            }
        }
    }

    private IEnumerator OpenDoor()
    {
        // Moves one sixth of a unit per second along the door's local up until its local y reaches
        // the threshold, so the last step can overshoot slightly.
        while (door.localPosition.y < .07247425f)
        {
            door.Translate(Vector3.up * Time.deltaTime / 6);
            yield return null;
        }
    }
}
