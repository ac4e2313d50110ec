/*
 * Tracks the placing of three gears, interactables 0 to 2, in any order, and links each placed
 * gear into the chain interactables[0], topGear, interactables[1], botGear, interactables[2]
 * through ChildGears. CurrentPuzzleStep encodes which gears are in: 1, 2 and 3 mean only gear 0, 1
 * or 2; 4 means 0 and 1, 5 means 1 and 2, 6 means 0 and 2; 7 means all three, and 8 means
 * finished. InteractableCompleted moves between these codes as gears are placed. Initialize
 * replays the LoadStep methods up to the stored code to rebuild renderers, colliders, links and
 * placedCount. The third placement calls first.DonePlacing, FinishPuzzle hands over to the voodoo
 * doll, and Activate starts GearPickUpPuzzle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GearPanelPuzzle : PuzzleBase
{
    #region Variables

    [SerializeField] private GameObject door;
    [SerializeField] private GameObject elasticDoor;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Gear lastGear;
    [SerializeField] private Gear hookCylinder;
    [SerializeField] private Gear gear;
    [SerializeField] private Animator doorAnimator;
    [SerializeField] private CameraNode Cutscene;
    [SerializeField] private AnimationInteractable skewedGearAnimator;
    [SerializeField] private AnimationInteractable pipeGearAnimator;
    [SerializeField] private AnimationInteractable otherGearAnimator;
    [SerializeField] private List<PickUpInteractable> pickUpInteractables;
    [SerializeField] private GameObject voodooDoll;
    [SerializeField] private Transform hookThingy;
    [SerializeField] private GameObject node;
    private bool elasticPlaced;
    private bool repaired1;
    private bool repaired2;
    private Vector3 lastRotation;
    private bool completed;
    /// <summary>
    /// Gears placed so far; it is only incremented in InteractableCompleted, so Initialize must set
    /// it again from the step code through LoadStep1, LoadStep4 and LoadStep7.
    /// </summary>
    private int placedCount;
    [SerializeField] private Transform centreGear;

    [SerializeField] private Gear OuterGear;
    [SerializeField] private Gear botGear;
    [SerializeField] private Gear topGear;

    [SerializeField] private FirstGearRotateInteractable first;
    [SerializeField] private List<GameObject> cameraNodesGear;
    [SerializeField] private GameObject telescopeNode;

    #endregion

    protected override void Start()
    {
        base.Start();
        // Index i holds the loader for step i + 1, so Initialize's loop over i < CurrentPuzzleStep
        // runs loaders 1 through CurrentPuzzleStep; a step above 8 would index past this list.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Loaders run in order and most act only when their number equals the step, but some also
        // set state for later steps. For step 6, loaders 1 to 6 run: LoadStep1 sets placedCount to
        // 1, LoadStep4 overwrites it with 2, and LoadStep6 restores gears 0 and 2.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        if (CurrentPuzzleStep == 1)
        {
            interactables[0].GetComponent<MeshRenderer>().enabled = true;
            interactables[0].GetComponent<BoxCollider>().enabled = false;
            interactables[0].transform.GetComponent<Gear>().ChildGears.Add(topGear);
        }

        // Steps 1 to 3 each mean one gear placed; for step 4 and above, LoadStep4 or LoadStep7
        // overwrites this count.
        if (CurrentPuzzleStep < 4)
        {
            placedCount = 1;
        }
    }

    private void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            interactables[1].GetComponent<MeshRenderer>().enabled = true;
            interactables[1].GetComponent<BoxCollider>().enabled = false;
            topGear.ChildGears.Add(interactables[1].transform.GetComponent<Gear>());
            interactables[1].transform.GetComponent<Gear>().ChildGears.Add(botGear);
        }
    }

    private void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            interactables[2].GetComponent<MeshRenderer>().enabled = true;
            interactables[2].GetComponent<BoxCollider>().enabled = false;
            botGear.ChildGears.Add(interactables[2].transform.GetComponent<Gear>());
        }
    }

    private void LoadStep4()
    {
        if (CurrentPuzzleStep == 4)
        {
            interactables[0].GetComponent<MeshRenderer>().enabled = true;
            interactables[1].GetComponent<MeshRenderer>().enabled = true;
            interactables[0].GetComponent<BoxCollider>().enabled = false;
            interactables[1].GetComponent<BoxCollider>().enabled = false;

            interactables[0].transform.GetComponent<Gear>().ChildGears.Add(topGear);
            topGear.ChildGears.Add(interactables[1].transform.GetComponent<Gear>());
            interactables[1].transform.GetComponent<Gear>().ChildGears.Add(botGear);
        }

        // Steps 4 to 6 mean two gears placed; at step 7 or 8 the count is left to LoadStep7.
        if (CurrentPuzzleStep < 7)
        {
            placedCount = 2;
        }
    }

    private void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
        {
            interactables[1].GetComponent<MeshRenderer>().enabled = true;
            interactables[2].GetComponent<MeshRenderer>().enabled = true;
            interactables[1].GetComponent<BoxCollider>().enabled = false;
            interactables[2].GetComponent<BoxCollider>().enabled = false;
            topGear.ChildGears.Add(interactables[1].transform.GetComponent<Gear>());
            interactables[1].transform.GetComponent<Gear>().ChildGears.Add(botGear);
            botGear.ChildGears.Add(interactables[2].transform.GetComponent<Gear>());
        }
    }

    private void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
        {
            interactables[0].GetComponent<MeshRenderer>().enabled = true;
            interactables[2].GetComponent<MeshRenderer>().enabled = true;
            interactables[0].GetComponent<BoxCollider>().enabled = false;
            interactables[2].GetComponent<BoxCollider>().enabled = false;
            interactables[0].transform.GetComponent<Gear>().ChildGears.Add(topGear);
            // Gear 1 is absent at step 6, so topGear and botGear stay unlinked and only the two
            // outer links are made.
            botGear.ChildGears.Add(interactables[2].transform.GetComponent<Gear>());
        }
    }

    private void LoadStep7()
    {
        // There is no step check here, so LoadStep7 runs for step 8 as well, and a finished puzzle
        // still gets all three gears shown, linked and counted as 3.
        interactables[0].GetComponent<MeshRenderer>().enabled = true;
        interactables[1].GetComponent<MeshRenderer>().enabled = true;
        interactables[2].GetComponent<MeshRenderer>().enabled = true;

        interactables[0].GetComponent<BoxCollider>().enabled = false;
        interactables[1].GetComponent<BoxCollider>().enabled = false;
        interactables[2].GetComponent<BoxCollider>().enabled = false;

        interactables[0].transform.GetComponent<Gear>().ChildGears.Add(topGear);
        topGear.ChildGears.Add(interactables[1].transform.GetComponent<Gear>());
        interactables[1].transform.GetComponent<Gear>().ChildGears.Add(botGear);
        botGear.ChildGears.Add(interactables[2].transform.GetComponent<Gear>());

        placedCount = 3;
        first.DonePlacing();
    }

    private void LoadStep8()
    {
        // Runs only when CurrentPuzzleStep is 8, after LoadStep7 has rebuilt the chain.
        first.canBeInteractedWith = false;
        first.CompleteInteractable(true, first);
        completed = true;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Each branch links the placed gear and moves the step code to the set that now includes
        // it. For example, gear 2 at step 0 gives 3, then gear 0 at step 3 gives 6. The ifs run in
        // sequence, but no new code equals a later test in the same branch, so at most one change
        // happens per call.
        if (interactables.IndexOf(interactable) == 0)
        {
            interactable.transform.GetComponent<Gear>().ChildGears.Add(topGear);
            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 1;
            }

            if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 4;
            }

            if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 6;
            }

            if (CurrentPuzzleStep == 5)
            {
                CurrentPuzzleStep = 7;
            }
        }

        if (interactables.IndexOf(interactable) == 1)
        {
            topGear.ChildGears.Add(interactable.transform.GetComponent<Gear>());
            interactable.transform.GetComponent<Gear>().ChildGears.Add(botGear);
            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 2;
            }

            if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 4;
            }

            if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 5;
            }

            if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 7;
            }
        }

        if (interactables.IndexOf(interactable) == 2)
        {
            botGear.ChildGears.Add(interactables[2].transform.GetComponent<Gear>());

            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 3;
            }

            if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 6;
            }

            if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 5;
            }

            if (CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 7;
            }
        }

        // placedCount rises on every completion, whatever the index, so DonePlacing fires on the
        // third call.
        placedCount++;
        if (placedCount == 3)
        {
            first.DonePlacing();
        }
    }

    private IEnumerator OpenDoor()
    {
        float timer = 0f;
        Vector3 startPosition = door.transform.localPosition;
        while (timer < 1f)
        {
            // Lowers the door by startPosition.y + 0.129 scaled by the curve; at a curve value of
            // 1 the local y ends at -0.129, so a door starting at 0.5 travels 0.629.
            door.transform.localPosition = startPosition - Vector3.up * (startPosition.y + 0.129f) * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        // The loop can stop with timer past 1 without ever sampling 1, so the end position is
        // applied once more at curve(1).
        door.transform.localPosition = startPosition - Vector3.up * (startPosition.y + 0.129f) * curve.Evaluate(1);
    }

    public IEnumerator FinishPuzzle()
    {
        foreach (var cameraNodesG in cameraNodesGear)
        {
            cameraNodesG.SetActive(false);
        }

        telescopeNode.SetActive(false);
        // Storing step 8 makes a later Initialize run LoadStep8 after LoadStep7.
        CurrentPuzzleStep = 8;
        completed = true;
        CameraManager3D.instance.MoveToBaseNode(false);
        if (InteractionManager.instance != null)
        {
            InteractionManager.instance.ResetAction();
        }

        // Interaction stays in Cutscene mode for 0.3 seconds before returning to Interacting, and
        // only then is the voodoo doll enabled and VoodooDollPuzzle1 notified.
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Cutscene, false);
        yield return new WaitForSeconds(0.3f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        voodooDoll.SetActive(true);
        FindObjectOfType<VoodooDollPuzzle1>().VoodooDollActivated();
    }

    private void AnimateSkull()
    {
        Debug.Log("2");
    }

    public void Activate()
    {
        // FindObjectOfType returns the first active loaded GearPickUpPuzzle; if there is none, the
        // call on its result throws.
        FindObjectOfType<GearPickUpPuzzle>().Activate();
    }
}
