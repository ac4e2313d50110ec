/*
 * Runs a seven-step disk-drive puzzle as a chain of interactable events. Completing interactable 0
 * slides the first disk in and arms its push button, and pushing it inserts and lights the disk. A
 * CanRemove call unlocks the eject button, interactables[1], and ejecting reveals floppy1 for
 * pickup. Picking it up arms interactables[2], and the second disk repeats the insert sequence.
 * Each handler advances CurrentPuzzleStep, and Initialize replays the LoadStep methods up to the
 * saved step to rebuild the scene instantly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloppyPuzzle : PuzzleBase
{
    public static FloppyPuzzle instance;

    [SerializeField] private Transform fanDoor;
    [SerializeField] private Transform screwdriverDoor;
    [SerializeField] private Transform plierDoor;
    [SerializeField] private CameraNode floppyNode;
    [SerializeField] private Material floppyLight;
    private int floppyCount;

    [SerializeField] private CameraNode cutsceneNode;
    [SerializeField] private Animator cutsceneAnimator;
    [SerializeField] private GameObject matches;

    [SerializeField] private CameraNode screenNode;

    [SerializeField] private GameObject floppy1;
    /// <summary>
    /// Set by CanRemove or by the step 3 replay, and cleared when ejection starts; eject presses
    /// are ignored while it is false.
    /// </summary>
    private bool canRemove;
    /// <summary>
    /// The unlit drive-light material, stored so ejecting can put it back after floppyLight
    /// replaces it.
    /// </summary>
    private Material initialMaterial;

    [SerializeField] private MeshRenderer firstFloppy;
    [SerializeField] private MeshRenderer secondFloppy;
    [SerializeField] private Color floppyColor;

    [SerializeField] private AudioEvent ExtendFloppy;
    [SerializeField] private AudioEvent InsertFloppy;

    /// <summary>
    /// Keeps interactables[0]'s transform after its component is destroyed; RemoveFloppy reaches
    /// the inserted disk and the light through it.
    /// </summary>
    private Transform floppyTransform;

    private AudioSource myAudio;
    
    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }
    
    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        initialMaterial = interactables[0].transform.GetChild(2).GetComponent<MeshRenderer>().material;
        // Index i holds the loader for step i+1, so a saved step of n replays the first n loaders
        // in Initialize.
        puzzleStepMethods = new List<Action>
        {
            LoadStep1,
            LoadStep2,
            LoadStep3,
            LoadStep4,
            LoadStep5,
            LoadStep6,
            LoadStep7
        };
        
        base.Start();
        
        firstFloppy.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", Color.yellow);
        secondFloppy.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", floppyColor);
        floppy1.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", Color.yellow);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Example: a saved step of 3 runs LoadStep1, LoadStep2 and LoadStep3, leaving the first
        // disk inserted and lit with ejection allowed. Each loader checks CurrentPuzzleStep itself
        // to skip state that a later step has undone.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        floppyTransform = interactables[0].transform;
        // Destroy takes effect at the end of the frame, so the transform lookups below still reach
        // this object.
        Destroy(interactables[0]);
        
        // From step 4 on the inserted disk has been hidden by ejection, so it is only shown before
        // that.
        if (CurrentPuzzleStep < 4)
        {
            interactables[0].transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
        }
        
        // Below step 2 the disk has not been pushed, so the push button is rearmed and the disk
        // slid to the slot as the live handler does.
        if (CurrentPuzzleStep < 2)
        {
            interactables[0].transform.GetChild(1).GetComponent<ButtonInteractable>().enabled = true;
            interactables[0].transform.GetChild(1).GetComponent<ButtonInteractable>().onInteractableComplete += PushFloppy;

            StartCoroutine(placeFloppy(interactables[0].transform.GetChild(1)));
        }
    }
    
    private void LoadStep2()
    {
        // Rebuilds what PushFloppy and LightFloppy leave behind, without sound, delays or camera
        // moves.
        if (CurrentPuzzleStep < 4)
        {
            interactables[1].GetComponent<ButtonPressBehaviour>().enabled = false;
            interactables[0].transform.GetChild(2).GetComponent<MeshRenderer>().material = floppyLight;
            // Subtracting Vector3.left times a negative number lowers x by 0.01358947.
            interactables[0].transform.GetChild(0).transform.localPosition -= Vector3.left * -0.01358947f;
        
            // The loop never yields, so it finishes within this call and the disk jumps to x of at
            // least 0.151, the same end point as moveFloppy.
            while(interactables[0].transform.GetChild(1).localPosition.x < 0.151f)
            {
                interactables[0].transform.GetChild(1).localPosition -= Vector3.left * Time.deltaTime / 3;
            }
        }
    }

    private void LoadStep3()
    {
        if (CurrentPuzzleStep < 4)
        {
            // Ejection is allowed again only until step 4, when it has already happened.
            canRemove = true;
        }        
    }
    
    private void LoadStep4()
    {
        // Replays RemoveFloppy's end state at once: eject button enabled, inserted disk hidden,
        // floppy1 shown, pickable and at x of 0 or less, light restored.
        if (CurrentPuzzleStep < 5)
        {
            interactables[1].GetComponent<ButtonPressBehaviour>().enabled = true;
            interactables[0].transform.GetChild(1).gameObject.SetActive(false);
            floppy1.GetComponent<MeshRenderer>().enabled = true;
            floppy1.GetComponent<PickUpInteractable>().enabled = true;
            floppy1.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;

            while(floppy1.transform.localPosition.x > 0)
            {
                floppy1.transform.localPosition -= Vector3.right * Time.deltaTime / 3;
            }
            
            interactables[0].transform.GetChild(2).GetComponent<MeshRenderer>().material = initialMaterial;
        }
    }

    private void LoadStep5()
    {
        if (CurrentPuzzleStep < 6)
        {
            // Below step 6 the second disk has not been placed, so interactables[2] is armed and
            // routed to InteractableCompleted as in the pickup branch.
            interactables[2].enabled = true;
            interactables[2].onInteractableComplete += InteractableCompleted;
        }
    }

    private void LoadStep6()
    {
        // The second disk stays visible from step 6 on; its push button is only armed while it
        // still awaits pushing.
        interactables[2].transform.GetChild(3).GetComponent<MeshRenderer>().enabled = true;

        if (CurrentPuzzleStep < 7)
        {
            interactables[2].transform.GetChild(3).GetComponent<ButtonInteractable>().enabled = true;
            interactables[2].transform.GetChild(3).GetComponent<ButtonInteractable>().onInteractableComplete += PushFloppy2;
        }
    }
    
    private void LoadStep7()
    {
        // As the last step this runs unconditionally, mirroring PushFloppy2 and LightFloppy2
        // without delays or the ComputerPuzzle call.
        interactables[2].onInteractableComplete -= PushFloppy2;
        interactables[2].enabled = false;
        
        while(interactables[2].transform.GetChild(3).localPosition.x < 0.151f)
        {
            interactables[2].transform.GetChild(3).localPosition -= Vector3.left * Time.deltaTime / 3;
        }
        
        interactables[1].GetComponent<ButtonPressBehaviour>().enabled = false;
        interactables[2].transform.GetChild(2).GetComponent<MeshRenderer>().material = floppyLight;
        interactables[2].transform.GetChild(0).transform.localPosition -= Vector3.left * -0.01358947f;
    }


    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        // Branches are matched by index in interactables, except the pickup, which is matched by
        // type.
        base.InteractableCompleted(isFinished, interactable);

        // First disk placed: arm its push button, slide it in and move to the drive view;
        // destroying the component stops it completing again.
        if (interactables.IndexOf(interactable) == 0)
        {
            
            interactable.transform.GetChild(1).GetComponent<ButtonInteractable>().enabled = true;
            interactable.transform.GetChild(1).GetComponent<ButtonInteractable>().onInteractableComplete += PushFloppy;

            StartCoroutine(placeFloppy(interactable.transform.GetChild(1)));
            
            CameraManager3D.instance.SetCameraNode(floppyNode, false, false, false);

            CurrentPuzzleStep = 1;
            floppyTransform = interactable.transform;
            Destroy(interactable);
        }

        // RemoveFloppy clears canRemove at once, so a second eject press does nothing.
        if (canRemove)
        {
            if (interactables.IndexOf(interactable) == 1)
            {
                interactable.GetComponent<ButtonPressBehaviour>().enabled = true;

                StartCoroutine(RemoveFloppy());
                CurrentPuzzleStep = 4;
            }
        }

        // Second disk placed: same as the first but using child 3, and the interactable is kept.
        if (interactables.IndexOf(interactable) == 2)
        {
            interactable.transform.GetChild(3).GetComponent<ButtonInteractable>().enabled = true;
            interactable.transform.GetChild(3).GetComponent<ButtonInteractable>().onInteractableComplete += PushFloppy2;

            StartCoroutine(placeFloppy(interactable.transform.GetChild(3)));
            
            CameraManager3D.instance.SetCameraNode(floppyNode, false, false, false);

            CurrentPuzzleStep = 6;
        }

        // floppy1 is subscribed by RemoveFloppy or LoadStep4; picking it up arms the second slot.
        if (interactable is PickUpInteractable)
        {
            interactables[2].enabled = true;
            interactables[2].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 5;
        }
    }

    private void PushFloppy2(bool completed, InteractableBase floppy)
    {
        // Unsubscribing and disabling the button makes the insert run once; the eject button stays
        // disabled while this disk is in.
        InsertFloppy.Play(myAudio);
        floppy.onInteractableComplete -= PushFloppy2;
        floppy.enabled = false;

        StartCoroutine(moveFloppy(floppy.transform));

        interactables[1].GetComponent<ButtonPressBehaviour>().enabled = false;
        StartCoroutine(LightFloppy2(floppy.transform));
        CurrentPuzzleStep = 7;
    }
    
    private void PushFloppy(bool completed, InteractableBase floppy)
    {
        // Step 2 marks the first disk inserted; CanRemove later moves it to step 3.
        InsertFloppy.Play(myAudio);
        floppy.onInteractableComplete -= PushFloppy;
        floppy.enabled = false;

        StartCoroutine(moveFloppy(floppy.transform));

        interactables[1].GetComponent<ButtonPressBehaviour>().enabled = false;
        StartCoroutine(LightFloppy(floppy.transform));
        CurrentPuzzleStep = 2;
    }

    private IEnumerator LightFloppy(Transform floppy)
    {
        // The 0.75 s wait outlasts moveFloppy's slide of about 0.17 s. The light and the sibling
        // at index 0 change first, and 0.15 s later the camera leaves the drive, ComputerPuzzle is
        // told, and the screen view follows.
        yield return new WaitForSeconds(.75f);
        floppy.parent.GetChild(2).GetComponent<MeshRenderer>().material = floppyLight;
        floppy.parent.GetChild(0).transform.localPosition = new Vector3(-0.0309f, -0.03346f, -0.14654f);

        yield return new WaitForSeconds(.15f);
        CameraManager3D.instance.MoveToBaseNode(false);
        ComputerPuzzle.instance.FloppyPlaced();
        CameraManager3D.instance.SetCameraNode(screenNode, false, false, false);
    }
    
    private IEnumerator LightFloppy2(Transform floppy)
    {
        // Same sequence as LightFloppy, but it reports the second disk through FloppyPlaced2.
        yield return new WaitForSeconds(.75f);
        floppy.parent.GetChild(2).GetComponent<MeshRenderer>().material = floppyLight;
        floppy.parent.GetChild(0).transform.localPosition = new Vector3(-0.0309f, -0.03346f, -0.14654f);

        yield return new WaitForSeconds(.15f);
        CameraManager3D.instance.MoveToBaseNode(false);
        ComputerPuzzle.instance.FloppyPlaced2();
        CameraManager3D.instance.SetCameraNode(screenNode, false, false, false);
    }
    
    
    private IEnumerator moveFloppy(Transform floppy)
    {
        // x rises by a third of a unit per second until it reaches 0.151. Example: the gap of
        // 0.058 from 0.093 takes about 0.17 s, roughly 11 frames at 60 fps.
        while(floppy.localPosition.x < 0.151f)
        {
          floppy.localPosition -= Vector3.left * Time.deltaTime / 3;
          yield return null;
        }
    }
    
    private IEnumerator RemoveFloppy()
    {
        ExtendFloppy.Play(myAudio);
        // Cleared before the slide so eject presses during it are ignored.
        canRemove = false;
        
        // Swaps the inserted disk for floppy1, which then slides down in x at a third of a unit
        // per second until x is 0 or less; the light is restored only after the slide.
        floppyTransform.GetChild(1).gameObject.SetActive(false);
        floppy1.GetComponent<MeshRenderer>().enabled = true;
        floppy1.GetComponent<PickUpInteractable>().enabled = true;
        floppy1.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;

        while(floppy1.transform.localPosition.x > 0)
        {
            floppy1.transform.localPosition -= Vector3.right * Time.deltaTime / 3;
            yield return null;
        }

        floppyTransform.GetChild(2).GetComponent<MeshRenderer>().material = initialMaterial;
    }
    
    private IEnumerator placeFloppy(Transform floppy)
    {
        // x rises by a fifth of a unit per second until it reaches 0.093, so a gap of 0.093 takes
        // about 0.47 s.
        while(floppy.localPosition.x < 0.093f)
        {
          floppy.localPosition -= Vector3.left * Time.deltaTime / 5;
          yield return null;
        }
    }
    
    private IEnumerator moveDoor()
    {
        // fanDoor's x falls by half a unit per second until it is 0.1413 or less.
        while(fanDoor.transform.localPosition.x > .1413f)
        {
            fanDoor.transform.localPosition += Vector3.left * Time.deltaTime / 2;
            yield return null;
        }
    }

    public void CanRemove()
    {
        // Step 3 makes a reload replay LoadStep3, which restores canRemove.
        CurrentPuzzleStep = 3;
        canRemove = true;
    }
}
