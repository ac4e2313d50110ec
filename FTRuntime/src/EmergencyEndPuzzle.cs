/*
 * Runs the final emergency sequence through saved steps. Activate sets step 1 and enables lever
 * interactable 0, StartSound raises the step to 2, and completing the lever sets step 3, stops the
 * emergency effects and notifies ComputerPuzzle. Initialize replays the step methods up to the
 * saved step to restore the lever and effects. EndSequence, run as a coroutine, locks the camera
 * on EndNode and waits for the lightning sequence. Audio is played on the second AudioSource, so
 * the object needs at least two.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

    public class EmergencyEndPuzzle : PuzzleBase{
        /// <summary>
        /// Guards the lever so its completion is handled only once.
        /// </summary>
        private bool isCompleted;
        [SerializeField] private CameraNode EndNode;
        [SerializeField] private LightningBolt FX;

        [SerializeField] private TimeTurnOnInteractable text;

        [SerializeField] private AudioEvent emergency;
        [SerializeField] private AudioEvent fallOpenAudio;
        [SerializeField] private AudioEvent switchAudio;

        private AudioSource myAudio;

        protected override void Start() {
            // The list order maps to steps 1 to 3 and is built before base.Start runs.
            puzzleStepMethods = new List<Action>();
            puzzleStepMethods.Add(LoadStep1);
            puzzleStepMethods.Add(LoadStep2);
            puzzleStepMethods.Add(LoadStep3);

            base.Start();
            myAudio = GetComponent<AudioSource>();
        }

        public override void Initialize() {
            base.Initialize();

            // For example, a saved step 3 runs all three loaders; LoadStep1 then skips re-enabling
            // the lever.
            for (int i = 0; i < CurrentPuzzleStep; i++) {
                puzzleStepMethods[i].Invoke();
            }
        }

        private void LoadStep1() {
            if(CurrentPuzzleStep < 3) {
                interactables[0].enabled = true;
                interactables[0].onInteractableComplete += InteractableCompleted;
            }

        }

        private void LoadStep2() {

        }

        /// <summary>
        /// Restores the finished state without sound: the lever is turned to 90 degrees on X, and
        /// the emergency effects are started with true.
        /// </summary>
        private void LoadStep3() {
            isCompleted = true;

            interactables[0].transform.localEulerAngles = new Vector3(90, 0, 0);


            FindObjectOfType<EmergencyFXController>().StartEmergencyFX(true);
            FindObjectOfType<FlickerRedLight>().activated = false;

            text.enabled = true;
            myAudio.enabled = false;
        }

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);

            // Later completions still reach the base handler but change nothing.
            if (isCompleted)
                return;

            // Saved before the effects change, so a reload restores the finished state.
            CurrentPuzzleStep = 3;

            isCompleted = true;
            FindObjectOfType<EmergencyFXController>().StartEmergencyFX(false);
            FindObjectOfType<FlickerRedLight>().activated = false;

            StartSound();

            switchAudio.Play(GetComponents<AudioSource>()[1]);
            ComputerPuzzle.instance.EndTriggered();
            text.enabled = true;
            myAudio.enabled = false;

        }

        public IEnumerator EndSequence() {
            FindObjectOfType<EmergencyFXController>().StopEmergencyFX();

            // Sets Interacting before moving the camera and then switches to Cutscene.
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
            CameraManager3D.instance.SetCameraNode(EndNode);
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.Cutscene, true);

            // Zero rotation limits keep the end camera fixed.
            EndNode.MinimumRotation = Vector2.zero;
            EndNode.MaximumRotation = Vector2.zero;

            yield return StartCoroutine(FX.LightningSequence());

        }

        public void Activate() {
            fallOpenAudio.Play(GetComponents<AudioSource>()[1]);
            CurrentPuzzleStep = 1;
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
        }

        public void StartSound() {
            // Only raises the step, so a completed step 3 is never lowered.
            if(CurrentPuzzleStep < 2)
            CurrentPuzzleStep = 2;
        }
    }
