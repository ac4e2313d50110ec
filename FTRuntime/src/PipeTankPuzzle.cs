/*
 * Drives the tank stage: OpenTank flips the tank 180 degrees after a 0.7 s wait. Pressing the
 * button flips a panel, raises a pump and turns a handle in sequence, and only then enables and
 * listens to interactables 1 and 2. Slider and lever completions set two angles that Update adds
 * together and eases an indicator dial toward every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PipeTankPuzzle : PuzzleBase
{
    [SerializeField] AnimationCurve curve;
    [SerializeField] Transform tank;
    private float leverRotation;
    private float sliderRotation;
    private float currentRotation;
    [SerializeField]Transform flipPanel;
    [SerializeField]Transform pump;
    [SerializeField] Transform handle;
    [SerializeField] Transform indicator;
    protected override void Start()
    {
        base.Start();
    }
    public void OpenTank()
    {
        StartCoroutine(OpenTankAnimation());
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if(interactable is ButtonInteractable)
        {
            StartCoroutine(RestAnimation());
            // Sets the pressed button's local X rotation to -60.
            interactable.transform.localEulerAngles = new Vector3(-60, 0, 0);
        }
        if(interactable is IndexSliderInteractable)
        {
            // The slider adds 45 degrees per index and the lever gives 180 minus 90 per index.
            // Slider index 2 and lever index 1 give 90 + 90 = 180 for the dial.
            sliderRotation = 45 * ((IndexSliderInteractable)interactable).CurrentIndex;
        }
        if (interactable is LeverIndexInteractable)
        {
            leverRotation = 180 - 90*((LeverIndexInteractable)interactable).currentIndex;
        }
    }
    private void Update()
    {
        // Closes 12·deltaTime of the gap each frame, so the dial settles within a fraction of a
        // second; before any lever event the lever term is 0.
        currentRotation += (leverRotation + sliderRotation - currentRotation) * 12* Time.deltaTime;
        indicator.transform.localEulerAngles = new Vector3(0,0,currentRotation);
    }
    IEnumerator OpenTankAnimation()
    {
        yield return new WaitForSeconds(0.7f);
        float timer = 0;
        while (timer < 1)
        {
            tank.localEulerAngles = new Vector3(180*curve.Evaluate(timer),0,0);
            yield return null;
            timer += Time.deltaTime;
        }
        tank.localEulerAngles = new Vector3(180*curve.Evaluate(1),0,0);
    }
    /// <summary>
    /// Three stages of about one second each run back to back, each ending by snapping to curve(1).
    /// The panel rotates to 180 times the curve, the pump rises by half of 0.05280535, and the
    /// handle turns to -90. Interactables 1 and 2 become usable only after the last stage.
    /// </summary>
    IEnumerator RestAnimation()
    {
        yield return null;
        float timer = 0;
        while(timer < 1)
        {
            flipPanel.localEulerAngles = new Vector3(180*curve.Evaluate(timer),0,0);
            yield return null;
            timer += Time.deltaTime;
        }
        flipPanel.localEulerAngles = new Vector3(180*curve.Evaluate(1),0,0);
        timer = 0;
        Vector3 basePosition = pump.localPosition;
        while (timer < 1)
        {
            pump.localPosition = basePosition + Vector3.up * (0.05280535f/2) * curve.Evaluate(timer);
            yield return null;
            timer += Time.deltaTime;
        }
        pump.localPosition = basePosition + Vector3.up * (0.05280535f/2) * curve.Evaluate(1);
        timer = 0;
        while (timer < 1)
        {
            handle.localEulerAngles = new Vector3(0,0,-90* curve.Evaluate(timer));
            yield return null;
            timer += Time.deltaTime;
        }
        handle.localEulerAngles = new Vector3(0,0,-90* curve.Evaluate(1));
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }
}
