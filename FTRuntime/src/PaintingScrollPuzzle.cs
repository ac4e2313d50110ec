/*
 * Completes a puzzle of four scroll pieces. It checks on normal completion reports and on every
 * scroll event, counting the interactables whose isCorrect is set. At four, it runs a cutscene
 * whose event slides the key door open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PaintingScrollPuzzle : PuzzleBase
{
    [SerializeField] private Transform keyDoor;
    [SerializeField] private CameraNode cutsceneNode;
    [SerializeField] private AnimationCurve curve;

    protected override void Start()
    {
        base.Start();
        // Scroll events feed the same check, so the count is redone after each scroll.
        foreach (var i in interactables)
        {
            ((ScrollRotateInteractable) i).onInteractableScrolled += InteractableCompleted;
        }
    }
    
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if (IsFinished) return;

        base.InteractableCompleted(isFinished, interactable);

        int amountFinished = 0;
        foreach (var i in interactables)
        {
            if(((ScrollRotateInteractable)i).isCorrect == true)
            {
                amountFinished += 1;
            }
        }
        
        // The count is rebuilt from scratch on each call, so pieces that turn incorrect again drop
        // out.
        if (amountFinished == 4)
        {
            FinishPuzzle();
        }
    }
    
    private void FinishPuzzle()
    {
        IsFinished = true;

        CutsceneManager.instance.cutSceneNode = cutsceneNode;
        CutsceneManager.instance.onCutsceneEvent += StartOpenDoor;
        StartCoroutine(CutsceneManager.instance.StartCutscene(0.4f, 0f, 1.5f, 1.5f));
    }

    private void StartOpenDoor()
    {
        StartCoroutine(OpenDoor());
        // Removing the handler here lets the door open only once.
        CutsceneManager.instance.onCutsceneEvent -= StartOpenDoor;
    }
    
    /// <summary>
    /// Slides the door along its local x axis from a fixed base position by the curve value over
    /// about one second; the final assignment uses the curve at 1.
    /// </summary>
    private IEnumerator OpenDoor()
    {
        float timer = 0;
        while (timer < 1)
        {
            keyDoor.localPosition = new Vector3(-0.1082654f, -0.147936f, -0.01040813f) + Vector3.right * -0.19573459f * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        keyDoor.localPosition = new Vector3(-0.1082654f, -0.147936f, -0.01040813f) + Vector3.right * -0.19573459f * curve.Evaluate(1);
    }
}
