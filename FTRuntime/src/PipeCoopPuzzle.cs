/*
 * Five levers must be completed in index order, each reporting isCorrect. Every correct lever
 * fills one blood column, lights its indicator and shakes a pipe, and the fifth completes the
 * puzzle and locks all levers. Any wrong or out-of-order lever resets columns, indicators and
 * levers to the start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PipeCoopPuzzle : PuzzleBase
{
    [SerializeField] List<IndicatorBehaviour> indicators;
    List<int> bloodValues = new List<int> {0,0,0,0,0};
    int currentIndex;
    [SerializeField] List<Transform> bloodTransforms;
    protected override void Start()
    {
        base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Casts every interactable to BloodLeverInteractable. With currentIndex 2, a correct lever
        // 2 raises it to 3 and fills column and indicator 2.
        if(((BloodLeverInteractable)interactable).isCorrect && interactables.IndexOf(interactable) == currentIndex)
        {
            currentIndex++;
            if(currentIndex < 5)
            {
                bloodValues[currentIndex-1] = 1;
                indicators[currentIndex-1].Activate();
                ShakePipes.instance.ShakeCoopPipe(currentIndex,true);
                return;
            }
            CompletePuzzle();
            return;
        }
        currentIndex = 0;
        Reset();
    }
    private void Update()
    {
        foreach(var bloodT in bloodTransforms)
        {
            // Eases each column's Y scale toward its 0 or 1 value, closing deltaTime of the
            // remaining gap each frame.
            bloodT.localScale = new Vector3(1, bloodT.localScale.y + (bloodValues[bloodTransforms.IndexOf(bloodT)] - bloodT.localScale.y) * Time.deltaTime, 1);
        }
    }
    void CompletePuzzle()
    {
        bloodValues[currentIndex - 1] = 1;
        indicators[currentIndex - 1].Activate();
        foreach(var interactable in interactables)
        {
            interactable.canBeInteractedWith = false;
        }
    }
    void Reset()
    {
        foreach (var indicator in indicators)
        {
            indicator.Reset();
        }
        for(int i =0; i < bloodValues.Count;i++)
        {
            bloodValues[i] = 0;
            ShakePipes.instance.ShakeCoopPipe(i,false);
        }
        foreach(var interactable in interactables)
        {
            ((BloodLeverInteractable)interactable).Reset();
        }
    }
}
