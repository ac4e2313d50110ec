/*
 * Runs a four-press button sequence that ends by lowering a door. Another puzzle calls
 * InitializePuzzle to enable the first interactable and show the first cutscene camera node. Each
 * completed button press then activates the next compartment and moves the camera to the node with
 * the same index. The fourth press starts a coroutine that slides the door down. The shared count
 * field indexes both lists, so cutsceneNodes needs five entries and interactables 1 to 3 must be
 * CompartmentOpenInteractable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class CornerDecorationPuzzle : PuzzleBase
    {
        /// <summary>
        /// Set in Awake, so it holds whichever instance woke last; CrystalBallPlacePuzzle reaches
        /// this puzzle through it.
        /// </summary>
        public static CornerDecorationPuzzle instance;

        [SerializeField] private Transform door;
        [SerializeField] private List<CameraNode> cutsceneNodes;

        private List<CompartmentOpenInteractable> opens;

    private void Awake()
        {
            instance = this;
        }

        protected override void Start() {
            base.Start();
        }

        public void InitializePuzzle() {
            interactables[0].enabled = true;
            cutsceneNodes[0].gameObject.SetActive(true);
        }

        /// <summary>
        /// Number of button presses handled so far; it is an index into interactables and
        /// cutsceneNodes.
        /// </summary>
        int count;

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);

            // Other interactable types only go through the base handler.
            if(interactable is ButtonInteractable ) {

                interactable.transform.parent.parent.GetComponent<Animator>().enabled = false;

                interactable.transform.localPosition = new Vector3(0.04071497f, 0.04071497f, -0.0362812f);
                // Unsubscribing means a repeated completion from the same button cannot raise
                // count again.
                interactable.onInteractableComplete -= InteractableCompleted;
                count++;
                // For example, after the second press count is 2, so interactables[2] activates
                // and the camera moves to cutsceneNodes[2]; the fourth press opens the door
                // instead.
                if(count < 4 ) {
                    ((CompartmentOpenInteractable)interactables[count]).Activate();

                    CameraManager3D.instance.SetCameraNode(cutsceneNodes[count]);

                } else {
                    StartCoroutine(OpenDoor());
                }
            }
        }

        private IEnumerator OpenDoor() {
            // count is 4 here, so this uses the fifth node.
            CameraManager3D.instance.SetCameraNode(cutsceneNodes[count]);

            yield return null;

            // Moves 0.08 units per second, so the last frame can end below the threshold by up to
            // one frame's step.
            while(door.transform.localPosition.y > -0.2078f ) {
                door.transform.localPosition -= new Vector3(0, 0.08f, 0) * Time.deltaTime;
                yield return null;

            }
        }
    }
