/*
 * The clock whose three time effects other puzzles unlock in turn: the smoke's first view
 * (CanPlayFirstEffect), the third Albert part (CanPlaySecondEffect) and the coin puzzle's last
 * view (CanPlayThirdEffect). Effects play only once the clock is wound (WindDone, when the rose
 * mask is placed) and strictly in order, each by activating its effect object. CurrentPuzzleStep
 * counts the effects played; Initialize replays them after a load, and the puzzle completes when
 * all have played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClockTimePuzzle : PuzzleBase
{
    public static ClockTimePuzzle instance;

    /// <summary>
    /// The first, second and third effect, activated when each plays.
    /// </summary>
    [SerializeField]
    private List<GameObject> effects;

    private readonly bool[] unlocked = new bool[3];
    private bool wound;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        base.Start();
    }

    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    private void LoadStep1() { RestoreEffect(0); }
    private void LoadStep2() { RestoreEffect(1); }
    private void LoadStep3() { RestoreEffect(2); }

    private void RestoreEffect(int index)
    {
        wound = true;
        unlocked[index] = true;
        ShowEffect(index);
        if (index == unlocked.Length - 1) Complete();
    }

    public void CanPlayFirstEffect() { Unlock(0); }
    public void CanPlaySecondEffect() { Unlock(1); }
    public void CanPlayThirdEffect() { Unlock(2); }

    public void WindDone()
    {
        wound = true;
        PlayUnlockedEffects();
    }

    private void Unlock(int index)
    {
        unlocked[index] = true;
        PlayUnlockedEffects();
    }

    /// <summary>
    /// Plays, in order, every unlocked effect after the ones already played; a locked effect
    /// holds back the ones after it.
    /// </summary>
    private void PlayUnlockedEffects()
    {
        if (!wound) return;
        while (CurrentPuzzleStep < unlocked.Length && unlocked[CurrentPuzzleStep])
        {
            ShowEffect(CurrentPuzzleStep);
            CurrentPuzzleStep++;
            if (CurrentPuzzleStep == unlocked.Length) Complete();
        }
    }

    private void ShowEffect(int index)
    {
        if (effects != null && index < effects.Count && effects[index])
            effects[index].SetActive(true);
    }

    private void Complete()
    {
        if (IsFinished) return;
        IsFinished = true;
        if (onPuzzleComplete != null) onPuzzleComplete(true, this);
        MyCurrentState = CurrentState.Completed;
    }
}
