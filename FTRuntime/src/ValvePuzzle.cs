/*
 * Two-step valve puzzle: completing the PlaceInteractable reveals and enables a rotatable valve,
 * and completing that rotation enables the blood view, snaps the camera to the back view and
 * activates the end pump puzzle. Start registers one loader per step before base.Start, and
 * Initialize replays the loaders for every step below CurrentPuzzleStep to rebuild that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ValvePuzzle : PuzzleBase
{
    [SerializeField] private Camera2DView backView;
    [SerializeField] private GameObject valveSmall;
    [SerializeField] private ChangeCameraView2D bloodView;
    [SerializeField] private Transform topDoor, botDoor;

    public override void Initialize()
    {
        base.Initialize();

        // A step count of 2 runs LoadStep1 then LoadStep2; the list must already be filled, which
        // Start does.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        // Restores what the PlaceInteractable branch of InteractableCompleted sets up.
        interactables[0].enabled = false;
        valveSmall.SetActive(true);
        interactables[1].gameObject.SetActive(true);
        interactables[1].enabled = true;
        // Subscribing routes the valve's completion back into InteractableCompleted.
        interactables[1].onInteractableComplete += InteractableCompleted;
    }

    private void LoadStep2()
    {
        interactables[1].enabled = false;
        bloodView.enabled = true;
    }

    protected override void Start()
    {
        // Index i holds the loader for reaching step i+1, so the order of these Adds must match
        // the step numbers.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        
        base.Start();
    }

    private void Update()
    {
        // On step 1 the small valve copies the rotate interactable's angle every frame; the cast
        // assumes interactables[1] is a RotateInteractable.
        if (CurrentPuzzleStep == 1)
        {
            valveSmall.transform.localEulerAngles = new Vector3(0f, 0f, ((RotateInteractable)interactables[1]).GetCurrentRotation());
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Does the same work as LoadStep1 and also advances the step counter.
        if (interactable is PlaceInteractable)
        {
            valveSmall.SetActive(true);
            interactables[1].gameObject.SetActive(true);
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 1;
        }

        if (interactable is RotateInteractable)
        {
            bloodView.enabled = true;
            CameraManager2D.instance.SetCameraNode(backView, E_ViewDirection.Back, immediately: true);
            FindObjectOfType<EndPumpPuzzle2D>().Activate();
            CurrentPuzzleStep = 2;
        }
    }
}
