/*
 * Runs a two-step puzzle. Completing a PlaceInteractable subscribes interactables[1] and sets step
 * 1, and completing the BloodRotateInteractable plays the blood sound and sets step 2. Initialize
 * replays LoadStep1 and LoadStep2 for each step reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodPuzzle : PuzzleBase
{
    private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent bloodEvent;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();

        base.Start();

        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
    }

    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            // After placing, interactable 1 reports here; LoadStep2 casts it to
            // BloodRotateInteractable.
            interactables[1].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 1;
        }

        if (interactable is BloodRotateInteractable)
        {
            bloodEvent.Play(myAudio);
            CurrentPuzzleStep = 2;
        }
    }

    private void LoadStep1()
    {
        // Interactable 1 is enabled and subscribed only when step 1 is the last step reached; at
        // step 2, LoadStep2 finishes it instead.
        if (CurrentPuzzleStep == 1)
        {
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        // At either step, the meshes of interactables[0] and its first child are shown.
        interactables[0].GetComponent<MeshRenderer>().enabled = true;
        interactables[0].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
    }

    private void LoadStep2()
    {
        ((BloodRotateInteractable)interactables[1]).FinishThis();
    }
}
