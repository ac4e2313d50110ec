/*
 * Runs a three-step peekhole puzzle whose steps advance through placing an interactable, turning a
 * key, the opening animation ending, and PeekholeDone. Start registers one loader per step, and
 * Initialize replays the loaders for steps already reached so a restored puzzle rebuilds its scene
 * state. When a turned key starts the Animator, AnimationFinished later holds the animation on its
 * last frame and activates the door puzzle. ServoNoise is a coroutine that plays timed servo
 * sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PeekholeOpenPuzzle : PuzzleBase
{
    [SerializeField]
    private Transform topDoor;
    [SerializeField]
    private Transform botDoor;
    [SerializeField]
    private PeekholeDoorPuzzle puzzle;
    [SerializeField]
    private GameObject node;

    [SerializeField]
    private Transform keySurrounding;

    protected override void Start()
    {
        // List index i restores the scene as it stands once step i+1 was reached.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        base.Start();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Example: with CurrentPuzzleStep 2, LoadStep1 and LoadStep2 run in order.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        interactables[1].GetComponent<MeshRenderer>().enabled = true;
        interactables[1].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
        interactables[0].GetComponent<PlaceInteractable>().enabled = false;
        keySurrounding.SetParent(interactables[1].transform);
        interactables[1].enabled = true;
        // Routes the second interactable's completion back into InteractableCompleted.
        interactables[1].onInteractableComplete += InteractableCompleted;
    }

    private void LoadStep2()
    {
        interactables[1].enabled = false;
        // Below step 3, the opening animation resumes and the doors jump straight to their open
        // heights.
        if (CurrentPuzzleStep < 3)
        {
            GetComponent<Animator>().enabled = true;
            GetComponent<Animator>().speed = 1;
            // Adding the difference sets y to exactly 0.164: from 0.1 this adds 0.064.
            topDoor.localPosition += new Vector3(0, 0.164f - topDoor.localPosition.y, 0);
            botDoor.localPosition += new Vector3(0, -0.1255f - botDoor.localPosition.y, 0);
        }
    }

    private void LoadStep3()
    {
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            // Does at runtime what LoadStep1 does on reload.
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            keySurrounding.SetParent(interactables[1].transform);
            CurrentPuzzleStep = 1;
        }

        if (interactable is RotateBackKeyInteractable)
        {
            interactable.enabled = false;
            GetComponent<Animator>().enabled = true;
            CurrentPuzzleStep = 2;
        }
    }

    public void PeekholeDone()
    {
        CurrentPuzzleStep = 3;
    }

    public void AnimationFinished()
    {
        // Freezes on ExtendPeekhole's final frame (normalized time 1) before disabling the
        // Animator, so the doors stay extended.
        GetComponent<Animator>().speed = 0;
        GetComponent<Animator>().Play("ExtendPeekhole", -1, 1);
        GetComponent<Animator>().enabled = false;
        puzzle.Activate();
    }

    IEnumerator ServoNoise()
    {
        // The waits space out four servo sounds of different lengths.
        yield return new WaitForSeconds(.3f);
        ServoSound.instance.StartServoSound(.25f);
        yield return new WaitForSeconds(.4f);
        ServoSound.instance.StartServoSound(.25f);
        yield return new WaitForSeconds(.3f);
        ServoSound.instance.StartServoSound(1.2f);
        yield return new WaitForSeconds(1.25f);
        ServoSound.instance.StartServoSound(.5f);
    }


}
