/*
 * Restores and advances a five-step highlight puzzle: Start registers one restore action per
 * highlighter and subscribes to each completion event, Initialize replays the saved steps, and
 * each completion raises the step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighlightManagerLevel1Puzzle : PuzzleBase
{
    public static HighlightManagerLevel1Puzzle instance;
    [SerializeField] List<HighlightUntillCompleted> highlighters;
    protected override void Awake() {
        instance = this;
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        // Action i stops highlighters[i], so highlighters needs at least five entries in puzzle
        // order.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);

        foreach (HighlightUntillCompleted item in highlighters) {
            item.onHighlightDone += SetCurrentPuzzleStep;
        }
    }
    public override void Initialize() {
        base.Initialize();
        // Needs puzzleStepMethods filled by Start beforehand; a saved step of 2 stops highlighters
        // 0 and 1.
        for (int i = 0; i < CurrentPuzzleStep; i++) {
            puzzleStepMethods[i].Invoke();
        }
    }
    void LoadStep1() {
        highlighters[0].Stop();
    }
    void LoadStep2() {
        highlighters[1].Stop();
    }
    void LoadStep3() {
        highlighters[2].Stop();
    }
    void LoadStep4() {
        highlighters[3].Stop();
    }
    void LoadStep5() {
        highlighters[4].Stop();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
    }
    public void SetCurrentPuzzleStep(bool done, HighlightUntillCompleted highlighter) {
        // Steps are one-based: completing highlighters[2] gives 3, while an unlisted highlighter
        // gives 0.
        int step = highlighters.IndexOf(highlighter) + 1;

        // Progress only rises, so repeating an earlier highlighter never lowers it.
        if (step > CurrentPuzzleStep) {
            CurrentPuzzleStep = step;
        }
    }
}
