/*
 * Opens a key door once three of its scroll interactables report the correct position, then shows
 * the coal pieces one by one. Start subscribes to each interactable's scroll callback, and
 * InteractableCompleted counts the correct ones after each report. FinishPuzzle sets IsFinished,
 * so later reports are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoalScrollPuzzle : PuzzleBase {
    [SerializeField] Transform keyDoor;
    [SerializeField] AnimationCurve curve;
    [SerializeField] GameObject coal;
    protected override void Start() {
        base.Start();
        // Every entry in interactables must be a ScrollRotateInteractable, or the cast throws.
        foreach (InteractableBase interactable in interactables) {
            ((ScrollRotateInteractable)interactable).onInteractableScrolled += InteractableCompleted;
        }
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        if (IsFinished) return;

        base.InteractableCompleted(isFinished, interactable);
        int amountCorrect = 0;
        foreach (InteractableBase interactable1 in interactables) {
            if(((ScrollRotateInteractable)interactable1).isCorrect) amountCorrect++;
        }
        if (amountCorrect == 3) {
            FinishPuzzle();
        }
    }

    private void FinishPuzzle() {
        IsFinished = true;
        StartCoroutine(OpenDoor());
    }

    private IEnumerator OpenDoor() {
        foreach (InteractableBase interactableBase in interactables) {
            interactableBase.GetComponent<Collider>().enabled = false;
        }

        float t = 0;
        while (t < 1) {
            // Nothing is assigned after the loop, so the door rests at the curve value of the last
            // frame before t reached 1.
            keyDoor.localPosition = new Vector3(-0.1903f, 0, 0) * curve.Evaluate(t) - Vector3.up * 0.05444243f - Vector3.forward * 0.0072f;
            t += Time.deltaTime;
            yield return null;
        }
        // The children of coal are enabled in hierarchy order, 0.1 seconds apart.
        foreach (Transform transform in coal.transform) {
            transform.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
