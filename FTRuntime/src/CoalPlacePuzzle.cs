/*
 * Shows the coals when any interactable completes, and slides serveHatch down over 0.75 seconds
 * along an animation curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CoalPlacePuzzle : PuzzleBase {
    [SerializeField] Transform serveHatch;
    [SerializeField] AnimationCurve curve;
    [SerializeField] GameObject coals;
    protected override void Start() {
        base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        StartCoroutine(OpenDoor());
        coals.gameObject.SetActive(true);
      
    }

    private IEnumerator OpenDoor() {
        float t = 0;
        while (t < 0.75f) {
            // The offset is scaled by the curve at normalised time t/0.75. The line after the loop
            // sets the full offset, so the hatch ends in place even if the curve does not end at
            // 1.
            serveHatch.localPosition = new Vector3(0,  0.07247425f, 0.01022209f) + new Vector3(0, -0.1385432f, 0) * curve.Evaluate(t / 0.75f);
            t += Time.deltaTime;
            yield return null;
        }
        serveHatch.localPosition = new Vector3(0, 0.07247425f, 0.01022209f) + new Vector3(0, -0.1385432f, 0);
    }
}
