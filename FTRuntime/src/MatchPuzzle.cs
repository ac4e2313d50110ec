/*
 * Runs a two-step match puzzle. Completing the displace interactable sets step 1 and enables the
 * matches; picking the matches up sets step 2, shows the painting and queues the back-arrow hint.
 * Until the matches are done, selecting or leaving the camera node swaps the animated and static
 * match hints. Initialize replays the loaders for steps already reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MatchPuzzle : PuzzleBase
{
    [SerializeField] private GameObject tutorial;
    [SerializeField] private CameraNode node;
    [SerializeField] private MaterialScroll arrow;

    private bool matchesDone;

    protected override void Start()
    {
        // Index i holds the loader that reproduces reaching step i+1; Initialize runs the first
        // CurrentPuzzleStep of them.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        base.Start();
        node.onNodeSelected += NodeSelected;
    }

    public override void Initialize()
    {
        base.Initialize();
        for(int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        interactables[0].enabled = false;
        interactables[0].transform.localPosition = new Vector3(-0.001f, 0, -0.102f);

        TutorialManager.instance.DeactivateHint("MatchesAnimated");
        TutorialManager.instance.DeactivateHint("Matches");

        // When step 2 is already reached, LoadStep2 runs next and hides the matches, so enabling
        // and subscribing is skipped.
        if(CurrentPuzzleStep < 2)
        {
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }
    }

    private void LoadStep2()
    {
        matchesDone = true;

        interactables[1].enabled = false;
        interactables[1].GetComponent<MeshRenderer>().enabled = false;
        interactables[1].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    private void NodeSelected(bool selected, CameraNode node)
    {
        if (!matchesDone)
        {
            // Selecting shows the animated match hint and deselecting shows the static one; each
            // first clears the other.
            if (selected)
            {
                TutorialManager.instance.DeactivateHint("Matches");
                TutorialManager.instance.RemoveIdentifier("MatchesAnimated");
                TutorialManager.instance.ActivateHint("MatchesAnimated", 5f);
            }
            else
            {
                TutorialManager.instance.DeactivateHint("MatchesAnimated");
                TutorialManager.instance.RemoveIdentifier("Matches");
                TutorialManager.instance.ActivateHint("Matches", 5f);
            }
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is DisplaceInteractable)
        {
            TutorialManager.instance.DeactivateHint("MatchesAnimated");
            TutorialManager.instance.DeactivateHint("Matches");

            // Match hints stop after the first step, so the node handler is dropped.
            node.onNodeSelected -= NodeSelected;

            CurrentPuzzleStep = 1;
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        if (interactable is PickUpInteractable)
        {
            TutorialManager.instance.DeactivateHint("MatchesAnimated");
            TutorialManager.instance.DeactivateHint("Matches");

            matchesDone = true;

            CurrentPuzzleStep = 2;
            ComputerPuzzle.instance.ShowPainting();

            TutorialManager.instance.ActivateHint("BackArrow", 5f);
            // The next selection event from the base camera node leads on to the painting puzzle's
            // tutorial.
            CameraManager.instance.baseNode.onNodeSelected += NodeDeSelected;
        }
    }

    private void NodeDeSelected(bool selected, CameraNode node)
    {
        // Unsubscribing from the node that raised the event makes this handler run once.
        node.onNodeSelected -= NodeDeSelected;

        TutorialManager.instance.DeactivateHint("BackArrow");
        TutorialManager.instance.ActivateHint("P17", 5f);
        FindObjectOfType<PaintingComputerPuzzle>().ActivateTut();
    }

    public void AnimationDone()
    {
        GetComponent<Animator>().enabled = false;
    }
}
