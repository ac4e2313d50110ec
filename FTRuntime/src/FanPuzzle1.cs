/*
 * Tracks the fan puzzle as a step number and can rebuild the scene for a saved step. Step 0 is
 * before the part is placed, and placing it starts the fan (step 1). Picking up the key or the dia
 * first gives step 2 or 3, and picking up the other gives step 4. InteractableCompleted advances
 * the live step, while Initialize replays the LoadStep methods to rebuild that state without the
 * pickup animations.
 */
using System.Collections.Generic;
using UnityEngine;

public class FanPuzzle1 : PuzzleBase
{
    [SerializeField] private FanRotateInteractable fan;
    [SerializeField] private TimeTurnOnInteractable time;
    [SerializeField] private PickUpInteractable key;
    [SerializeField] private PickUpInteractable dia;
    [SerializeField] private CameraNode zoomedNode;

    protected override void Start()
    {
        // Initialize indexes this list by step, so it must hold one loader for each of steps 1 to
        // 4 before Initialize runs.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);

        base.Start();

        key.onInteractableComplete += InteractableCompleted;
        dia.onInteractableComplete += InteractableCompleted;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Runs loaders 0 to CurrentPuzzleStep-1. Example: step 3 runs LoadStep1, then LoadStep2 (a
        // no-op, since the step is not 2), then LoadStep3, leaving the key active and the dia
        // hidden. A step above 4 would index past the list.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        // Restores the running fan without the key and dia animators, shows the placed part and
        // disables its PlaceInteractable so it can't be placed again.
        fan.DoneFan(false);
        interactables[0].GetComponent<MeshRenderer>().enabled = true;
        interactables[0].GetComponent<PlaceInteractable>().enabled = false;
        time.enabled = true;
        fan.enabled = true;
        // LoadStep1 runs only at step 1 or higher, so this restarts the key animation only at step
        // 1, when neither pickup is taken.
        if (CurrentPuzzleStep < 2)
        {
            key.GetComponent<Animator>().enabled = true;
        }
        // The dia is still there at steps 1 and 2, before it is picked up.
        if (CurrentPuzzleStep < 3)
        {
            dia.GetComponent<MeshRenderer>().enabled = true;
            dia.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    private void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            key.enabled = false;
            key.GetComponent<MeshRenderer>().enabled = false;
            key.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
            dia.enabled = true;
            dia.onInteractableComplete += InteractableCompleted;
        }
    }

    private void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            dia.enabled = false;
            dia.GetComponent<MeshRenderer>().enabled = false;
            dia.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            key.enabled = true;
            key.onInteractableComplete += InteractableCompleted;
        }
    }
    private void LoadStep4()
    {
        // Shuts off the zoomed node once both pickups are gone, as InteractableCompleted does when
        // step 4 is reached live.
        zoomedNode.ReactivateCollider = false;
        zoomedNode.enabled = false;
        key.enabled = false;
        key.GetComponent<MeshRenderer>().enabled = false;
        key.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        dia.GetComponent<Animator>().enabled = false;
        dia.enabled = false;
        dia.GetComponent<MeshRenderer>().enabled = false;
        dia.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        dia.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            fan.StartFan();
            CurrentPuzzleStep = 1;
            ComputerPuzzle.instance.FanDone();
        }

        if (interactable is PickUpInteractable)
        {
            // Every check tests the same interactable, so one call advances at most one step: key
            // 1→2, key 3→4, dia 2→4, dia 1→3. Any other pairing leaves the step as it is.
            if (interactable == key && CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 2;
            }
            if (interactable == key && CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 4;
                zoomedNode.ReactivateCollider = false;
                zoomedNode.enabled = false;
            }
            if (interactable == dia && CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 4;
                zoomedNode.ReactivateCollider = false;
                zoomedNode.enabled = false;
            }
            if (interactable == dia && CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 3;
            }
        }
    }

    /// <summary>
    /// FanRotateInteractable.LookingAtDia calls this, so the pickups in interactables[1] and [2]
    /// are hooked only while the paper node is selected.
    /// </summary>
    public void ActivatedPickups(bool activate)
    {
        if(activate)
        {
            interactables[1].onInteractableComplete += InteractableCompleted;
            interactables[2].onInteractableComplete += InteractableCompleted;
        }
        else
        {
            interactables[1].onInteractableComplete -= InteractableCompleted;
            interactables[2].onInteractableComplete -= InteractableCompleted;
        }
    }
}
