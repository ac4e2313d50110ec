/*
 * Runs a three-step nose puzzle in a fixed order: completing interactables[0] unlocks [1],
 * completing [1] drops [2] into reach, and completing [2] hides the pieces and picks up the blood
 * bottle. Each completion handler both advances CurrentPuzzleStep and subscribes the next
 * interactable, and the LoadStep methods repeat the same changes so that Initialize can restore a
 * saved step.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AlbertNosePuzzle : PuzzleBase
{
    [SerializeField] PickUp2DInteractable bloodBottle;
    [SerializeField] SpriteRenderer swabSmall;
    [SerializeField] SpriteRenderer bloodSmall;
    public override void Initialize()
    {
        base.Initialize();

        // For a saved step N, LoadStep1..LoadStepN run in order, each building on the previous
        // one's state.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        swabSmall.enabled = true;

        interactables[0].enabled=false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;

        interactables[1].GetComponent<SpriteRenderer>().enabled = true;
        interactables[1].enabled = true;

        // At step 2 or later interactables[1] is already done, so it is left unsubscribed;
        // LoadStep2 subscribes [2] instead.
        if (CurrentPuzzleStep < 2)
        {
            interactables[1].onInteractableComplete += InteractableCompleted;
        }
    }

    void LoadStep2()
    {
        bloodSmall.enabled = true;

        var pos = interactables[2].transform.localPosition;
        // Same 1.5 unit drop as DropBlood, but near-instant because it restores a finished
        // animation.
        interactables[2].transform.DOLocalMoveY(pos.y - 1.5f, .01f).SetEase(Ease.OutQuad);
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }

    void LoadStep3()
    {
        swabSmall.enabled = false;
        bloodSmall.enabled = false;

        interactables[1].gameObject.SetActive(false);
        interactables[2].gameObject.SetActive(false);
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // The three index checks are separate ifs, but each event matches at most one of them.
        if (interactables.IndexOf(interactable) == 0)
        {
            swabSmall.enabled = true;

            CurrentPuzzleStep = 1;

            // Interactable 1 is subscribed only after 0 completes, which enforces the order.
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        if (interactables.IndexOf(interactable) == 1)
        {
            bloodSmall.enabled = true;

            CurrentPuzzleStep = 2;

            StartCoroutine(DropBlood());
        }

        if (interactables.IndexOf(interactable) == 2)
        {
            swabSmall.enabled = false;
            bloodSmall.enabled = false;

            CurrentPuzzleStep = 3;

            interactables[1].gameObject.SetActive(false);
            interactables[2].gameObject.SetActive(false);

            bloodBottle.PickUp();
        }
    }

    IEnumerator DropBlood()
    {
        var pos = interactables[2].transform.localPosition;
        interactables[2].transform.DOLocalMoveY(pos.y - 1.5f, 1).SetEase(Ease.OutQuad);
        // Interactable 2 becomes usable and subscribed only after the one-second drop finishes, so
        // it cannot be used mid-fall.
        yield return new WaitForSeconds(1f);

        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }
}
