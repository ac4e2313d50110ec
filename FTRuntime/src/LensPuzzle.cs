/*
 * Runs a carousel puzzle in three stages, counted in count and saved in CurrentPuzzleStep. Two
 * displace interactions turn the carousel from 0 to 120 degrees. Completing the lens rotation arms
 * the lens pickup. Taking the lens turns the carousel on to 240. Initialize replays the LoadStep
 * methods so a saved step restores the carousel angle, the handlers and count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LensPuzzle : PuzzleBase
{
    int count = 0;
    [SerializeField]
    GameObject carousel;
    [SerializeField]
    AnimationCurve curve;
    protected override void Awake()
    {
        base.Awake();
        
    }

    protected override void Start()
    {
        base.Start();
       
        
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

    }

    public override void Initialize()
    {
        base.Initialize();
        for(int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        // Restores the open carousel and lens portal pieces for steps 1 and 2; at step 3,
        // LoadStep3 sets the final angle instead.
        if(CurrentPuzzleStep < 3)
        {
            carousel.transform.localEulerAngles = new Vector3(0, 120, 0);
            interactables[2].onInteractableComplete += InteractableCompleted;
            (interactables[2] as LensRotateInteractable).UpdatePortalPieces(180);
            count = 3;
        }

    }

    void LoadStep2()
    {
        if(CurrentPuzzleStep == 2)
        {
            interactables[2].enabled = false;
            interactables[2].transform.localEulerAngles = new Vector3(0, 0, 180);
            interactables[3].enabled = true;
            interactables[3].onInteractableComplete += InteractableCompleted;
            count = 4;
        }
    }

    void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            carousel.transform.localEulerAngles = new Vector3(0, 240, 0);
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // The two displace interactions raise count to 1 and 2; at 2 it jumps to 3, so the door
        // opens only once.
        if (interactable is DisplaceInteractable)
        {
            count++;
        }
        if (count == 2 && interactable is DisplaceInteractable)
        {
            count++;
            StartCoroutine(OpenDoor());
            WoodCreakSound.instance.StartWoodSound(0.4f);
            CurrentPuzzleStep = 1;
        }
        // Only a rotate completion while count is 3 moves on; count 4 then lets a pickup close the
        // carousel.
        if(count == 3 && interactable is LensRotateInteractable)
        {
            count++;
            interactables[3].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 2;
        }
        if(count == 4 && interactable is PickUpInteractable)
        {
            StartCoroutine(CloseDoor());
            WoodCreakSound.instance.StartWoodSound(0.4f);
            CurrentPuzzleStep = 3;
        }
    }

    /// <summary>
    /// Turns the carousel to 120 × curve(t) over about one second; CloseDoor does the same from 120
    /// to 240.
    /// </summary>
    IEnumerator OpenDoor()
    {
        float timer = 0;
        while(timer < 1)
        {
            carousel.transform.localEulerAngles = new Vector3(0, 120 * curve.Evaluate(timer), 0);
            timer += Time.deltaTime;
            yield return null;
        }
        carousel.transform.localEulerAngles = new Vector3(0, 120 * curve.Evaluate(1), 0);
    }


    IEnumerator CloseDoor()
    {
        float timer = 0;
        while (timer < 1)
        {
            carousel.transform.localEulerAngles = new Vector3(0, 120 + 120 * curve.Evaluate(timer), 0);
            timer += Time.deltaTime;
            yield return null;
        }
        carousel.transform.localEulerAngles = new Vector3(0, 120 + 120 * curve.Evaluate(1), 0);
    }

}
