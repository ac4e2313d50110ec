/*
 * Runs an eight-step drawer puzzle in which placing items and picking items up moves a saved step
 * counter forward, and replays that counter on load to rebuild the scene. Start registers one
 * loader per step, then, for token id 1 with changeDrawerPosition set, rotates the three drawers'
 * travel ranges and draw order. InteractableCompleted advances CurrentPuzzleStep and subscribes to
 * the next interactable. For a saved step n, Initialize invokes the first n loaders so the
 * enabled, hidden and subscribed state matches what live play would have left. Interactables 5 and
 * 6 may be finished in either order, which steps 6, 7 and 8 encode.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Drawer2DPuzzle : PuzzleBase
{
    /// <summary>
    /// Sorting-order shift applied during the drawer swap; drawers 0 and 1 gain it and drawer 2
    /// loses twice it, so with 15 the shifts are +15, +15 and -30.
    /// </summary>
    [SerializeField]
    private int sortingOrderChangeAmount = 15;
    [SerializeField]
    private float yValue = -59.23f;
    [SerializeField]
    private bool changeDrawerPosition;
    [SerializeField]
    private List<DrawerInteractable> drawers;
    /// <summary>
    /// Copied from GameTokenManager in Start; stays 0 when no manager exists, which leaves the
    /// default drawer layout.
    /// </summary>
    int idVersion;
    [SerializeField]
    bool hasKeys;
    [SerializeField]
    GameObject normalKeys;
    [SerializeField]
    GameObject altKeys;
    [SerializeField]
    Transform dragTutorial;
    /// <summary>
    /// Replays loaders 0 to CurrentPuzzleStep - 1, so a saved step of 3 runs LoadStep1, LoadStep2
    /// and LoadStep3; the list built in Start must already hold at least that many entries.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void Start()
    {
        // Index i holds the loader for reaching step i + 1, and Initialize depends on this order.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);

        

        base.Start();
        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // Rotates the travel ranges: drawer 0 takes drawer 1's range, drawer 1 takes drawer 2's,
        // and drawer 2 takes drawer 0's original range saved just below. Each drawer is then moved
        // to its new maxUpValue, keeping its x and z.
        if(changeDrawerPosition && idVersion == 1)
        {
            dragTutorial.transform.localPosition = new Vector3(dragTutorial.transform.localPosition.x, yValue, dragTutorial.transform.localPosition.z);
            // Saved before drawer 0 is overwritten, since drawer 2 receives these values last.
            var maxDownValue = drawers[0].maxDownValue;
            var maxUpValue = drawers[0].maxUpValue;
            drawers[0].maxDownValue = drawers[1].maxDownValue;
            drawers[0].maxUpValue = drawers[1].maxUpValue;
            drawers[0].transform.localPosition = new Vector3(drawers[0].transform.localPosition.x, drawers[0].maxUpValue, drawers[0].transform.localPosition.z);
            foreach (var item in drawers[0].GetComponentsInChildren<SpriteRenderer>())
            {
                item.sortingOrder += sortingOrderChangeAmount;
            }
            drawers[1].maxDownValue = drawers[2].maxDownValue;
            drawers[1].maxUpValue = drawers[2].maxUpValue;
            drawers[1].transform.localPosition = new Vector3(drawers[1].transform.localPosition.x, drawers[1].maxUpValue, drawers[1].transform.localPosition.z);
            drawers[1].transform.localScale += Vector3.forward * .1f;
            foreach (var item in drawers[1].GetComponentsInChildren<SpriteRenderer>())
            {
                item.sortingOrder += sortingOrderChangeAmount;
            }
            drawers[2].maxDownValue = maxDownValue;
            drawers[2].maxUpValue = maxUpValue;
            drawers[2].transform.localPosition = new Vector3(drawers[2].transform.localPosition.x, drawers[2].maxUpValue, drawers[2].transform.localPosition.z);
            drawers[2].transform.localScale -= Vector3.forward * .1f;
            foreach (var item in drawers[2].GetComponentsInChildren<SpriteRenderer>())
            {
                item.sortingOrder -= sortingOrderChangeAmount * 2;
            }

            if (hasKeys)
            {
                normalKeys.SetActive(false);
                altKeys.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Restores the state after interactable 0 was placed: shows what the placement reveals,
    /// listens for the pick-up of interactable 1 and turns off the placement spot. This mirrors the
    /// index-0 branch of InteractableCompleted, without the hint.
    /// </summary>
    void LoadStep1()
    {
        var interactable = (PlaceInteractable)interactables[0];
        foreach (var item in interactable.RenderersToEnable)
        {
            item.enabled = true;
        }
        foreach (var inter in interactable.InteractablesToEnable)
        {
            inter.enabled = true;
        }
        interactables[1].onInteractableComplete += InteractableCompleted;
        interactables[0].enabled = false;
    }

    /// <summary>
    /// Hides the already collected interactable 1 by turning off its behaviour and its sprite.
    /// </summary>
    void LoadStep2()
    {
        interactables[1].enabled = false;

        interactables[1].GetComponent<PickUpInteractable>().enabled = false;
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Same restoration as LoadStep1 for placement spot 2, then listens for interactable 3.
    /// </summary>
    void LoadStep3()
    {
        var interactable = (PlaceInteractable)interactables[2];
        foreach (var item in interactable.RenderersToEnable)
        {
            item.enabled = true;
        }
        foreach (var inter in interactable.InteractablesToEnable)
        {
            inter.enabled = true;
        }
        interactables[2].enabled = false;
        interactables[3].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// Hides collected interactable 3, including every child sprite and not only its own.
    /// </summary>
    void LoadStep4()
    {
        interactables[3].enabled = false;
        foreach (var item in interactables[3].GetComponentsInChildren<SpriteRenderer>())
        {
            item.enabled = false;
        }

        interactables[3].GetComponent<PickUpInteractable>().enabled = false;
        interactables[3].GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Restores placement 4 and listens for both pick-ups 5 and 6, which can finish in either
    /// order.
    /// </summary>
    void LoadStep5()
    {
        var interactable = (PlaceInteractable)interactables[4];
        foreach (var item in interactable.RenderersToEnable)
        {
            item.enabled = true;
        }
        foreach (var inter in interactable.InteractablesToEnable)
        {
            inter.enabled = true;
        }
        interactables[5].onInteractableComplete += InteractableCompleted;
        interactables[6].onInteractableComplete += InteractableCompleted;
        interactables[4].enabled = false;
    }

    /// <summary>
    /// Hides interactable 5 only when the saved step is 6. Initialize also calls this for a saved
    /// step of 7, but 7 means only interactable 6 was taken, so 5 must stay visible; for 8 the
    /// check fails as well and LoadStep8 hides both.
    /// </summary>
    void LoadStep6()
    {
        if (CurrentPuzzleStep < 7)
        {
            foreach (var item in ((PickUpInteractable)interactables[5]).RenderersToDisable)
            {
                item.enabled = false;
            }
            interactables[5].enabled = false;

            interactables[5].GetComponent<PickUpInteractable>().enabled = false;
            interactables[5].GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    /// <summary>
    /// Hides interactable 6 only when the saved step is 7; a saved 8 skips this and leaves the work
    /// to LoadStep8.
    /// </summary>
    void LoadStep7()
    {
        if (CurrentPuzzleStep < 8)
        {
            foreach (var item in ((PickUpInteractable)interactables[6]).RenderersToDisable)
            {
                item.enabled = false;
            }
            interactables[6].enabled = false;

            interactables[6].GetComponent<PickUpInteractable>().enabled = false;
            interactables[6].GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Final state with both pick-ups 5 and 6 collected.
    /// </summary>
    void LoadStep8()
    {
        foreach (var item in ((PickUpInteractable)interactables[5]).RenderersToDisable)
        {
            item.enabled = false;
        }

        foreach (var item in ((PickUpInteractable)interactables[6]).RenderersToDisable)
        {
            item.enabled = false;
        }
        interactables[5].enabled = false;

        interactables[5].GetComponent<PickUpInteractable>().enabled = false;
        interactables[6].enabled = false;

        interactables[6].GetComponent<PickUpInteractable>().enabled = false;

        interactables[5].GetComponent<SpriteRenderer>().enabled = false;
        interactables[6].GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// One-shot handler: the first camera view change after the hint appears removes the hint and
    /// unsubscribes itself.
    /// </summary>
    void CameraViewChanged(Camera2DView view)
    {
        TutorialManager.instance.DeactivateHint("DrawerAnimated");
        CameraManager2D.instance.onViewChanged -= CameraViewChanged;
    }

    /// <summary>
    /// Maps each completed interactable by its list index to the next step; an interactable not in
    /// the list gives -1 and changes nothing beyond the base call.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if(interactables.IndexOf(interactable) == 0)
        {
            // Shows the DrawerAnimated hint, which is cleared on the next camera view change or
            // when interactable 1 completes, whichever comes first.
            TutorialManager.instance.ActivateHint("DrawerAnimated", 5);
            CameraManager2D.instance.onViewChanged += CameraViewChanged;
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 1;
        }

        // Collecting interactable 1 also clears the hint directly, in case the camera never
        // changed view.
        if (interactables.IndexOf(interactable) == 1)
        {
            FindObjectOfType<RoseMaskPuzzle>().DeactivateCrow();
            TutorialManager.instance.DeactivateHint("DrawerAnimated");
            CurrentPuzzleStep = 2;
        }

        if (interactables.IndexOf(interactable) == 2)
        {
            CurrentPuzzleStep = 3;
            interactables[3].onInteractableComplete += InteractableCompleted;
        }

        if (interactables.IndexOf(interactable) == 3)
        {
            CurrentPuzzleStep = 4;
        }

        if (interactables.IndexOf(interactable) == 4)
        {
            CurrentPuzzleStep = 5;
            interactables[5].onInteractableComplete += InteractableCompleted;
            interactables[6].onInteractableComplete += InteractableCompleted;
        }

        // Steps 6 and 7 record which pick-up came first: taking 5 gives 6, unless 6 was already
        // taken (step 7), in which case both are done and the step becomes 8. Example: taking 6
        // then 5 goes 5 → 7 → 8.
        if (interactables.IndexOf(interactable) == 5)
        {
            if (CurrentPuzzleStep == 7)
            {
                CurrentPuzzleStep = 8;
            }
            else
            {
                CurrentPuzzleStep = 6;
            }
        }
        // Mirror of the branch above: taking 6 after 5 (step 6) finishes at 8, otherwise the step
        // becomes 7.
        if (interactables.IndexOf(interactable) == 6)
        {
            if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 8;
            }
            else
            {
                CurrentPuzzleStep = 7;
            }
        }
    }
}
