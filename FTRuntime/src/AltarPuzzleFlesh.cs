/*
 * Saves and restores a three-step altar compartment that holds a book. The book calls BookPlaced
 * for step 1 and BookDone for step 2, and any pickup saves step 3. On load the steps replay in
 * order: step 1 shows the placed item and disables both interactables, step 2 shows the book and
 * marks it complete, and step 3 hides the pickup.
 */
using System.Collections.Generic;
using UnityEngine;

public class AltarPuzzleFlesh : PuzzleBase
{
    [SerializeField]
    private GameObject book;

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
        interactables[0].enabled = false;
        interactables[1].enabled = false;

        foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
        {
            renderer.enabled = true;
        }
    }

    private void LoadStep2()
    {
        book.SetActive(true);
        // Activates the book first and then marks its puzzle complete with false passed in, so the
        // book appears already solved when reloaded.
        book.GetComponent<BookPuzzle>().Complete(false);
    }

    private void LoadStep3()
    {
        interactables[2].enabled = false;
        foreach (Renderer renderer in ((PickUpInteractable)interactables[2]).RenderersToDisable)
        {
            renderer.enabled = false;
        }
        interactables[2].GetComponent<SpriteRenderer>().enabled = false;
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

        // Jumps straight to step 3 whatever the current step is. On load that replays all three
        // steps.
        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 3;
        }
    }

    public void BookPlaced()
    {
        CurrentPuzzleStep = 1;
    }

    public void BookDone()
    {
        CurrentPuzzleStep = 2;
    }
}
