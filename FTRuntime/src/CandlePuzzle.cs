/*
 * Runs a candle puzzle as five ordered steps and can rebuild the scene from a saved step number.
 * Start registers the step loaders, and Initialize replays every loader below CurrentPuzzleStep so
 * each one applies the state that its step left behind. InteractableCompleted handles live
 * progress. Completing slot 0 or 1 moves the step forward and bounces the placed object. The count
 * field tallies completions until it reaches 7, which melts the candle and shows the key. Picking
 * up the key ends the puzzle at step 5.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CandlePuzzle : PuzzleBase
{
    /// <summary>
    /// Tally of completions seen by InteractableCompleted. The step loaders reset it so that a
    /// restored puzzle still reaches 7 at the right point.
    /// </summary>
    int count;
    [SerializeField] GameObject oldCandle;
    [SerializeField] GameObject newCandle;
    [SerializeField] GameObject middleCandle;
    [SerializeField] GameObject oldFlame;
    [SerializeField] GameObject key;
    [SerializeField] GameObject otherMeltedCandle;
    AudioSource myAudio;
    [SerializeField] AudioEvent meltCandle;

    public override void Initialize()
    {
        base.Initialize();
        // Replays the saved progress. A saved step of 3 invokes LoadStep1, LoadStep2 and LoadStep3
        // in that order, and the guard inside each loader decides whether it acts.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        count = 1;
        // This acts only when the saved step is 1. At step 2 or later, a later loader sets up the
        // state instead.
        if (CurrentPuzzleStep < 2)
        {
            interactables[0].enabled = false;
            interactables[4].enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                renderer.enabled = true;
            }
            interactables[4].onInteractableComplete += InteractableCompleted;
        }
    }
    void LoadStep2()
    {
        count = 1;
        // At step 2 (slot 1 placed first), LoadStep1 skips and only this block runs.
        if (CurrentPuzzleStep < 3)
        {
            interactables[1].enabled = false;
            interactables[5].enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                renderer.enabled = true;
            }
            interactables[5].onInteractableComplete += InteractableCompleted;
        }
    }
    void LoadStep3()
    {
        // Both first placements are already counted, so later completions continue from 2.
        count = 2;
        if (CurrentPuzzleStep < 4)
        {
            interactables[4].enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                renderer.enabled = true;
            }
            interactables[5].enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                renderer.enabled = true;
            }
            interactables[4].onInteractableComplete += InteractableCompleted;
            interactables[5].onInteractableComplete += InteractableCompleted;
        }
    }

    /// <summary>
    /// Applies the melted-candle end state at once. The 0.01-second scale tween matches the
    /// 0.5-second tween used during live play.
    /// </summary>
    void LoadStep4()
    {
        foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[2]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[3]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[4]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[5]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
        foreach (Renderer renderer in ((PlaceInteractable)interactables[6]).RenderersToEnable)
        {
            renderer.enabled = true;
        }

        oldCandle.SetActive(false);
        oldFlame.SetActive(false);
        newCandle.SetActive(true);
        key.GetComponent<PickUpInteractable>().enabled = true;
        // Plain assignment replaces any handlers already on the key with KeyPicked.
        key.GetComponent<PickUpInteractable>().onInteractableComplete = KeyPicked;
        key.GetComponent<SpriteRenderer>().enabled = true;
        otherMeltedCandle.SetActive(true);
        newCandle.transform.DOScaleY(-0.2308652f, 0.01f);
        middleCandle.SetActive(false);
    }
    void LoadStep5()
    {
        key.GetComponent<PickUpInteractable>().enabled = false;
        key.GetComponent<SpriteRenderer>().enabled = false;
        // Once the key is taken, the first child of the melted candle is hidden.
        otherMeltedCandle.transform.GetChild(0).gameObject.SetActive(false);
    }

    protected override void Start()
    {
        // Entry i is the loader for step i+1, so the order of this list must match the step
        // numbers.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        base.Start();
        myAudio = this.GetComponent<AudioSource>();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        count++;
        // Indices above 1 are the match-lit targets and play the lighting sound.
        if (interactables.IndexOf(interactable) > 1)
        {
            FindObjectOfType<MatchSound>().Light();
        }

        if (interactables.IndexOf(interactable)<2)
        {
            // The step records which slot was filled first: slot 0 gives 1, slot 1 gives 2. Any
            // placement made after step 0 gives 3.
            if (CurrentPuzzleStep==0 && interactables.IndexOf(interactable)==0)
            {
                CurrentPuzzleStep = 1;
            }
            else if (CurrentPuzzleStep == 0 && interactables.IndexOf(interactable) == 1)
            {
                CurrentPuzzleStep = 2;
            }
            else
            {
                CurrentPuzzleStep = 3;
            }

            // Slot 0 unlocks interactable 4 and slot 1 unlocks interactable 5, by adding 4 to the
            // index.
            interactables[interactables.IndexOf(interactable) + 4].onInteractableComplete += InteractableCompleted;

            Vector3 placeHolder = interactable.transform.localPosition;
            // Lifts the object 0.5 units, then tweens it back to its stored position with a bounce
            // over 0.5 seconds.
            interactable.transform.localPosition += 0.5f *Vector3.up;
            interactable.transform.DOLocalMove(placeHolder, 0.5f).SetEase(Ease.OutBounce);
        }
        else
        {
            // On a fresh start count begins at 0, so this fires on the seventh completion counted
            // here.
            if (count == 7)
            {
                CurrentPuzzleStep = 4;

                meltCandle.Play(myAudio);
                oldCandle.SetActive(false);
                oldFlame.SetActive(false);
                newCandle.SetActive(true);
                key.GetComponent<PickUpInteractable>().enabled = true;
                key.GetComponent<PickUpInteractable>().onInteractableComplete = KeyPicked;
                key.GetComponent<SpriteRenderer>().enabled = true;
                otherMeltedCandle.SetActive(true);
                newCandle.transform.DOScaleY(-0.2308652f, 0.5f);
                middleCandle.SetActive(false);
            }
        }
    }

    void KeyPicked(bool picked, InteractableBase key)
    {
        CurrentPuzzleStep = 5;
    }
}
