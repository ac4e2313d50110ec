/*
 * Tracks a three-slot fuse puzzle in which the fuses can go in any order, and opens a hatch once
 * all three are in. The puzzle step records which fuses are in: steps 1 to 3 mean only fuse index
 * 0, 1 or 2; steps 4, 5 and 6 mean the pairs {0,1}, {0,2} and {1,2}; step 7 means all three.
 * InteractableCompleted moves between these steps and counts fuses, while Initialize replays the
 * matching LoadStep method to restore a saved step's visuals. Coroutines swing the hatch door by
 * scaling a 95 degree X rotation with the curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FusePuzzle : PuzzleBase
{
    [SerializeField]
    private Material greenLight;
    /// <summary>
    /// Fuses in place. It rises by one per insertion and is used both to pick the insertion clip
    /// and to detect completion at 3.
    /// </summary>
    private int fuseCount;

    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private Transform lastDoor;

    [SerializeField]
    private AudioEvent lastHatch;

    private AudioSource myAudio;

    [SerializeField]
    private SimpleAudioEvent fuseInsert;

    [SerializeField]
    private List<BatterySparks> sparks;

    protected override void Start()
    {
        myAudio=GetComponent<AudioSource>();

        // List order maps index i to LoadStep(i+1), which Initialize depends on.
        puzzleStepMethods=new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);

        base.Start();
    }

    public override void Initialize()
    {
        base.Initialize();


        // Invokes LoadStep1 up to LoadStep(CurrentPuzzleStep). Steps 1 to 6 each return early
        // unless they match the current step, so only the saved step's method applies. LoadStep7
        // has no guard but is reached only at step 7. At step 0 nothing runs.
        for (int i=0;i<CurrentPuzzleStep;i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    
    private void LoadStep1()
    {
        if(CurrentPuzzleStep!=1)
            return;

        // Assigned rather than incremented, so a restored state gives later insertions the right
        // count.
        fuseCount=1;
        interactables[0].enabled=false; //fuse 1 = fuse* 1
        interactables[0].GetComponent<MeshRenderer>().enabled=true;
        sparks[0].EnableSparks(true);
    }

    private void LoadStep2()
    {
        if(CurrentPuzzleStep!=2)
            return;

        fuseCount=1;
        interactables[1].enabled=false; //fuse 2 = *fuse 2
        interactables[1].GetComponent<MeshRenderer>().enabled=true;
        sparks[1].EnableSparks(true);
    }

    private void LoadStep3()
    {
        if(CurrentPuzzleStep!=3)
            return;

        fuseCount=1;
        interactables[2].enabled=false; //fuse 3 = **fuse 3
        interactables[2].GetComponent<MeshRenderer>().enabled=true;
        sparks[2].EnableSparks(true);
    }

    private void LoadStep4()
    {
        if(CurrentPuzzleStep!=4)
            return;

        fuseCount=2;
        interactables[0].enabled=false;     //fuse 1, 2 = fuse *1 fuse *2
        interactables[0].GetComponent<MeshRenderer>().enabled=true;
        interactables[1].enabled=false;
        interactables[1].GetComponent<MeshRenderer>().enabled=true;
        sparks[0].EnableSparks(true);
        sparks[1].EnableSparks(true);
    }

    private void LoadStep5()
    {
        if(CurrentPuzzleStep!=5)
            return;

        
        fuseCount=2;
        interactables[0].enabled=false;     //fuse 1, 3 = fuse *1  fuse **3
        interactables[0].GetComponent<MeshRenderer>().enabled=true;
        interactables[2].enabled=false;
        interactables[2].GetComponent<MeshRenderer>().enabled=true;
        sparks[0].EnableSparks(true);
        sparks[2].EnableSparks(true);
    }

    private void LoadStep6()
    {
        if(CurrentPuzzleStep!=6)
            return;

        
        fuseCount=2;
        interactables[1].enabled=false;     //fuse 2, 3 = *fuse 2 **fuse 3
        interactables[1].GetComponent<MeshRenderer>().enabled=true;
        interactables[2].enabled=false;
        interactables[2].GetComponent<MeshRenderer>().enabled=true;
        sparks[1].EnableSparks(true);
        sparks[2].EnableSparks(true);
    }

    private void LoadStep7()
    {
        interactables[0].enabled=false;     //fuse 2,3,1 = *fuse 2 **fuse3 fuse*1
        interactables[0].GetComponent<MeshRenderer>().enabled=true;
        interactables[1].enabled=false;
        interactables[1].GetComponent<MeshRenderer>().enabled=true;
        interactables[2].enabled=false;
        interactables[2].GetComponent<MeshRenderer>().enabled=true;
        sparks[0].EnableSparks(true);
        sparks[1].EnableSparks(true);
        sparks[2].EnableSparks(true);

        fuseCount=3;

        for(float i=0;i<1;i+=Time.deltaTime)
        {
            lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(i);
        }
        // Leaves the door at the open pose for a restored, finished puzzle.
        lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(1);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if(CurrentPuzzleStep==0)
        {
            // From an empty board, fuse index 0, 1 or 2 gives step 1, 2 or 3.
            CurrentPuzzleStep += interactables.IndexOf(interactable)+1;
        }
        else if(CurrentPuzzleStep==1&&interactables.IndexOf(interactable)==1)
        {
            // Each branch below adds one fuse to the set its step encodes. For example, step 3
            // (fuse 2) plus fuse 0 gives step 5, the {0,2} pair, and step 5 plus fuse 1 gives step
            // 7.
            CurrentPuzzleStep=4;
        }
        else if(CurrentPuzzleStep==1&&interactables.IndexOf(interactable)==2)
        {
            CurrentPuzzleStep=5;    
        }
        else if(CurrentPuzzleStep==2&&interactables.IndexOf(interactable)==0)
        {
            CurrentPuzzleStep=4;
        }
        else if(CurrentPuzzleStep==2&&interactables.IndexOf(interactable)==2)
        {
            CurrentPuzzleStep=6;
        }
        else if(CurrentPuzzleStep==3&&interactables.IndexOf(interactable)==1)
        {
            CurrentPuzzleStep=6;
        }
        else if(CurrentPuzzleStep==3&&interactables.IndexOf(interactable)==0)
        {
            CurrentPuzzleStep=5;
        }
        else if(CurrentPuzzleStep==4&&interactables.IndexOf(interactable)==2)
        {
            CurrentPuzzleStep=7;
        }
        else if(CurrentPuzzleStep==5&&interactables.IndexOf(interactable)==1)
        {
            CurrentPuzzleStep=7;
        }
        else if(CurrentPuzzleStep==6&&interactables.IndexOf(interactable)==0)
        {
            CurrentPuzzleStep=7;
        }

        // Counted on every insertion, whichever branch matched, so the third fuse triggers the
        // hatch.
        fuseCount++;

        // The clip follows insertion order: the first fuse plays clips[0] and the third plays
        // clips[2].
        interactable.GetComponent<AudioSource>().PlayOneShot(fuseInsert.clips[fuseCount-1]);

        if(fuseCount==3)
        {
            StartCoroutine(openHatch());
        }

        
    }

    IEnumerator openHatch()
    {
        float timer=0;
        // Started alongside the door motion, not awaited.
        StartCoroutine(ComputerPuzzle.instance.ChessCompleted());
        
        lastHatch.Play(myAudio);

        // The timer advances by frame time, so the swing lasts about one second. The assignment
        // after the loop snaps the door to curve(1) because the last frame may stop short of it.
        while(timer<1)
        {
        
            lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(timer);


            timer+=Time.deltaTime;
            yield return null;
        }
        lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(1);

        // The shake comes only after the door reaches its open pose.
        CameraShake.instance.AddTrauma(3f);
    }
    
    /// <summary>
    /// Runs the opening swing backwards: the door follows curve(1 - t) down to curve(0).
    /// </summary>
    public void StartCloseHatch()
    {
        StartCoroutine(CloseHatch());
    }
    IEnumerator CloseHatch()
    {
        float timer=0;

        while(timer<1)
        {
        
            lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(1-timer);


            timer+=Time.deltaTime;
            yield return null;
        }
        lastDoor.localEulerAngles=new Vector3(95,0,0)*curve.Evaluate(0);
    }
}
