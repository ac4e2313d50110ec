/*
 * Requires interactables to be completed in a fixed order of four pairs, each entry being an index
 * into the inherited interactables list; completing all four pairs finishes the puzzle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameAPuzzle : PuzzleBase
{
  private int stepCount;
  private int stepNumber;
  private List<int[]> allSteps = new List<int[]>();
  private int[] step1 = { 0, 3 };
  private int[] step2 = { 1, 7 };
  private int[] step3 = { 2, 4 };
  private int[] step4 = { 5, 6 };

  protected override void Start()
  {
    base.Start();
    allSteps.Add(step1);
    allSteps.Add(step2);
    allSteps.Add(step3);
    allSteps.Add(step4);
  }

  protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
  {
    base.InteractableCompleted(isFinished, interactable);

    if (IsFinished)
      return;

    //Check if the expected interactable of the current step is completed
    if (allSteps[stepCount][stepNumber] == interactables.IndexOf(interactable))
    {
      // Example: in the first pair {0, 3}, completing 0 moves to position 1, then completing 3
      // moves on to pair {1, 7}; completions out of order are ignored and don't reset progress.
      if(stepNumber == 0)
      {
        stepNumber++;
      }
      else
      {
        stepCount++;
        stepNumber = 0;
      }

      if(stepCount == 4)
      {
        CompletePuzzle();
      }
    }
  }

  private void CompletePuzzle()
  {
    IsFinished = true;
    Debug.Log("AWDWDAWD");
  }

}
