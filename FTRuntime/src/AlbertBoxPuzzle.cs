/*
 * Runs a box puzzle as a chain of saved steps: completing a place interaction swaps the lock art
 * and enables interactables[1], a button completion opens the box, and the three pick-ups at
 * interactables 3 to 5 are then taken in any order. CurrentPuzzleStep records progress, and steps
 * 4 to 10 record which of those three are gone. Initialize rebuilds the scene by replaying the
 * LoadStep methods up to the saved step and derives maskCount from it. When the count reaches
 * three, AlbertMaskPuzzle is told.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbertBoxPuzzle : PuzzleBase
{
    [SerializeField] GameObject oldLock;
    [SerializeField] GameObject newLock;
    [SerializeField] GameObject oldBox;
    [SerializeField] GameObject newBox;
    [SerializeField] GameObject oldBoxSmall;
    [SerializeField] GameObject newBoxSmall;
    [SerializeField] GameObject oldLockSmall;
    [SerializeField] GameObject newLockSmall;
    /// <summary>
    /// How many of the pick-ups under newBox have been taken; Initialize derives it from the step
    /// and MaskPickedUp raises it.
    /// </summary>
    int maskCount;
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
        // Steps 4 to 6 mean one taken, 7 to 9 two, and 10 all three. For example, step 8 gives 2,
        // so the next pickup makes 3 and still reaches AlbertMaskPuzzle after a reload.
        maskCount = CurrentPuzzleStep >= 10 ? 3 : CurrentPuzzleStep >= 7 ? 2 : CurrentPuzzleStep >= 4 ? 1 : 0;
    }

    void LoadStep1()
    {
        // Hides the first pick-up and all its extra renderers, so a reload at step 1 or later does
        // not show it again.
        interactables[2].enabled = false;
        interactables[2].GetComponent<SpriteRenderer>().enabled = false;
        foreach (var r in (interactables[2] as PickUpInteractable).RenderersToDisable)
        {
            (r as SpriteRenderer).enabled = false;
        }
    }
    void LoadStep2()
    {
        // Repeats the lock swap that a live place completion does, so a reload shows the new lock
        // and interactables[1] is enabled and listening again.
        interactables[0].enabled = false;
        oldLock.SetActive(false);
        newLock.SetActive(true);
        newLockSmall.SetActive(true);
        oldLockSmall.SetActive(false);
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
    }
    void LoadStep3()
    {
        interactables[1].enabled = false;
        // Reruns the box opening, which also enables the pick-ups under newBox and subscribes
        // MaskPickedUp to them.
        OpenBox();
    }
    void LoadStep4()
    {
        // Steps 4 to 9 each hide their items only when they are the saved step. Replay runs every
        // earlier LoadStep too, so without the check a save at step 7, where items 3 and 4 are
        // taken, would also hide item 5 through LoadStep6.
        if (CurrentPuzzleStep == 4)
        {
            interactables[3].enabled = false;
            interactables[3].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[3] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
        {
            interactables[4].enabled = false;
            interactables[4].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[4] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
        {
            interactables[5].enabled = false;
            interactables[5].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[5] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep7()
    {
        if (CurrentPuzzleStep == 7)
        {
            interactables[3].enabled = false;
            interactables[3].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[3] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
            interactables[4].enabled = false;
            interactables[4].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[4] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep8()
    {
        if (CurrentPuzzleStep == 8)
        {
            interactables[4].enabled = false;
            interactables[4].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[4] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
            interactables[5].enabled = false;
            interactables[5].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[5] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep9()
    {
        if (CurrentPuzzleStep == 9)
        {
            interactables[3].enabled = false;
            interactables[3].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[3] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
            interactables[5].enabled = false;
            interactables[5].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[5] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
        }
    }
    void LoadStep10()
    {        
            // As the last list entry, this runs only when the saved step is 10, so it needs no
            // step check.
            interactables[3].enabled = false;
            interactables[3].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[3] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
            interactables[4].enabled = false;
            interactables[4].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[4] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
            interactables[5].enabled = false;
            interactables[5].GetComponent<SpriteRenderer>().enabled = false;
            foreach (var r in (interactables[5] as PickUpInteractable).RenderersToDisable)
            {
                r.enabled = false;
            }
    }
    protected override void Start()
    {
        // List position i replays step i + 1; Initialize and the step numbers written elsewhere
        // depend on this order.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        puzzleStepMethods.Add(LoadStep9);
        puzzleStepMethods.Add(LoadStep10);
        base.Start();
    }
    public void PickedUp()
    {
        // Jumps straight to the state in which all three items are taken.
        CurrentPuzzleStep = 10;
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // The branch is chosen by the interactable's type, not by its index.
        if (interactable is PlaceInteractable)
        {
            oldLock.SetActive(false);
            newLock.SetActive(true);
            newLockSmall.SetActive(true);
            oldLockSmall.SetActive(false);
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;

            CurrentPuzzleStep = 2;
        }

        if(interactable is ButtonInteractable)
        {
            interactable.enabled = false;
            OpenBox();
            CurrentPuzzleStep = 3;
        }

        // The step < 1 guard keeps a later pick-up from pulling the step back to 1.
        if(interactable is PickUpInteractable && CurrentPuzzleStep < 1)
        {
            CurrentPuzzleStep = 1;            
        }
    }

    private void OpenBox()
    {
        // GetComponentsInChildren covers the root and its descendants on active objects; the
        // direct children of each renderer are also switched explicitly.
        foreach(var box in oldBox.GetComponentsInChildren<SpriteRenderer>())
        {
            box.enabled = false;
            if(box.transform.childCount > 0)
            {
                foreach(Transform child in box.transform)
                {
                    child.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }
        oldBoxSmall.SetActive(false);
        newBoxSmall.SetActive(true);
        foreach (var box in newBox.GetComponentsInChildren<SpriteRenderer>())
        {
            box.enabled = true;
            if (box.transform.childCount > 0)
            {
                foreach (Transform child in box.transform)
                {
                    child.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
        }
        foreach(var inter in newBox.GetComponentsInChildren<InteractableBase>())
        {
            inter.enabled = true;
            
            if(inter is PickUpInteractable)
            {
                // Only pick-ups count toward maskCount; other interactables under newBox are just
                // enabled.
                inter.onInteractableComplete += MaskPickedUp;
            }
        }
    }

    private void MaskPickedUp(bool selected, InteractableBase mask)
    {
        // Counted for any subscribed pick-up, before the step update below.
        maskCount++;
        if(maskCount == 3)
        {
            FindObjectOfType<AlbertMaskPuzzle>().MasksPickedUp();
        }
        // The current step and the index of the item taken give the new step. For example, taking
        // index 4 at step 6 (index 5 already gone) gives 8, and taking index 3 at step 8 gives 10.
        // Steps in which that item is already gone are not listed, so the step stays as it is.
        if(interactables.IndexOf(mask) == 3)
        {
            if(CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 4;
            }
            else if(CurrentPuzzleStep == 5)
            {
                CurrentPuzzleStep = 7;
            }
            else if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 9;
            }
            else if(CurrentPuzzleStep == 8)
            {
                CurrentPuzzleStep = 10;
            }
        }
        else if(interactables.IndexOf(mask) == 4)
        {
            if(CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 5;
            }
            else if(CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 7;
            }
            else if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 8;
            }
            else if (CurrentPuzzleStep == 9)
            {
                CurrentPuzzleStep = 10;
            }
        }
        else if (interactables.IndexOf(mask) == 5)
        {

            if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 6;
            }
            else if (CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 9;
            }
            else if (CurrentPuzzleStep == 5)
            {
                CurrentPuzzleStep = 8;
            }
            else if (CurrentPuzzleStep == 7)
            {
                CurrentPuzzleStep = 10;
            }
        }
    }
}
