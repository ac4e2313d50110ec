using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    /// <summary>
    /// Each completed interactable plays an Animator state on the layer whose index matches the
    /// interactable's list position. The state name comes from the clip at that index. When exactly
    /// three interactables are finished, a coroutine swings this object to -105 degrees about Y
    /// along a curve.
    /// </summary>
    public class DoorPlacePuzzle : PuzzleBase{
        [SerializeField] private List<AnimationClip> clips;
        [SerializeField] private AnimationCurve curve;

        protected override void Start() {
            base.Start();
        }

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);

            // The state name is the clip's ToString text up to its first space, which is the
            // clip's name; a clip whose name contains a space is cut at that space.
            GetComponent<Animator>().Play(clips[interactables.IndexOf(interactable)].ToString().Substring(0, clips[interactables.IndexOf(interactable)].ToString().IndexOf(' ')), interactables.IndexOf(interactable));

            Debug.Log(clips[interactables.IndexOf(interactable)].ToString().Substring(0, clips[interactables.IndexOf(interactable)].ToString().IndexOf(' ')));

            // Counts finished interactables on every completion; the door opens on the completion
            // that brings the count to exactly three.
            if (interactables.Count(i => i.GetIsFinished()) == 3) {
                StartCoroutine(OpenDoor());
            }
        }

        private IEnumerator OpenDoor() {
            // Waits 2 seconds, then rotates over 2 seconds; at timer 1 the curve is sampled at
            // 0.5.
            yield return new WaitForSeconds(2);

            float timer = 0;

            while (timer < 2) {

                transform.localEulerAngles = Vector3.up * -105 * curve.Evaluate(timer/2);
                yield return null;
                timer += Time.deltaTime;
            }

            // Snaps to the curve's end value, because the loop can stop before sampling time 1.
            transform.localEulerAngles = Vector3.up * -105 * curve.Evaluate(1);

        }
    }
