/*
 * Runs one gem socket among those in allPuzzles: interactables 0 to 2 accept the white, red and
 * orange gems, and interactables[3] removes the placed gem. Placing a gem records its slot, plays
 * an insert clip chosen by how many sockets are already filled, swaps the place slots for the
 * remove button, and tells StainedGlassPuzzle whether the slot matches index. Removing it reverses
 * this and returns the gem to the inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemPuzzle : PuzzleBase
{
    public int index;
    /// <summary>
    /// Filled in Start in the same order as interactables 0 to 2, so gems[currentIndex] is the gem
    /// for the slot last used.
    /// </summary>
    private List<PickUpInteractable> gems = new();
    private int currentIndex;

    [SerializeField] private PickUpInteractable whiteGem;
    [SerializeField] private PickUpInteractable redGem;
    [SerializeField] private PickUpInteractable orangeGem;
    private InteractableBase placed;
    [SerializeField] private SimpleAudioEvent insert;
    [SerializeField] private List<GemPuzzle> allPuzzles;
    public bool isPlaced;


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
        base.Start();
        gems.Add(whiteGem);
        gems.Add(redGem);
        gems.Add(orangeGem);
        foreach (var inter in interactables)
        {
            // Colliders stay off until Activate turns them back on.
            inter.GetComponent<Collider>().enabled = false;
        }

        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
    }

    private void LoadStep1()
    {
        // CurrentPuzzleStep is the slot of the last placed gem plus 1, so Initialize puts that gem
        // back into the inventory.
        if (CurrentPuzzleStep == 1)
        {
            InventorySystem.instance.AddInteractable(whiteGem, -1, false);
        }
    }

    private void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            InventorySystem.instance.AddInteractable(redGem, -1, false);
        }
    }

    private void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            InventorySystem.instance.AddInteractable(orangeGem, -1, false);
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            // Counts the sockets filled before this one sets isPlaced. The first placement plays
            // clips[0], and a placement made after two others plays clips[2], so clips needs an
            // entry for each count reached.
            int count = 0;

            foreach (GemPuzzle g in allPuzzles)
            {
                if (g.isPlaced)
                    count++;
            }
            Debug.Log(count);
            isPlaced = true;
            interactable.GetComponent<AudioSource>().PlayOneShot(insert.clips[count]); 
            placed = interactable;
            currentIndex = interactables.IndexOf(interactable);
            CurrentPuzzleStep = currentIndex + 1;
            interactables[0].enabled = false;
            interactables[1].enabled = false;
            interactables[2].enabled = false;
            interactables[3].enabled = true;
            interactables[3].onInteractableComplete += InteractableCompleted;
            StainedGlassPuzzle.instance.GemCorrect(currentIndex == index, index);
            placed.GetComponent<HighlightGem>().StartHighlight();
        }

        if (interactable is ButtonInteractable)
        {
            isPlaced = false;
            placed.SetIsFinished(false);
            placed.GetComponent<MeshRenderer>().enabled = false;
            StartCoroutine(DelayActivated());
            interactables[3].enabled = false;
            interactables[3].onInteractableComplete -= InteractableCompleted;
            InventorySystem.instance.AddInteractable(gems[currentIndex], -1, false);
            // Removal always reports the slot as not correct, whatever gem was in it.
            StainedGlassPuzzle.instance.GemCorrect(false, index);
        }
    }

    public void Activate()
    {
        foreach (var inter in interactables)
        {
            inter.GetComponent<Collider>().enabled = true;
        }
    }

    public void DeactivateGems()
    {
        Debug.Log(name);
        interactables[3].onInteractableComplete -= InteractableCompleted;
        interactables[3].enabled = false;
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        interactables[2].enabled = false;
    }

    private IEnumerator DelayActivated()
    {
        yield return null;
        interactables[0].enabled = true;
        interactables[1].enabled = true;
        interactables[2].enabled = true;
    }
}
