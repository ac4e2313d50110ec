/*
 * Ejects a floppy once: a door rotates open, the floppy slides out along a direction, and its
 * PickUpInteractable is then enabled. isEjected is set in the coroutine's first step, which runs
 * inside StartCoroutine, so a second Eject call in the same frame is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class EjectFloppy : MonoBehaviour{
        [SerializeField] private Transform door;
        [SerializeField] private Transform floppy;

        [SerializeField] private Vector3 floppyDirection = new Vector3(-1, 0, 0);
        [SerializeField] private Vector3 doorDiraction = new Vector3(0, 0, 1);

        private bool isEjected;

        public void Eject() {
            if (!isEjected)
                StartCoroutine(EjectFloppyAnimated());
        }

        private IEnumerator EjectFloppyAnimated() {
            isEjected = true;
            yield return null;

            float rotation = 0;

            // Rotates 120 degrees per second about doorDiraction, so it reaches -90 in about 0.75
            // seconds and can overshoot by one frame's step.
            while (rotation > -90) {
                rotation -= 120 * Time.deltaTime;
                door.localEulerAngles = doorDiraction * rotation;
                yield return null;
            }

            // Moves 0.3 units per second along floppyDirection until the position's projection on
            // that direction reaches 0.0324.
            while(-Vector3.Dot(floppy.localPosition, floppyDirection) > -0.0324f) {
                floppy.localPosition += floppyDirection * 0.3f * Time.deltaTime; ;
                yield return null;
            }

            floppy.GetComponent<PickUpInteractable>().enabled = true;
        }
    }
