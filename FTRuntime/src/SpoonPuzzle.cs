/*
 * Runs a four-step spoon puzzle that begins when Activate sets step 1. Pressing the corner button
 * slides the scroll out (step 2). Displacing the scroll enables the spoon and notifies
 * RoseMaskPuzzle (step 3), and picking up the spoon records step 4. Initialize replays LoadStep1
 * onward up to the saved step. The CurrentPuzzleStep checks inside LoadStep2 and LoadStep3 keep
 * the replay from re-arming interactions that a later step has already finished.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpoonPuzzle : PuzzleBase
{
    [SerializeField] private GameObject corner;
    [SerializeField] private GameObject scroll;
    [SerializeField] private SpriteRenderer blue;
    [SerializeField] private PickUp2DInteractable spoon;
    [SerializeField] private SpriteRenderer mirrorCode;
    [SerializeField] private SpriteRenderer mirrorCode2;
    [SerializeField] private GameObject square;

    public override void Initialize()
    {
        base.Initialize();
        // Example: at step 3, LoadStep2 skips MoveScroll because 3 is not below 3, and LoadStep3
        // enables the spoon because 3 is below 4. At step 4 the spoon stays disabled and LoadStep4
        // hides its sprite.
        for (int x = 0; x < CurrentPuzzleStep; x++)
        {
            puzzleStepMethods[x].Invoke();
        }
    }

    //RUNS ON PUZZLE START
    protected override void Start()
    {
        //Set puzzle step methods
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);

        base.Start();
    }

    private void LoadStep1()
    {
        blue.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

        //Enable scroll
        corner.SetActive(true);
        corner.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
    }

    private void LoadStep2()
    {
        square.SetActive(false);
        corner.SetActive(false);
        scroll.SetActive(true);

        mirrorCode.enabled = false; ;
        mirrorCode2.enabled = false;

        if (CurrentPuzzleStep < 3)
        {
            StartCoroutine(MoveScroll());
        }
    }

    //Activate Spoon
    private void LoadStep3()
    {
        mirrorCode.enabled = false; ;
        mirrorCode2.enabled = false;

        // Snaps the scroll to a fixed position instead of running MoveScroll's animation.
        scroll.transform.localPosition = new Vector3(1.582f, -1.1f, 0);

        if (CurrentPuzzleStep < 4)
        {
            spoon.enabled = true;
            spoon.onInteractableComplete += SpoonPickedup;
        }
    }

    private void LoadStep4()
    {
        spoon.GetComponent<SpriteRenderer>().enabled = false;
    }

    //Happens when an interactable has been completed
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is ButtonInteractable)
        {
            CurrentPuzzleStep = 2;

            square.SetActive(false);
            // Unlike LoadStep2, this keeps the corner object active and turns off only its button
            // and sprite.
            corner.GetComponent<ButtonInteractable>().enabled = false;
            corner.GetComponent<SpriteRenderer>().enabled = false;
            scroll.SetActive(true);

            mirrorCode.enabled = false;;
            mirrorCode2.enabled = false;

            StartCoroutine(MoveScroll());
        }

        if (interactable is DisplaceInteractable)
        {
            CurrentPuzzleStep = 3;

            // Needs a RoseMaskPuzzle in the scene; FindObjectOfType returns null otherwise and
            // this call throws.
            FindObjectOfType<RoseMaskPuzzle>().SpoonDone();

            //Activate Spoon
            mirrorCode.enabled = false;
            mirrorCode2.enabled = false;
            spoon.enabled = true;
            spoon.onInteractableComplete += SpoonPickedup;
        }
    }

    private void SpoonPickedup(bool picked, InteractableBase spoonThing)
    {
        CurrentPuzzleStep = 4;
    }

    public void Activate()
    {
        // Uses the same setup as LoadStep1 and also records step 1.
        CurrentPuzzleStep = 1;

        blue.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

        //Enable scroll
        corner.SetActive(true);
        corner.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
    }

    private IEnumerator MoveScroll()
    {
        scroll.transform.DOLocalMoveX(-1.977f, 0.2f).SetEase(Ease.OutCirc);
        // The DisplaceInteractable is enabled and subscribed only after the 0.2-second slide ends,
        // so it cannot complete while the scroll is still moving.
        yield return new WaitForSeconds(0.2f);
        scroll.GetComponent<DisplaceInteractable>().enabled = true;
        scroll.GetComponent<DisplaceInteractable>().onInteractableComplete += InteractableCompleted;
    }

}
