/*
 * When a PlaceInteractable completes, sets the cutscene camera to the computer node, starts a
 * cutscene with the given timings, and shows ComputerPuzzle message 0.
 */
using UnityEngine;

    public class EmblemPuzzle : PuzzleBase{
    [SerializeField] private CameraNode computerNode;
        protected override void Start() {
            base.Start();
        }

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);
            if(interactable is PlaceInteractable) {
                CutsceneManager.instance.cutSceneNode = computerNode;

                StartCoroutine(CutsceneManager.instance.StartCutscene(1f, 0f, 0f, 5f, false));
                ComputerPuzzle.instance.ShowMessage(0, false);
            }
        }
    }
