/*
 * Runs a two-step ear puzzle: completing any pick-up interactable records step 1, and completing
 * any other interactable plays the cut sound, hides that object and otherPimple, picks up thingy
 * and records step 2. Initialize replays the loaders up to the saved step to rebuild that state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EarFleshPuzzle : PuzzleBase
{
    [SerializeField]
    private PickUpInteractable thingy;
    [SerializeField]
    GameObject otherPimple;
    [SerializeField]
    SimpleAudioEvent cutEar;


    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    /// <summary>
    /// Restores step 1 by hiding interactable 1 together with its extra renderers.
    /// </summary>
    void LoadStep1()
    {
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;
        interactables[1].GetComponent<PickUpInteractable>().enabled = false;

        foreach (var item in ((PickUpInteractable)interactables[1]).RenderersToDisable)
        {
            item.enabled = false;
        }

    }
    void LoadStep2()
    {
        interactables[0].gameObject.SetActive(false);
        otherPimple.gameObject.SetActive(false);
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        base.Start();
    }

    /// <summary>
    /// Pick-up completions return before base.InteractableCompleted runs, so the base handling only
    /// sees the other interactables.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if(interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 1;
            return;
        }
        else
        {
            base.InteractableCompleted(isFinished, interactable);
            cutEar.Play(GetComponent<AudioSource>(), 0);
            interactable.gameObject.SetActive(false);
            otherPimple.gameObject.SetActive(false);
            thingy.PickUp();
            CurrentPuzzleStep = 2;
        }   
    }
}
