/*
 * Runs a four-band symbol lock that, once solved, opens a box holding a pickup. Eight
 * interactables work in pairs to step the four bands left or right. InteractableCompleted updates
 * currentIndexes, and Update eases each band toward the position that index implies. Matching the
 * winning combination (chosen by the GameTokenManager id) or the alternative scroll combination
 * sets step 1 and runs OpenBox; picking up the revealed item sets step 2. Initialize replays the
 * LoadStep methods for steps already reached, so Start must fill puzzleStepMethods before anything
 * calls Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SymbolBoxPuzzle : PuzzleBase
{
    [SerializeField] private Transform symbolBandTL;
    [SerializeField] private Transform symbolBandTR;
    [SerializeField] private Transform symbolBandBL;
    [SerializeField] private Transform symbolBandBR;

    private Transform[] bands = new Transform[4];
    private Vector3[] targetPositions = new Vector3[4];
    private Vector3[] startPositions = new Vector3[4];
    private int[] currentIndexes = new int[4];

    /// <summary>
    /// Opening combination; Start replaces it with winningIndexBut when the token id is 1, and
    /// idVersion stays 0 when there is no GameTokenManager.
    /// </summary>
    private int[] winningIndexBee = new int[] { 1, 5, 3, 6 };
    private int[] winningIndexBut = new int[] { 2, 0, 4, 3 };
    /// <summary>
    /// Second combination that also opens the box and additionally reveals scroll2.
    /// </summary>
    private int[] scrollIndexes = new int[] { 3, 4, 1, 6 };

    [SerializeField] private int options;
    [SerializeField] private GameObject oldBox;
    [SerializeField] private GameObject newBox;

    [SerializeField] private AudioEvent openEvent;
    private AudioSource myAudio;

    [SerializeField] private Camera2DView myView;

    bool tutDone = false;

    [SerializeField] private PickupScrollInteractable scroll2;

    private int idVersion;

    public override void Initialize()
    {
        base.Initialize();

        // Replays the loaders for every step already reached: at step 2 this runs LoadStep1 then
        // LoadStep2, restoring the opened box and the taken item.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();

        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        if (GetComponent<AudioSource>() != null)
        {
            myAudio = GetComponent<AudioSource>();
        }

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1)
        {
            winningIndexBee = winningIndexBut;
        }

        bands = new Transform[] { symbolBandTL, symbolBandTR, symbolBandBL, symbolBandBR };

        base.Start();

        // Rest positions are captured after base.Start; Update measures each band's offset from
        // them.
        targetPositions[0] = startPositions[0] = symbolBandTL.localPosition;
        targetPositions[1] = startPositions[1] = symbolBandTR.localPosition;
        targetPositions[2] = startPositions[2] = symbolBandBL.localPosition;
        targetPositions[3] = startPositions[3] = symbolBandBR.localPosition;

        CameraManager2D.instance.onViewChanged += CheckTutorial;
    }

    /// <summary>
    /// Repeats the visual part of OpenBox without its delay, sound or crow call, and re-enables the
    /// pickup so that taking it still reaches step 2.
    /// </summary>
    private void LoadStep1()
    {
        tutDone = true;

        oldBox.SetActive(false);
        newBox.transform.localPosition = new Vector3(0.010002f, -0.09f, 0);

        Vector3 startScale = newBox.transform.GetChild(2).localScale;
        newBox.transform.GetChild(2).localScale = new Vector3(startScale.x, startScale.y * 0.8f, startScale.z);
        newBox.transform.GetChild(2).DOScaleY(startScale.y, 0.5f).SetEase(Ease.OutBounce);

        newBox.GetComponentInChildren<PickUp2DInteractable>().enabled = true;
        newBox.GetComponentInChildren<PickUp2DInteractable>().onInteractableComplete += CoalPicked;
    }

    private void LoadStep2()
    {
        // The item was already taken, so the pickup is disabled and its sprites hidden instead of
        // deactivating the object.
        newBox.GetComponentInChildren<PickUp2DInteractable>().enabled = false;
        foreach (SpriteRenderer r in newBox.GetComponentInChildren<PickUp2DInteractable>().GetComponentsInChildren<SpriteRenderer>())
        {
            r.enabled = false;
        }
    }

    private void CheckTutorial(Camera2DView view)
    {
        // On any other view, or once the tutorial is done, the hint is hidden and its identifier
        // removed.
        if (view == myView && !tutDone)
        {
            TutorialManager.instance.ActivateHint("Symbol", 5);
        }
        else
        {
            TutorialManager.instance.DeactivateHint("Symbol");
            TutorialManager.instance.RemoveIdentifier("Symbol");
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // The first interaction ends the tutorial for good by detaching the view handler.
        CameraManager2D.instance.onViewChanged -= CheckTutorial;
        TutorialManager.instance.DeactivateHint("Symbol");
        tutDone = true;

        // Each band has a pair of interactables: the even index steps the band back and the odd
        // index steps it forward. When the index wraps, the band first jumps a full cycle so that
        // Update's easing moves it by one slot. With options 7 at index 0, stepping back jumps the
        // band to start - 7 steps, the index becomes 6, and the band eases to start - 6 steps.
        if (interactables.IndexOf(interactable) == 0)
        {
            if (currentIndexes[0] == 0)
            {
                bands[0].localPosition -= 0.5425739f * Vector3.right * options;
            }

            // Adding options - 1 keeps the modulo non-negative: (0 + 7 - 1) % 7 = 6.
            currentIndexes[0] = (currentIndexes[0] + options - 1) % options;
        }
        else if (interactables.IndexOf(interactable) == 1)
        {
            // Forward wrap from the last index: the band jumps to start + 1 step, then eases back
            // to start as the index becomes 0.
            if (currentIndexes[0] == options - 1)
            {
                bands[0].localPosition += 0.5425739f * Vector3.right * options;
            }

            currentIndexes[0] = (currentIndexes[0] + 1) % options;
        }

        if (interactables.IndexOf(interactable) == 2)
        {
            if (currentIndexes[1] == 0)
            {
                bands[1].localPosition -= 0.5425739f * Vector3.right * options;
            }

            currentIndexes[1] = (currentIndexes[1] + options - 1) % options;
        }
        else if (interactables.IndexOf(interactable) == 3)
        {
            if (currentIndexes[1] == options - 1)
            {
                bands[1].localPosition += 0.5425739f * Vector3.right * options;
            }

            currentIndexes[1] = (currentIndexes[1] + 1) % options;
        }

        if (interactables.IndexOf(interactable) == 4)
        {
            if (currentIndexes[2] == 0)
            {
                bands[2].localPosition -= 0.5425739f * Vector3.right * options;
            }

            currentIndexes[2] = (currentIndexes[2] + options - 1) % options;
        }
        else if (interactables.IndexOf(interactable) == 5)
        {
            if (currentIndexes[2] == options - 1)
            {
                bands[2].localPosition += 0.5425739f * Vector3.right * options;
            }

            currentIndexes[2] = (currentIndexes[2] + 1) % options;
        }

        if (interactables.IndexOf(interactable) == 6)
        {
            if (currentIndexes[3] == 0)
            {
                bands[3].localPosition -= 0.5425739f * Vector3.right * options;
            }

            currentIndexes[3] = (currentIndexes[3] + options - 1) % options;
        }
        else if (interactables.IndexOf(interactable) == 7)
        {
            if (currentIndexes[3] == options - 1)
            {
                bands[3].localPosition += 0.5425739f * Vector3.right * options;
            }

            currentIndexes[3] = (currentIndexes[3] + 1) % options;
        }

        if (currentIndexes[0] == winningIndexBee[0] &&
           currentIndexes[1] == winningIndexBee[1] &&
           currentIndexes[2] == winningIndexBee[2] &&
           currentIndexes[3] == winningIndexBee[3])
        {
            CurrentPuzzleStep = 1;

            StartCoroutine(OpenBox());
        }

        if (currentIndexes[0] == scrollIndexes[0] &&
           currentIndexes[1] == scrollIndexes[1] &&
           currentIndexes[2] == scrollIndexes[2] &&
           currentIndexes[3] == scrollIndexes[3])
        {
            CurrentPuzzleStep = 1;

            StartCoroutine(OpenBox());

            // Only the scroll combination activates scroll2 and hooks the achievement callback to
            // its pickup.
            scroll2.gameObject.SetActive(true);
            scroll2.enabled = true;
            scroll2.onInteractableComplete += ScrollPickedUp;
        }
    }

    private void ScrollPickedUp(bool picked, InteractableBase scroll)
    {
        Debug.Log("DAWDAWD");
        AchievementManager.instance.Scroll2();
    }

    private IEnumerator OpenBox()
    {
        // All band buttons are disabled first so the combination cannot change while the box
        // opens.
        foreach (InteractableBase interactable in interactables)
        {
            interactable.enabled = false;
        }

        yield return new WaitForSeconds(0.5f);

        FindObjectOfType<CrowPuzzle>().DisableScreech();

        openEvent.Play(myAudio, 0);

        oldBox.SetActive(false);
        newBox.transform.localPosition = new Vector3(0.010002f, -0.09f, 0);

        // The box's third child is squashed to 80% height and bounces back to full height over 0.5
        // seconds.
        Vector3 startScale = newBox.transform.GetChild(2).localScale;
        newBox.transform.GetChild(2).localScale = new Vector3(startScale.x, startScale.y * 0.8f, startScale.z);
        newBox.transform.GetChild(2).DOScaleY(startScale.y, 0.5f).SetEase(Ease.OutBounce);

        newBox.GetComponentInChildren<PickUp2DInteractable>().enabled = true;
        newBox.GetComponentInChildren<PickUp2DInteractable>().onInteractableComplete += CoalPicked;
    }

    private void CoalPicked(bool selected, InteractableBase coal)
    {
        CurrentPuzzleStep = 2;
    }

    private void Update()
    {
        for (int i = 0; i < 4; i++)
        {
            // Each frame closes deltaTime * 12 of the gap to start - index * step, about 20% per
            // frame at 60 fps. The wrap jumps rely on this target being recomputed from the index
            // every frame.
            bands[i].localPosition += (startPositions[i] - Vector3.right * currentIndexes[i] * 0.5425739f - bands[i].localPosition) * Time.deltaTime * 12;
        }
    }
}
