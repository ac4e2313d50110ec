/*
 * Checks a pattern puzzle. After each interactable report, it compares each
 * WindowPartInteractable's Selected state, in list order, against a 15-entry code. When all of
 * them match, it runs a cutscene whose event slides the lever door open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PaintingLightingPuzzle : PuzzleBase
{
    [SerializeField] private Transform leverDoor;
    [SerializeField] private CameraNode cutsceneNode;
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Entry n is the required state of the nth interactable, with 1 meaning selected.
    /// </summary>
    private int[] code = new []{1, 0, 0, 0, 0, 1, 0, 1, 0, 1, 1, 0, 0, 0, 1};
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        // Once the puzzle is solved, later reports are ignored.
        if (IsFinished) return;

        base.InteractableCompleted(isFinished, interactable);

        int amountFinished = 0;
        int codeIndex = 0;
        foreach (var i in interactables)
        {
            // Counting stops at the first mismatch, so amountFinished is the length of the
            // matching prefix and reaches 15 only when every entry matches.
            if ( (((WindowPartInteractable)i).Selected == true && code[codeIndex] != 1) || (((WindowPartInteractable)i).Selected == false && code[codeIndex] != 0))
            {
                break;
            }
            else
            {
                amountFinished += 1;
            }
        
            codeIndex += 1;
        }
        
        if (amountFinished == 15)
        {
            FinishPuzzle();
        }
    }
    
    private void FinishPuzzle()
    {
        IsFinished = true;

        CutsceneManager.instance.cutSceneNode = cutsceneNode;
        // StartOpenDoor removes itself from this event, so the door opens once.
        CutsceneManager.instance.onCutsceneEvent += StartOpenDoor;
        StartCoroutine(CutsceneManager.instance.StartCutscene(0.4f, 0f, 1.5f, 1.5f));
    }

    private void StartOpenDoor()
    {
        StartCoroutine(OpenDoor());
        CutsceneManager.instance.onCutsceneEvent -= StartOpenDoor;
    }
    
    /// <summary>
    /// Moves the door along local forward from a fixed base position by the curve value over about
    /// one second; the final assignment uses the curve at 1 because the loop can stop short of it.
    /// </summary>
    private IEnumerator OpenDoor()
    {
        float timer = 0;
        while (timer < 1)
        {
            leverDoor.localPosition = new Vector3(-.01179342f, -.09388888f, 0.08374616f) + Vector3.forward * -0.14074616f * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        leverDoor.localPosition = new Vector3(-.01179342f, -.09388888f, 0.08374616f) + Vector3.forward * -0.14074616f * curve.Evaluate(1);
    }
}
