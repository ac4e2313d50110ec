/*
 * Runs three opening animations in any order once Activate is called, then enables the
 * interactable paired with each opened one. Each animations[i] calls OpenedGear on completion,
 * which enables and subscribes interactables[i], so the two lists must share their order.
 * Completing that interactable advances CurrentPuzzleStep: 1 after activation, 2, 3 or 4 for only
 * pair 0, 1 or 2 done, 5 for 0 and 1, 6 for 1 and 2, 7 for 0 and 2, and 8 for all. Initialize
 * replays the loaders up to that code to redo the subscriptions and reopen the pairs already used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GearPickUpPuzzle : PuzzleBase
{
    [SerializeField] private List<AnimationInteractable> animations;

    protected override void Start()
    {
        base.Start();
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
    }

    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        // Runs for every stored step from 1 up, repeating Activate's subscription so that
        // OpenedGear fires again after a reload.
        foreach (var anim in animations)
        {
            anim.enabled = true;
            anim.onInteractableComplete = (InteractableBase.InteractableComplete)Delegate.Combine(anim.onInteractableComplete,
                new InteractableBase.InteractableComplete(OpenedGear));
        }
    }

    private void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            // Only pair 0 is done at step 2. Pair 0 is also the only one whose first child
            // renderer is hidden along with its own renderer.
            animations[0].Open();
            interactables[0].GetComponent<Renderer>().enabled = false;
            interactables[0].transform.GetChild(0).GetComponent<Renderer>().enabled = false;

            StartCoroutine(DelayTurnOff(interactables[0]));
        }
    }

    private void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            animations[1].Open();
            interactables[1].GetComponent<Renderer>().enabled = false;

            StartCoroutine(DelayTurnOff(interactables[1]));
        }
    }

    private void LoadStep4()
    {
        if (CurrentPuzzleStep == 4)
        {
            animations[2].Open();
            interactables[2].GetComponent<Renderer>().enabled = false;

            StartCoroutine(DelayTurnOff(interactables[2]));
        }
    }

    private void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
        {
            animations[0].Open();
            interactables[0].GetComponent<Renderer>().enabled = false;
            interactables[0].transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[0]));

            animations[1].Open();
            interactables[1].GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[1]));
        }
    }

    private void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
        {
            animations[1].Open();
            interactables[1].GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[1]));

            animations[2].Open();
            interactables[2].GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[2]));
        }
    }

    private void LoadStep7()
    {
        if (CurrentPuzzleStep == 7)
        {
            animations[0].Open();
            interactables[0].GetComponent<Renderer>().enabled = false;
            interactables[0].transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[0]));

            animations[2].Open();
            interactables[2].GetComponent<Renderer>().enabled = false;
            StartCoroutine(DelayTurnOff(interactables[2]));
        }
    }

    private void LoadStep8()
    {
        // There is no step check, but this loader only runs when CurrentPuzzleStep is 8, so it
        // restores all three pairs.
        animations[0].Open();
        interactables[0].GetComponent<Renderer>().enabled = false;
        interactables[0].transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        StartCoroutine(DelayTurnOff(interactables[0]));

        animations[1].Open();
        interactables[1].GetComponent<Renderer>().enabled = false;
        StartCoroutine(DelayTurnOff(interactables[1]));

        animations[2].Open();
        interactables[2].GetComponent<Renderer>().enabled = false;
        StartCoroutine(DelayTurnOff(interactables[2]));
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        // Each branch moves the code to the set that adds this index; for example, index 1 at step
        // 1 gives 3, then index 2 at step 3 gives 6. Within a branch no new value matches a later
        // test, so at most one change happens per call.
        if (interactables.IndexOf(interactable) == 0)
        {
            if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 2;
            }

            if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 5;
            }

            if (CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 7;
            }

            if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 8;
            }
        }

        if (interactables.IndexOf(interactable) == 1)
        {
            if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 3;
            }

            if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 5;
            }

            if (CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 6;
            }

            if (CurrentPuzzleStep == 7)
            {
                CurrentPuzzleStep = 8;
            }
        }

        if (interactables.IndexOf(interactable) == 2)
        {
            if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 4;
            }

            if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 7;
            }

            if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 6;
            }

            if (CurrentPuzzleStep == 5)
            {
                CurrentPuzzleStep = 8;
            }
        }
    }

    private IEnumerator DelayTurnOff(InteractableBase gear)
    {
        // Leaves 1.5 seconds after Open before disabling the Animator found on the gear or its
        // parents, and the gear component itself.
        yield return new WaitForSeconds(1.5f);
        gear.GetComponentInParent<Animator>().enabled = false;
        gear.enabled = false;
    }

    private void OpenedGear(bool isFinished, InteractableBase interactable)
    {
        // The animation's position in animations picks the interactable to enable. A sender that
        // is not an AnimationInteractable fails the cast, and one missing from the list gives
        // index -1; both throw.
        interactables[animations.IndexOf((AnimationInteractable)interactable)].enabled = true;
        interactables[animations.IndexOf((AnimationInteractable)interactable)].onInteractableComplete +=
            InteractableCompleted;
    }

    public void Activate()
    {
        // Raises step 0 to 1 without lowering any later step. Delegate.Combine appends, so each
        // call adds one more OpenedGear subscription per animation.
        if (CurrentPuzzleStep <= 1)
        {
            CurrentPuzzleStep = 1;
        }

        foreach (var anim in animations)
        {
            anim.enabled = true;
            anim.onInteractableComplete = (InteractableBase.InteractableComplete)Delegate.Combine(anim.onInteractableComplete,
                new InteractableBase.InteractableComplete(OpenedGear));
        }
    }
}
