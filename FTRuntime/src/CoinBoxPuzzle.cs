/*
 * Opens a door when nine push buttons match a fixed on/off pattern, which is checked after any
 * interactable completes. It also unblocks the camera's base node when a pick-up item completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinBoxPuzzle : PuzzleBase {

    
    [SerializeField] Transform door;
    bool isOpened;

    protected override void Start() {
        base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        // The pattern for indices 0 to 8 is off, on, off, on, on, on, on, off, off. Entries 0 to 8
        // must be PressButtonInteractable, but the casts are skipped once isOpened is set.
        if (!isOpened && !((PressButtonInteractable)interactables[0]).currentState 
            && ((PressButtonInteractable)interactables[1]).currentState
            && !((PressButtonInteractable)interactables[2]).currentState
            && ((PressButtonInteractable)interactables[3]).currentState
            && ((PressButtonInteractable)interactables[4]).currentState
            && ((PressButtonInteractable)interactables[5]).currentState
            && ((PressButtonInteractable)interactables[6]).currentState
             && !((PressButtonInteractable)interactables[7]).currentState
            && !((PressButtonInteractable)interactables[8]).currentState
            ) {
            CompletePuzzle();
        }

        if(interactable is PickUpInteractable)
        {
            CameraManager3D.instance.IsBlockingBaseNode = false;
        }
    }

    private void CompletePuzzle() {
        StartCoroutine(OpenDoor());
    }

    private IEnumerator OpenDoor() {
        isOpened = true;
        float angle = 0;
        // The angle is not clamped, so the last frame can overshoot 135 degrees by up to one
        // frame's step at 200 degrees per second.
        while (angle < 135) {
            angle += 200 * Time.deltaTime;
            door.localEulerAngles = new Vector3(0, 0, angle);
            yield return null;
        }
    }
}
