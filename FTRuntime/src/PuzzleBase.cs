/*
 * Base for puzzles built from interactables. It subscribes to each active interactable's
 * completion event. When every listed interactable reports finished, it marks itself finished,
 * raises onPuzzleComplete and sets MyCurrentState to 2. Enabling and disabling the component
 * toggles its interactables and camera nodes, and enabling sets MyCurrentState to 1. Subclasses
 * that override InteractableCompleted must call the base method to keep the completion check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleBase : MonoBehaviour
{
    public delegate void PuzzleComplete(bool isFinished, PuzzleBase puzzle);
    public static class CurrentState { public const int Started = 1, Completed = 2; }

    [SerializeField]
    public List<InteractableBase> interactables;

    [SerializeField] protected List<CameraNode> cameraNodes;

    protected bool IsFinished;
    private int currentPuzzleStep;
    private int myCurrentState;
    private List<Component> switchedOff = new List<Component>();

    protected List<Action> puzzleStepMethods;

    [SerializeField]
    public string Id;

    [JSONParse]
    public int CurrentPuzzleStep
    {
        get { return currentPuzzleStep; }
        set
        {
            // Notifies the serializer only on an actual change, once the field is written, so
            // the autosave holds the new step.
            bool changed = currentPuzzleStep != value;
            currentPuzzleStep = value;
            if (Serializer.instance != null && changed)
                Serializer.instance.CheckUpdatePuzzle();
        }
    }

    [JSONParse]
    public int MyCurrentState
    {
        get { return myCurrentState; }
        set
        {
            myCurrentState = value;
        }
    }


    public PuzzleComplete onPuzzleComplete;


    protected virtual void Awake()
    {
        // A blank Id gets a new GUID on every Awake, so only an Id set beforehand stays the same
        // between runs.
        if (Id == "") Id = Guid.NewGuid().ToString();
    }

    protected virtual void Start()
    {
        // Only interactables that are active and enabled at Start get subscribed; the others never
        // trigger CheckComplete.
        foreach (InteractableBase interactable in interactables)
            if (interactable)
                if (interactable.isActiveAndEnabled)
                    interactable.onInteractableComplete += InteractableCompleted;
    }

    public virtual void Initialize()
    {
    }

    protected virtual void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        CheckComplete();
    }

    private void CheckComplete()
    {
        // Counts every listed interactable, subscribed or not, so all of them must report
        // finished.
        if (interactables.Count(interactable => interactable != null && !interactable.GetIsFinished()) == 0)
        {
            IsFinished = true;
            // Listeners run before MyCurrentState becomes 2, so they still read the earlier state.
            if (onPuzzleComplete != null) onPuzzleComplete(true, this);
            MyCurrentState = CurrentState.Completed;
        }
    }

    public bool GetIsFinished()
    {
        return IsFinished;
    }

    protected virtual void OnEnable()
    {
        foreach (InteractableBase interactable in interactables)
            if (interactable)
                if (switchedOff.Contains(interactable))
                    interactable.enabled = true;

        foreach (CameraNode cameraNode in cameraNodes)
            if (cameraNode)
                if (switchedOff.Contains(cameraNode))
                    cameraNode.gameObject.SetActive(true);
        switchedOff.Clear();
        MyCurrentState = CurrentState.Started;
    }

    protected virtual void OnDisable()
    {
        foreach (InteractableBase interactable in interactables)
            if (interactable)
                if (interactable.isActiveAndEnabled)
                {
                    interactable.enabled = false;
                    switchedOff.Add(interactable);
                }

        foreach (CameraNode cameraNode in cameraNodes)
            if (cameraNode)
                if (cameraNode.isActiveAndEnabled)
                {
                    cameraNode.gameObject.SetActive(false);
                    switchedOff.Add(cameraNode);
                }
    }

    protected virtual void OnDestroy()
    {
        foreach (InteractableBase interactable in interactables)
            if (interactable)
                interactable.onInteractableComplete -= InteractableCompleted;
    }
}
