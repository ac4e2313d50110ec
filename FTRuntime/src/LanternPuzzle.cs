/*
 * Lantern puzzle with a single step: the pickup in interactables[0] advances it to step 1, but
 * only once the candle holder has completed, since the pickup's completion handler is attached
 * only then.
 */
using UnityEngine;

public class LanternPuzzle : PuzzleBase
{
    [SerializeField]
    private ToggleActive candleHolder;
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }
    /// <summary>
    /// Restores the finished state: switches the candle holder and disables and hides the pickup
    /// with all its listed renderers.
    /// </summary>
    private void LoadStep1()
    {
        candleHolder.SwitchState();
        interactables[0].enabled = false;
        foreach (Renderer sr in ((PickUpInteractable)interactables[0]).RenderersToDisable)
        {
            sr.enabled = false;
        }
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
    }
    protected override void Start()
    {
        candleHolder.onInteractableComplete += CandleReady;
        puzzleStepMethods = new System.Collections.Generic.List
            <System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        base.Start();
    }
    private void CandleReady(bool ready, InteractableBase candle)
    {
        // The pickup's completion counts only from here on; before the candle is ready, completing
        // it does not advance the step.
        interactables[0].onInteractableComplete += InteractableCompleted;
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        CurrentPuzzleStep = 1;
    }
}
