/*
 * Tracks puzzle progress from a list of highlighted objects: each one's completion hides the guide
 * arrow and raises the saved step to its position in the list. On initialize, the step methods for
 * every saved step are replayed in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighlightManagerLevel2Puzzle : PuzzleBase
{
    public static HighlightManagerLevel2Puzzle instance;

    [SerializeField]
    List<HighlightUntillCompleted> highlighters;
    [SerializeField]
    GameObject highLightArrow;

    [SerializeField]
    List<HighlightUntillCompleted> sliders;

    protected override void Awake()
    {
        // Set before base.Awake so the static instance is already assigned during the base setup.
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);

        foreach(HighlightUntillCompleted highlighter in highlighters)
        {
            highlighter.onHighlightDone += SetCurrentPuzzleStep;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        // Runs steps 0 to CurrentPuzzleStep-1 that have a method, so a saved step of 0 replays nothing.
        for(int i = 0; i < CurrentPuzzleStep && i < puzzleStepMethods.Count; i ++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        sliders[0].Stop();
        sliders[1].Stop();
        highLightArrow.SetActive(false);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

    }

    public void SetCurrentPuzzleStep(bool done, HighlightUntillCompleted highlighter)
    {
        highLightArrow.SetActive(false);
        // List positions count from 1, so the second highlighter gives step 2. An unlisted
        // highlighter gives -1+1 = 0, which never passes the check.
        int stepId = highlighters.IndexOf(highlighter) + 1;
        // Progress only rises. A highlighter that finishes again, or one earlier in the list,
        // leaves it unchanged.
        if(stepId > CurrentPuzzleStep)
        {
            CurrentPuzzleStep = stepId;
        }
    }

}
