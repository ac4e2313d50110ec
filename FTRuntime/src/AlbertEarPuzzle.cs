/*
 * Handles a two-step ear puzzle. Placing an item swaps the shadow sprite, tweens the second
 * interactable into its open pose and enables it, and moves the other ear to its new place.
 * Picking the second interactable up then hides the other ear. CurrentPuzzleStep records the step
 * reached, and Initialize replays the step methods to rebuild that state on load.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AlbertEarPuzzle : PuzzleBase
{
    private bool moved;

    [SerializeField]
    private GameObject otherEar;
    [SerializeField]
    private SpriteRenderer shadowRenderer;
    [SerializeField]
    private Sprite newSprite;

    [SerializeField]
    private Sprite otherEarSprite;

    [SerializeField]
    private Camera2DView thisView;
    [SerializeField]
    private Camera2DView zoomedOutView;

    /// <summary>
    /// Runs LoadStep1 and LoadStep2 in order for each step already reached, using the list that
    /// Start builds.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }
    /// <summary>
    /// Mirrors the place branch of InteractableCompleted, but the tweens take 0.1 seconds instead
    /// of 0.8, so the restored scene settles almost at once. It also disables the first
    /// interactable.
    /// </summary>
    private void LoadStep1()
    {
        moved = true;

        shadowRenderer.sprite = newSprite;

        interactables[0].enabled = false;

        interactables[1].transform.DOLocalMove(new Vector3(1, -1, 0), .1f).SetEase(Ease.OutCirc);
        interactables[1].transform.DOLocalRotate(new Vector3(0, 0, -22), .1f).SetEase(Ease.OutCirc);
        interactables[1].enabled = true;
        // Subscribes to the second interactable so that its pickup comes back through
        // InteractableCompleted.
        interactables[1].onInteractableComplete += InteractableCompleted;


        otherEar.transform.localPosition = new Vector3(.735f, -1.066502f, 0);
        otherEar.GetComponent<SpriteRenderer>().sprite = otherEarSprite;
    }

    private void LoadStep2()
    {
        interactables[1].enabled = false;
        // The cast assumes the second interactable is a PickUpInteractable, because it hides that
        // pickup's listed renderers.
        foreach (var item in (interactables[1] as PickUpInteractable).RenderersToDisable)
        {
            item.enabled = false;
        }
        interactables[1].GetComponent<SpriteRenderer>().enabled = false;

        otherEar.gameObject.SetActive(false);
        StartCoroutine(CheckDisabledView());
    }

    /// <summary>
    /// Waits one frame. If the stored current view name is this puzzle's view, it replaces it with
    /// the zoomed-out view's name.
    /// </summary>
    IEnumerator CheckDisabledView()
    {
        yield return null;
        if (SettingsHolder.instance.MyCurrentView == thisView.name)
        {
            SettingsHolder.instance.MyCurrentView = zoomedOutView.name;
        }
    }

    protected override void Start()
    {
        // Fills the step list before base.Start runs.
        puzzleStepMethods = new System.Collections.Generic.List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // The type of the completed interactable picks the step: a placement leads to step 1 and a
        // pickup leads to step 2.
        if (interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
            moved = true;

            shadowRenderer.sprite = newSprite;

            interactables[1].transform.DOLocalMove(new Vector3(1, -1, 0), .8f).SetEase(Ease.OutCirc);
            interactables[1].transform.DOLocalRotate(new Vector3(0, 0, -22), .8f).SetEase(Ease.OutCirc);
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;


            otherEar.transform.localPosition = new Vector3(.735f, -1.066502f, 0);
            otherEar.GetComponent<SpriteRenderer>().sprite = otherEarSprite;
        }
        if (interactable is PickUpInteractable)
        {
            Debug.Log("AWD");
            CurrentPuzzleStep = 2;
            otherEar.gameObject.SetActive(false);
        }
    }
}
