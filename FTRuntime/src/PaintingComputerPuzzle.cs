/*
 * Runs a staged puzzle whose progress is the inherited CurrentPuzzleStep. The step moves from 1 to
 * 4 as the item is placed, the knob (interactables[5]) is turned, the flip panels are powered and
 * every panel matches the solution. Start picks the solution and materials from the
 * GameTokenManager id and registers one loader per step. Initialize replays those loaders up to
 * the saved step to rebuild state. The InteractableCompleted override drives live play: it moves
 * tutorial hints along and tells ComputerPuzzle when the knob and the painting are done.
 * Completion locks the panels, moves the camera and activates the slider puzzle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PaintingComputerPuzzle : PuzzleBase
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever instance awoke last.
    /// </summary>
    public static PaintingComputerPuzzle instance;

    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private bool demoMode;

    [SerializeField]
    private CameraNode doneNode;

    /// <summary>
    /// Replaced in Start by the multipleSoluitons1 entry chosen by the token id. Element i is the
    /// CurrentIndex that the flip panel at interactables index i must show.
    /// </summary>
    private int[] solution = new int[] { 1, 2, 5, 0 };

    /// <summary>
    /// Holds the last reported CurrentIndex of each flip panel and is compared element by element
    /// with solution. It is indexed by a panel's position in interactables, so the flip panels must
    /// sit at indices 0 to 3.
    /// </summary>
    private int[] currentIndexes = new int[] { 2, 1, 0, 3 };

    /// <summary>
    /// Set once the panels are powered. Until then flip panel reports are ignored, and it keeps the
    /// knob branch from running twice.
    /// </summary>
    private bool isActivated;

    [SerializeField]
    private CameraNode myNode;

    [SerializeField]
    private UIInteractable inventorySlot;
    
    [SerializeField]
    private Material altMaterial;
    
    [SerializeField]
    private List<MeshRenderer> replaceMaterialMeshes;
    
    [SerializeField]
    private Material altGlowingMaterial;
    
    [SerializeField]
    private List<MeshRenderer> replaceGlowingMaterialMeshes;

    int[] solutionBee = new []{
        1,
        2,
        5,
        0,
    };

    int[] solutionBut = new []{
        1,
        2,
        5,
        0,
    };
    
    /// <summary>
    /// Indexed by the GameTokenManager id, so any id other than 0 or 1 makes the list indexer in
    /// Start throw.
    /// </summary>
    List<int[]> multipleSoluitons1 = new List<int[]>();

    private int possibleIndexes = 4;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        multipleSoluitons1.Add(solutionBee);
        multipleSoluitons1.Add(solutionBut);

        
        // Without a GameTokenManager, the first solution and the default materials are used.
        int puzzleMode = 0;
        if (GameTokenManager.instance != null)
        {
            puzzleMode = GameTokenManager.instance.id;
        }

        solution = multipleSoluitons1[puzzleMode];
        
        // In mode 1, every material slot whose name contains "Flipbook" gets altMaterial and the
        // other slots keep their own. Each glowing mesh gets altGlowingMaterial.
        if(puzzleMode == 1)
        {
            foreach (var meshRenderer in replaceMaterialMeshes)
            {
                var mats = meshRenderer.materials;
                // Renderer.materials returns a copy, so the new array must be assigned back before
                // the change takes effect.
                var replacedMats = new Material[mats.Length];
                
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i].name.Contains("Flipbook"))
                    {
                        replacedMats[i] = altMaterial;
                    }
                    else
                    {
                        replacedMats[i] = mats[i];
                    }
                }

                meshRenderer.materials = replacedMats;
            }
            
            foreach (var meshRenderer in replaceGlowingMaterialMeshes)
            {
                meshRenderer.material = altGlowingMaterial;
            }
        }
        
        // Entry n-1 restores the effects of reaching step n. Initialize calls entries 0 through
        // CurrentPuzzleStep-1, so the order must follow the steps.
        puzzleStepMethods = new List<System.Action>
        {
            LoadStep1,
            LoadStep2,
            LoadStep3,
            LoadStep4
        };
        
        base.Start();
        
        // Demo mode overrides the starting panel positions after base setup has run.
        if (demoMode)
        {
            currentIndexes = new int[] { 1, 2, 2, 0 };
        }
    }

    /// <summary>
    /// Starts the tutorial at step 1 and attaches the node listener that drives the inventory
    /// hints.
    /// </summary>
    public void ActivateTut()
    {
        CurrentPuzzleStep = 1;
        myNode.onNodeSelected += NodeSelected;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Example: a saved step of 3 runs LoadStep1, LoadStep2 and LoadStep3. That leaves the knob
        // turned and the panels powered in fast mode. A step of 0 runs nothing.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    private void LoadStep1()
    {
        // The node only needs to drive hints while placement is still pending.
        if (CurrentPuzzleStep < 2)
        {
            myNode.onNodeSelected += NodeSelected;
        }
    }

    private void LoadStep2()
    {
        // From step 2 the knob is enabled, reports back to this puzzle and has its mesh shown.
        interactables[5].enabled = true;
        interactables[5].onInteractableComplete += InteractableCompleted;

        interactables[5].GetComponent<MeshRenderer>().enabled = true;

        // The light stays off until the knob has been turned, which is step 3.
        if (CurrentPuzzleStep < 3)
        {
            interactables[5].GetComponent<ButtonLights>().EnableLight(false);
        }
    }

    private void LoadStep3()
    {
        // A turned knob is disabled, unsubscribed and set to its turned angle. This undoes the
        // subscription LoadStep2 made during the same replay.
        interactables[5].enabled = false;
        interactables[5].onInteractableComplete -= InteractableCompleted;

        interactables[5].GetComponent<ButtonLights>().EnableLight(true);
        StartCoroutine(interactables[5].GetComponent<ButtonLights>().DelayTurningOffLight());
        interactables[5].transform.localEulerAngles = new Vector3(0, 0, 30f);

        // Below step 4 the panels are powered instantly. At step 4, LoadStep4 completes the panels
        // instead.
        if (CurrentPuzzleStep < 4)
        {
            Activate(true);
        }
    }

    private void LoadStep4()
    {
        // Locks each panel and calls Complete(true), unlike the Complete(false) used in
        // CompletePuzzle.
        foreach (PaintingFlipInteractable flip in interactables.Where(flip => flip is PaintingFlipInteractable))
        {
            flip.canBeInteractedWith = false;
            flip.Complete(true);
        }
    }


    public void Activate(bool fastMode = false)
    {
        StartCoroutine(ActivateSequence(fastMode));
    }

    /// <summary>
    /// Fast mode starts every panel's Initialize(true) at once. Otherwise the panels start 0.2 s
    /// apart, so with four panels isActivated is set 0.8 s after the call.
    /// </summary>
    private IEnumerator ActivateSequence(bool fastMode = false)
    {
        if (fastMode)
        {
            foreach (var flip in interactables.Where(flip => flip is PaintingFlipInteractable))
            {
                StartCoroutine(((PaintingFlipInteractable)flip).Initialize(true));
            }
            isActivated = true;
        }
        else
        {
            foreach (var flip in interactables.Where(flip => flip is PaintingFlipInteractable))
            {
                StartCoroutine(((PaintingFlipInteractable)flip).Initialize(false));
                yield return new WaitForSeconds(0.2f);
            }
            isActivated = true;
        }
    }

    /// <summary>
    /// While the node is selected and nothing is placed, "P17" is swapped for "Inventory"; on
    /// deselection they swap back. After placement, neither hint changes.
    /// </summary>
    private void NodeSelected(bool selected, CameraNode node)
    {
        if (selected && !placeDone)
        {
            TutorialManager.instance.DeactivateHint("P17");
            TutorialManager.instance.RemoveIdentifier("Inventory");
            TutorialManager.instance.ActivateHint("Inventory", 5.0f);
        }
        else
        {
            if(!placeDone) {
                TutorialManager.instance.DeactivateHint("Inventory");
                TutorialManager.instance.RemoveIdentifier("P17");
                TutorialManager.instance.ActivateHint("P17", 5.0f);
            }
        }
    }

    private bool placeDone = false;

    /// <summary>
    /// Handles placement, then the knob, then flip panels. Flip panel reports are ignored until
    /// isActivated is set.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            TutorialManager.instance.DeactivateHint("Inventory");
            TutorialManager.instance.DeactivateHint("P17");
            TutorialManager.instance.ActivateHint("KnobAnimated", 20f);

            placeDone = true;
            // Demo mode skips the knob stage: the panels power up at once and the knob is shown
            // turned with its light on.
            if (demoMode)
            {
                Activate();
                interactables[5].GetComponent<ButtonLights>().EnableLight(true);
                interactables[5].transform.localEulerAngles = new Vector3(0, 0, 30f);
            }
            else
            {
                // Normal mode moves on to the knob, doing at runtime what LoadStep2 does on
                // restore.
                CurrentPuzzleStep = 2;
                interactables[5].enabled = true;
                interactables[5].onInteractableComplete += InteractableCompleted;
            }
        }

        // The isActivated check makes the knob's effects run only once, even if the knob completes
        // again.
        if (interactable is PaintingRotateInteractable && !isActivated)
        {
            isActivated = true;
            ServoSound.instance.StartStartCardCutscene();
            
            TutorialManager.instance.DeactivateHint("KnobAnimated");
            TutorialManager.instance.ActivateHint("Painting", 20f);
            
            interactable.ShouldUpdateColor = false;
            interactable.canBeInteractedWith = false;
            Activate();
            interactables[5].GetComponent<ButtonLights>().EnableLight(true);
            CurrentPuzzleStep = 3;
            ComputerPuzzle.instance.PaintingButtonDone();
        }

        if (!isActivated)
        {
            return;
        }

        if (interactable is PaintingFlipInteractable)
        {
            TutorialManager.instance.DeactivateHint("Painting");
            
            // The panel's list position is its slot in both currentIndexes and solution.
            int index = Mathf.RoundToInt(interactables.IndexOf(interactable));
            currentIndexes[index] = ((PaintingFlipInteractable)interactable).CurrentIndex;

            // Example: with solution {1,2,5,0} and currentIndexes {1,2,5,3}, correct is 3 and
            // nothing happens. Setting the last panel to 0 makes it 4, which completes the puzzle.
            int correct = 0;

            for (int i = 0; i < solution.Length; i++)
            {
                if (currentIndexes[i] == solution[i])
                {
                    correct++;
                }
            }

            if (correct == solution.Length)
            {
                StartCoroutine(CompletePuzzle());
            }
        }
    }

    /// <summary>
    /// Step 4 is recorded, the hint listener removed and the panels locked before any wait.
    /// </summary>
    private IEnumerator CompletePuzzle()
    {
        ServoSound.instance.StartCardCutscene();
        
        CurrentPuzzleStep = 4;
        myNode.onNodeSelected -= NodeSelected;
        ComputerPuzzle.instance.PaintingDone();
        foreach (var flip in interactables.Where(flip => flip is PaintingFlipInteractable))
        {
            ((PaintingFlipInteractable)flip).canBeInteractedWith = false;
        }

        // Sequence: wait 0.4 s, move the camera to doneNode if one is set, wait 0.4 s, then
        // complete each panel 0.2 s apart.
        yield return new WaitForSeconds(0.4f);

        if (doneNode)
        {
            CameraManager3D.instance.SetCameraNode(doneNode);
        }

        yield return new WaitForSeconds(0.4f);

        foreach (PaintingFlipInteractable button in interactables.Where(flip => flip is PaintingFlipInteractable))
        {
            yield return new WaitForSeconds(0.2f);
            button.Complete(false);
        }
        
        
        TutorialManager.instance.RemoveIdentifier("SlidersZoom");
        TutorialManager.instance.ActivateHint("SlidersZoom", 120f);
        FindObjectOfType<SliderPuzzle1>().ActivateSlider();
        // Listens on the base node for one selection: the first one plays the mouse animation and
        // removes the listener.
        CameraManager3D.instance.baseNode.onNodeSelected += NodeDeSelected;
    }

    private void NodeDeSelected(bool selected, CameraNode node)
    {
        if (selected)
        {
            MouseAnimations.instance.ClickNewMouse(false);
            CameraManager3D.instance.baseNode.onNodeSelected -= NodeDeSelected;
        }
    }
}
