/*
 * Runs a six-switch puzzle with two hidden patterns: one releases a floppy disk and closes a
 * peephole door, the other slides a panel to reveal a fuse. Start picks the pattern pair for the
 * current game token, registers one restore method per step, then calls the base Start. Each
 * switch flip reports through InteractableCompleted, which records the state, plays a sound and
 * checks both patterns. CurrentPuzzleStep runs from 1 (floppy out) through 5 (fuse taken), and
 * Initialize replays every reached step so a saved game is restored.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickSwitchPuzzle : PuzzleBase
{
    public static FlickSwitchPuzzle instance;

    private List<bool> solution1 = new List<bool>() { true, false, true, true, false, false };
    private List<bool> solution2 = new List<bool>() { false, true, false, true, true, true };

    private List<bool> BeeSolution = new List<bool>() { true, false, true, true, false, false };
    private List<bool> BeeNewSolution = new List<bool>() { false, true, false, true, true, true };

    private List<bool> ButSolution = new List<bool>() { false, false, true, false, false, true };
    private List<bool> ButNewSolution = new List<bool>() { true, true, false, false, true, false };

    /// <summary>
    /// Each list holds one pattern per variant, so the same index picks a matching floppy and fuse
    /// pair.
    /// </summary>
    private List<List<bool>> multipleSoluitons1 = new List<List<bool>>();
    private List<List<bool>> multipleSoluitons2 = new List<List<bool>>();

    [SerializeField]
    private Transform floppyDoor;
    [SerializeField]
    private Transform keyDoor;

    [SerializeField]
    private Animator floppyAnimator;
    [SerializeField]
    private PickUpInteractable floppy;

    [SerializeField]
    private PickUpInteractable fuse;

    private bool floppyUnlocked;
    private bool fuseUnlocked;

    public bool canOpenFloppy;
    public bool canOpenFuse;

    /// <summary>
    /// Live switch states, indexed by each switch's position in interactables, so the first six
    /// interactables must be FlickSwitchInteractable.
    /// </summary>
    private List<bool> currentSolution = new List<bool>() { false, false, false, false, false, false };

    private AudioSource myAudio;

    [SerializeField]
    private AudioEvent floppyExtend;
    [SerializeField]
    private AudioEvent fuseReveal;

    [SerializeField]
    private SimpleAudioEvent up;
    [SerializeField]
    private SimpleAudioEvent down;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {

        myAudio = GetComponent<AudioSource>();


        multipleSoluitons1.Add(BeeSolution);
        multipleSoluitons1.Add(ButSolution);

        multipleSoluitons2.Add(BeeNewSolution);
        multipleSoluitons2.Add(ButNewSolution);

        // Index stays 0 without a GameTokenManager, and the id must be 0 or 1 because each list
        // holds two patterns.
        int index = 0;

        if(GameTokenManager.instance != null)
        {
            index = GameTokenManager.instance.id;
        }
        solution1 = multipleSoluitons1[index];
        solution2 = multipleSoluitons2[index];

        floppy.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", Color.yellow);

        // Entry i restores step i+1, so this order must match the CurrentPuzzleStep numbers set
        // below.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);

        base.Start();
    }
    public override void Initialize()
    {
        base.Initialize();
        // For example, a saved step of 4 runs LoadStep1 through LoadStep4 and leaves the fuse out
        // and pickable.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    private void LoadStep1()
    {
        floppyUnlocked = true;
        // Only before step 2, when the floppy is still waiting to be taken, does it become
        // pickable again.
        if (CurrentPuzzleStep < 2)
        {
            floppy.enabled = true;
            floppy.onInteractableComplete += InteractableCompleted;
        }


        floppyAnimator.enabled = true;
        // Sets the switches to the floppy pattern so the restored puzzle shows the combination
        // that unlocked it.
        for (int i = 0; i < solution1.Count; i++)
        {
            (interactables[i] as FlickSwitchInteractable).SetState(solution2[i], true);
        }
        currentSolution = new List<bool>(solution2);
    }

    private void LoadStep2()
    {
        floppy.enabled = false;
        floppy.GetComponent<MeshRenderer>().enabled = false;
    }

    private void LoadStep3()
    {
        canOpenFuse = true;
    }

    private void LoadStep4()
    {
        fuseUnlocked = true;
        if(CurrentPuzzleStep < 5)
        {
            fuse.enabled = true;
            fuse.onInteractableComplete += InteractableCompleted;
        }

        // The door is put at its final x within this call, with no animation.
        if (keyDoor.transform.localPosition.x > -0.02f)
        {
            keyDoor.transform.localPosition += Vector3.left * (keyDoor.transform.localPosition.x + 0.02f);
        }
        // Switches are shown in the fuse pattern, overriding the floppy pattern set by LoadStep1.
        for (int i = 0; i < solution2.Count; i++)
        {
            (interactables[i] as FlickSwitchInteractable).SetState(solution1[i], true);
        }
    }

    private void LoadStep5()
    {
        fuse.enabled = false;
        fuse.GetComponent<MeshRenderer>().enabled = false;
        fuse.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }
    

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Pick-ups advance the step and return early so they are never treated as switch flips.
        if(interactable is PickUpInteractable)
        {
            if(interactable == floppy)
            {
                CurrentPuzzleStep = 2;
                floppyAnimator.enabled = true;
                floppyAnimator.SetTrigger("Reverse");
            }

            if(interactable == fuse)
            {
                CurrentPuzzleStep = 5;
            }
            return;
        }

        currentSolution[interactables.IndexOf(interactable)] = (interactable as FlickSwitchInteractable).CurrentState;

        // An on switch plays the down sound and an off switch plays the up sound.
        if ((interactable as FlickSwitchInteractable).CurrentState)
        {
            down.Play(interactable.GetComponent<AudioSource>(), 0f);
        }
        else
        {
            up.Play(interactable.GetComponent<AudioSource>(), 0f);
        }


        // The floppy opens on solution2, only once, and only while canOpenFloppy is true; this
        // class never sets that field itself.
        if (CheckIfSame(currentSolution, solution2) && !floppyUnlocked && canOpenFloppy)
        {
            floppyUnlocked = true;
            floppy.enabled = true;
            floppy.onInteractableComplete += InteractableCompleted;
            floppyExtend.Play(myAudio, 0f);
            floppyAnimator.enabled = true;
            CurrentPuzzleStep = 1;
            FindObjectOfType<PeekholeDoorPuzzle>().CloseByFloppy();
        }

        // The fuse opens on solution1 and needs canOpenFuse, which CanOpenFuse sets along with
        // step 3.
        if (CheckIfSame(currentSolution, solution1) && !fuseUnlocked && canOpenFuse)
        {
            fuseUnlocked = true;
            fuse.enabled = true;
            CurrentPuzzleStep = 4;
            fuse.onInteractableComplete += InteractableCompleted;
            StartCoroutine(MoveKeyDoor());
            ComputerPuzzle.instance.SecondFuseDone();
            ComputerPuzzle.instance.FuseSwitchDone();
        }
    }

    /// <summary>
    /// Compares index by index over list1's length, so list2 must be at least as long; a mismatch
    /// does not end the loop.
    /// </summary>
    private bool CheckIfSame(List<bool> list1, List<bool> list2)
    {
        bool isSame = true;

        for(int i = 0; i < list1.Count; i++)
        {
            if(list1[i] != list2[i])
            {
                isSame = false;
            }
        }

        return isSame;
    }

    /// <summary>
    /// Moves the panel 1/12 unit per second, so covering 0.02 units takes about 0.24 s, playing the
    /// reveal sound once at the start.
    /// </summary>
    IEnumerator MoveKeyDoor()
    {
        fuseReveal.Play(myAudio, 0f);
        while(keyDoor.transform.localPosition.x > -0.02f)
        {
            keyDoor.transform.localPosition += Vector3.left * Time.deltaTime / 12f;
            yield return null;
        }
    }




    public void CanOpenFuse()
    {
        CurrentPuzzleStep = 3;
        canOpenFuse = true;
    }

    /// <summary>
    /// Turns every switch off but leaves CurrentPuzzleStep and the unlocked flags alone, so rewards
    /// already released stay out.
    /// </summary>
    public void Reset()
    {
        for(int i = 0; i < currentSolution.Count; i++)
        {
            (interactables[i] as FlickSwitchInteractable).SetState(false, false);

        }
        currentSolution = new List<bool>() { false, false, false, false, false, false };
    }
}
