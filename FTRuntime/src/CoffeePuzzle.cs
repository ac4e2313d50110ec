/*
 * Runs a three-step coffee puzzle: placing an item (step 1), pressing the brew button (step 2) and
 * picking up the result (step 3). During play, InteractableCompleted matches the finished
 * interactable by its type, sets CurrentPuzzleStep and enables the next interactable. When the
 * puzzle is restored, Initialize instead calls the LoadStep methods up to CurrentPuzzleStep. These
 * set the final scene state directly, snapping the water tweens and leaving the animator off.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CoffeePuzzle : PuzzleBase
{
    Animator coffeeAnimator;
    /// <summary>
    /// Set once the place step is done. The button brews only while this is true; before that, a
    /// press just jiggles the filter.
    /// </summary>
    bool placed;
    AudioSource myAudio;
    [SerializeField]
    SimpleAudioEvent coffee;
    public override void Initialize()
    {
        base.Initialize();
        // Calls one load method for each step already reached. For example, CurrentPuzzleStep 2
        // runs LoadStep1 and then LoadStep2. Start must fill puzzleStepMethods first.
        for (int i = 0; i < CurrentPuzzleStep; i++)
            puzzleStepMethods[i]();
    }
    [SerializeField] Transform water;
    [SerializeField] Transform coffeeWater;
    [SerializeField] AudioSource cofeeSource;
    void LoadStep1()
    {
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        foreach (var renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            renderer.enabled = true;

        placed = true;
        // Only a restore to exactly step 1 leaves the button live. At step 2 or higher, LoadStep2
        // disables it straight after.
        if (CurrentPuzzleStep < 2)
        {
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }
    }

    [SerializeField] Transform filter;
    [SerializeField] SpriteRenderer coffeeSmall;
    void LoadStep2()
    {
        interactables[1].enabled = false;
        coffeeSmall.enabled = true;
        coffeeAnimator.enabled = false;
        // Moves both water levels to their brewed heights in 0.1s, in place of the animator, which
        // stays disabled.
        water.DOLocalMoveY(-7.82f, 0.1f);
        coffeeWater.DOLocalMoveY(-7.6f, 0.1f);
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }
    void LoadStep3()
    {
        interactables[2].enabled = false;
        interactables[2].GetComponent<SpriteRenderer>().enabled = false;
        foreach (var renderer in ((PickUpInteractable)interactables[2]).RenderersToDisable)
            renderer.enabled = false;
    }
    protected override void Start()
    {
        // The list order sets the replay order: index 0 to 2 maps to steps 1 to 3.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        myAudio = cofeeSource;
        base.Start();
        coffeeAnimator = GetComponent<Animator>();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
            placed = true;
            // Raises the placed item by 0.5 units, then bounces it back down to the spot where it
            // was dropped.
            Vector3 originalPos = interactable.transform.localPosition;
            interactable.transform.localPosition += Vector3.up * 0.5f;
            interactable.transform.DOLocalMove(originalPos, 0.5f).SetEase(Ease.OutBounce);
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        if (interactable is ButtonInteractable)
        {
            if (placed)
            {
                coffeeSmall.enabled = true;
                CurrentPuzzleStep = 2;
                coffee.Play(myAudio, 0);
                interactable.enabled = false;
                coffeeAnimator.enabled = true;
            }
            else
            {
                // Completes any running filter tween first. Otherwise a quick second press would
                // start its jump mid-flight and shift the rest position.
                filter.DOComplete();
                filter.DOLocalJump(filter.transform.localPosition, 0.1f, 1, 0.4f).SetEase(Ease.OutBounce);
            }
        }

        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 3;
        }
    }

    public void CoffeeDone()
    {
        // On the live brewing path, this is the only place the pick-up gets subscribed. LoadStep2
        // does the same subscription when restoring step 2.
        interactables[2].onInteractableComplete += InteractableCompleted;
    }
}
