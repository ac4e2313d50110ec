/*
 * Reacts to any interactable completing by revealing that interactable's first child and another
 * object. It also starts the corner decoration puzzle through its static instance and runs a
 * 0.75-second coroutine that lowers a serve hatch along an animation curve. While the hatch moves,
 * one plane's renderer is hidden and the other's is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class CrystalBallPlacePuzzle : PuzzleBase{
        [SerializeField] private Transform serveHatch;
        [SerializeField] private AnimationCurve curve;

        [SerializeField] private GameObject plane1;
        [SerializeField] private GameObject plane2;
        [SerializeField] private GameObject albert;
        // Start is called before the first frame update
        protected override void Start() {
            base.Start();
        }

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);

            StartCoroutine(OpenDoor());
            interactable.transform.GetChild(0).gameObject.SetActive(true);
            albert.SetActive(true);
        }

        private IEnumerator OpenDoor() {
            // CornerDecorationPuzzle.instance must already be set by its Awake, or this call
            // fails.
            CornerDecorationPuzzle.instance.InitializePuzzle();

            float timer = 0;

            while(timer < 0.75f) {
                plane1.GetComponent<MeshRenderer>().enabled = false;
                plane2.GetComponent<MeshRenderer>().enabled = true;

                // Base offset plus a downward offset scaled by the curve at normalised time; at
                // timer 0.375 the curve is sampled at 0.5.
                serveHatch.localPosition = new Vector3(0, 0.07247425f, 0.01022209f) + new Vector3(0, -0.1385432f, 0) * curve.Evaluate(timer/0.75f);

                timer += Time.deltaTime;
                yield return null;
            }

            // The loop exits without sampling time 1, so this snaps to the full downward offset
            // whatever the curve's end value is.
            serveHatch.localPosition = new Vector3(0, 0.07247425f, 0.01022209f) + new Vector3(0, -0.1385432f, 0);
        }
    }
