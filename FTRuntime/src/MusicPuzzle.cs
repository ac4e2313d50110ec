/*
 * Runs a piano puzzle whose progress is the integer CurrentPuzzleStep, paired with ten restore
 * methods in puzzleStepMethods that Initialize replays in order so a loaded step rebuilds the
 * scene. A PlaceInteractable completing sets step 1 and a RotateInteractable sets step 2, which
 * wakes the piano. From then on every key press is matched against a hidden sixteen-note scroll
 * melody and, separately, against the current four-note sequence. Each finished sequence scrolls
 * the paper and shows a new code (steps 3–5), and the fourth lowers the drawer to expose a key
 * (step 6). The fifth, accepted only after GemReady (step 8), lowers the drawer again to reveal a
 * gem (step 9); picking up the key and the gem records steps 7 and 10.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using DG.Tweening;
public class MusicPuzzle : PuzzleBase
{
    /// <summary>
    /// Key sources whose volume is set to 0.5 when the piano wakes, both on the live path and on
    /// restore.
    /// </summary>
    [SerializeField] private List<AudioSource> pianoKeys;
    /// <summary>
    /// Each of these five lists holds indices into interactables for one melody; only the first
    /// four entries are ever compared, because a sequence completes when its position reaches 4.
    /// </summary>
    [SerializeField] private List<int> sequence1 = new List<int>();
    [SerializeField] private List<int> sequence2 = new List<int>();
    [SerializeField] private List<int> sequence3 = new List<int>();
    [SerializeField] private List<int> sequence4 = new List<int>();
    [SerializeField] private List<int> sequence5 = new List<int>();
    /// <summary>
    /// Indices into interactables for the scroll melody; it needs at least 16 entries because
    /// matching reads up to position 15.
    /// </summary>
    [SerializeField] private List<int> sequenceScroll = new List<int>();
    /// <summary>
    /// Filled in Start with sequence1 to sequence5 in that order, so currentSequenceIndex 0–4
    /// selects them.
    /// </summary>
    private List<List<int>> sequences = new List<List<int>>();
    /// <summary>
    /// Which sequence is being played (0–4), and, in the next field, how many of its notes have
    /// been matched in a row.
    /// </summary>
    private int currentSequenceIndex;
    private int currentPositionIndex;
    private int currentSequenceIndexScroll;
    /// <summary>
    /// Number of scroll notes matched in a row; reaching 16 triggers the drawer.
    /// </summary>
    private int currentPositionIndexScroll;
    [SerializeField] private TMP_Text text;
    [SerializeField] private GameObject voodooDoll;
    [SerializeField] private GameObject hiddenGem;
    /// <summary>
    /// Set once the gem is revealed; from then on InteractableCompleted runs only the base call.
    /// </summary>
    private bool completed;
    /// <summary>
    /// Token id read in Start; the value 1 swaps the paper to altMaterial.
    /// </summary>
    private int idVersion;
    [SerializeField] private PickUpInteractable key;
    [SerializeField] private Transform drawer;
    [SerializeField] private AnimationCurve curve;
    private string code2 = "72.0";
    private string code3 = "85.3";
    private string code4 = "110.2";
    private string code1Alt = "78.3";
    private string code2Alt = "118.3";
    private string code3Alt = "103.7";
    private string code4Alt = "89.1";
    private List<Vector3> startPositionsPipes = new List<Vector3>();
    [SerializeField] private MeshRenderer pianoPaper;
    [SerializeField] private PickupScrollInteractable scroll;
    [SerializeField]private CameraNode myNode;
    /// <summary>
    /// True once the PlaceInteractable completes; after that NodeSelected no longer swaps tutorial
    /// hints.
    /// </summary>
    private bool placed;
    /// <summary>
    /// Set by GemReady or by restoring step 8; the fifth sequence only finishes the puzzle while
    /// this is true.
    /// </summary>
    private bool gemReady;
    /// <summary>
    /// Scrolls the paper texture upward at 1/6 of a unit per second, so the default 0.22 takes
    /// about 1.3 s and the first scroll of 0.17 about 1 s. The final assignment snaps to the exact
    /// target, keeping the offset consistent with LoadStep3–5, which each add exactly 0.22.
    /// </summary>
    private IEnumerator movePianoPaper(bool first = false)
    {
        // Reading the start offset only after this frame means that offsets added synchronously by
        // later restore steps in Initialize are already in place, so this scroll adds on top of
        // them.
        yield return null;
        paperTurn.Play(myAudio);
        Vector2 startOffset = pianoPaper.material.mainTextureOffset;
        float offset = 0;
        float targetOffset = 0.22f;
        if (first)
        {
            targetOffset = 0.17f;
        }
        while(offset < targetOffset)
        {
            pianoPaper.material.mainTextureOffset = startOffset + Vector2.up * offset;
            offset += Time.deltaTime / 6;
            yield return null;
        }
        pianoPaper.material.mainTextureOffset = startOffset + Vector2.up * targetOffset;
    }
    /// <summary>
    /// Set when the drawer first opens for the scroll; later complete melodies only restart the
    /// count.
    /// </summary>
    private bool scrollPickedup;
    /// <summary>
    /// Gates the tutorial hint swapping in NodeSelected.
    /// </summary>
    public bool activated;
    AudioSource myAudio;
    [SerializeField] SimpleAudioEvent gemReveal;
    [SerializeField] private SimpleAudioEvent unfoldAudio;
    [SerializeField]private SimpleAudioEvent paperTurn;
    [SerializeField] private Material altMaterial;
    /// <summary>
    /// Key presses counted since the camera last entered or left the piano node; reaching exactly
    /// 50 grants an achievement.
    /// </summary>
    int keyAmount = 0;
    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }
        // idVersion stays 0 when no GameTokenManager exists, which keeps the default paper
        // material.
        if (idVersion == 1)
        {
            pianoPaper.material = altMaterial;
        }
        sequences.Add(sequence1);
        sequences.Add(sequence2);
        sequences.Add(sequence3);
        sequences.Add(sequence4);
        sequences.Add(sequence5);
        // The order here defines the step mapping: Initialize runs entries 0 to
        // CurrentPuzzleStep-1, so step N replays LoadStep1 through LoadStepN.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        puzzleStepMethods.Add(LoadStep9);
        puzzleStepMethods.Add(LoadStep10);
        myNode.onNodeSelected += NodeSelected;
    }
    /// <summary>
    /// Fires when the piano's camera node is selected or deselected. While the puzzle is active and
    /// nothing has been placed, entering shows the inventory hint and leaving shows the piano hint,
    /// each replacing the other; every call also resets the key-press count.
    /// </summary>
    void NodeSelected(bool selected, CameraNode node)
    {
        keyAmount = 0;
        if(selected && !placed && activated)
        {
            TutorialManager.instance.DeactivateHint("Piano");
            TutorialManager.instance.RemoveIdentifier("Inventory");
            TutorialManager.instance.ActivateHint("Inventory", 5);
        }
        else if (!placed && activated)
        {
            TutorialManager.instance.DeactivateHint("Inventory");
            TutorialManager.instance.RemoveIdentifier("Piano");
            TutorialManager.instance.ActivateHint("Piano", 3);
        }
    }
    public override void Initialize()
    {
        base.Initialize();
        // Restore steps are cumulative: each LoadStep assumes the earlier ones already ran.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }
    bool showingScroll = false;
    float scrollY = 0;
    /// <summary>
    /// Opens the drawer to show the scroll. It saves the drawer's local Y for MoveBack, tweens it
    /// to local Y 0.4698 over one second, and enables the scroll with ScrollPickedUp as its
    /// listener. Setting showingScroll blocks key handling until MoveBack runs. The scroll count
    /// reset takes effect immediately, because StartCoroutine runs this body synchronously up to
    /// its first yield.
    /// </summary>
    IEnumerator MoveToScroll()
    {
        paperTurn.Play(myAudio);
        scrollPickedup = true;
        currentPositionIndexScroll = 0;
        showingScroll = true;
        scrollY = drawer.transform.localPosition.y;
        drawer.transform.DOLocalMoveY(0.4698f,1);
        scroll.enabled = true;
        scroll.GetComponent<PickupScrollInteractable>().onInteractableComplete += ScrollPickedUp;
        yield return new WaitForSeconds(1);
        scroll.enabled = true;
    }
    /// <summary>
    /// Grants the scroll achievement and tweens the drawer back.
    /// </summary>
    void ScrollPickedUp(bool picked, InteractableBase chalk)
    {
        AchievementManager.instance.Scroll3();
        scrollPickedup = true;
        StartCoroutine(MoveBack());
    }
    /// <summary>
    /// Restores the drawer to the Y saved by MoveToScroll; key handling resumes at once, before the
    /// one-second tween ends.
    /// </summary>
    IEnumerator MoveBack()
    {
        paperTurn.Play(myAudio);
        showingScroll = false;
        drawer.transform.DOLocalMoveY(scrollY,1);
        yield return new WaitForSeconds(1);
    }
    /// <summary>
    /// Restore for step 1: disables interactable 12, then shows, enables and listens to
    /// interactable 13, as the live placing branch also subscribes 13.
    /// </summary>
    void LoadStep1()
    {
        interactables[12].enabled = false;
        interactables[13].GetComponent<MeshRenderer>().enabled = true;
        interactables[13].enabled = true;
        interactables[13].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// Restore for step 2: repeats the live RotateInteractable result (paper scroll, Animator on,
    /// keys at half volume), but also deactivates interactable 13 and runs the Animator at speed 5.
    /// </summary>
    void LoadStep2()
    {
        StartCoroutine(movePianoPaper(true));
        interactables[13].gameObject.SetActive(false);
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().speed = 5;
        foreach (AudioSource pianoKey in pianoKeys)
        {
            pianoKey.volume = 0.5f;
        }
    }
    /// <summary>
    /// Restores for steps 3–5 each add one full 0.22 paper scroll at once, show the next code and
    /// select the next sequence, matching one completed sequence each.
    /// </summary>
    void LoadStep3()
    {
        pianoPaper.material.mainTextureOffset += Vector2.up * 0.22f;
        text.text = code2;
        currentSequenceIndex = 1;
    }
    void LoadStep4()
    {
        pianoPaper.material.mainTextureOffset += Vector2.up * 0.22f;
        text.text = code3;
        currentSequenceIndex = 2;
    }
    void LoadStep5()
    {
        pianoPaper.material.mainTextureOffset += Vector2.up * 0.22f;
        text.text = code4;
        currentSequenceIndex = 3;
    }
    /// <summary>
    /// Restore for step 6: selects the fifth sequence, drops the drawer by the same distance
    /// MoveElevator animates, then enables and listens to the key.
    /// </summary>
    void LoadStep6()
    {
        currentSequenceIndex = 4;
        Vector3 pos = drawer.localPosition;
        drawer.localPosition = pos + new Vector3(0, -0.1171777f, 0);
        key.enabled = true;
        key.onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// Restore for step 7: hides the key and its first child and disables its pickup.
    /// </summary>
    void LoadStep7()
    {
        key.GetComponent<Renderer>().enabled = false;
        key.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        key.GetComponent<PickUpInteractable>().enabled = false;
    }
    /// <summary>
    /// Restore for step 8: sets only the flag that GemReady also sets.
    /// </summary>
    void LoadStep8()
    {
        gemReady = true;
    }
    /// <summary>
    /// Restore for step 9: lowers the drawer by MoveElevatorAgain's full distance and reveals the
    /// gem. currentSequenceIndex 5 is past the end of the list, but completed makes
    /// InteractableCompleted return before the list is read.
    /// </summary>
    void LoadStep9()
    {
        
        Vector3 pos = drawer.localPosition;
        drawer.localPosition = pos - new Vector3(0, 0.1207f, 0);
        currentSequenceIndex = 5;
        completed = true;
        hiddenGem.SetActive(true);
        hiddenGem.GetComponent<PickUpInteractable>().enabled = true;
        hiddenGem.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;
    }
    /// <summary>
    /// Restore for step 10: hides the gem and its first child.
    /// </summary>
    void LoadStep10()
    {
        completed = true;
        hiddenGem.GetComponent<PickUpInteractable>().enabled = false;
        hiddenGem.GetComponent<MeshRenderer>().enabled = false;
        hiddenGem.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Once completed, only the base call above still runs.
        if (completed)
            return;
        if (interactable is RotateInteractable)
        {
            foreach (AudioSource pianoKey in pianoKeys)
            {
                pianoKey.volume = 0.5f;
            }
            GetComponent<Animator>().enabled = true;
            StartCoroutine(movePianoPaper(true));
            unfoldAudio.Play(myAudio);
            CurrentPuzzleStep = 2;
        }
        // Placing sets step 1 and starts listening to interactable 13.
        if(interactable is PlaceInteractable)
        {
            TutorialManager.instance.DeactivateHint("Inventory");
            TutorialManager.instance.DeactivateHint("Piano");
            placed = true;
            CurrentPuzzleStep = 1;
            interactables[13].onInteractableComplete += InteractableCompleted;
        }
        // The key is subscribed to this handler, and its pickup records step 7.
        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 7;
        }
        // Key presses are ignored while the scroll drawer is out.
        if (interactable is PlaySoundInteractable && !showingScroll)
        {
            keyAmount++;
            // The == test makes the achievement call happen once per counting run.
            if (keyAmount == 50)
            {
                if(AchievementManager.instance != null)
                {
                    AchievementManager.instance.Level23DAchievement5();
                }
            }
            // Compares the key's index in interactables with the expected scroll note. On a miss,
            // a press equal to the first note restarts the count at 1 rather than 0. For a melody
            // starting 3,5,…, pressing 3,5,3 leaves the position at 1.
            if (interactables.IndexOf(interactable) == sequenceScroll[currentPositionIndexScroll])
            {
                currentPositionIndexScroll++;
                // The first time 16 notes are matched, the drawer opens, and MoveToScroll resets
                // the count; on later times only the count is reset.
                if (currentPositionIndexScroll == 16)
                {
                    if (!scrollPickedup)
                    {
                        StartCoroutine(MoveToScroll());
                    }
                    else
                    {
                        currentPositionIndexScroll = 0;
                    }
                }
            }
            else
            {
                if (interactables.IndexOf(interactable) == sequenceScroll[0])
                {
                    currentPositionIndexScroll = 1;
                }
                else
                {
                    currentPositionIndexScroll = 0;
                }
            }
            // Uses the same matching on the current four-note sequence: a match advances, and a
            // miss restarts at 1 if the key is that sequence's first note, otherwise at 0.
            if (interactables.IndexOf(interactable) == sequences[currentSequenceIndex][currentPositionIndex])
            {
                currentPositionIndex++;
                // Resetting here makes the next sequence start from its first note.
                if (currentPositionIndex == 4)
                {
                    currentPositionIndex = 0;

                    // Sequences 0–2 each scroll the paper by 0.22, show the next code and record
                    // steps 3–5.
                    if (currentSequenceIndex == 0)
                    {
                        currentSequenceIndex++;
                        StartCoroutine(movePianoPaper());
                        text.text = code2;
                        CurrentPuzzleStep = 3;
                    }
                    else if (currentSequenceIndex == 1)
                    {
                        currentSequenceIndex++;
                        StartCoroutine(movePianoPaper());
                        text.text = code3;
                        CurrentPuzzleStep = 4;
                    }
                    else if(currentSequenceIndex == 2)
                    {
                        currentSequenceIndex++;
                        StartCoroutine(movePianoPaper());
                        text.text = code4;
                        CurrentPuzzleStep = 5;
                    }
                    else if (currentSequenceIndex == 3)
                    {
                        currentSequenceIndex++;
                        // Subscribes PianoDone to whichever camera node is current at this moment,
                        // so the next selection event on that node starts the wall climb.
                        CameraManager.instance.currentNode.onNodeSelected += PianoDone;
                        StartCoroutine(MoveElevator());
                        CurrentPuzzleStep = 6;
                        key.onInteractableComplete += InteractableCompleted;

                    }
                    else if(currentSequenceIndex == 4 && gemReady)
                    {
                        // Reached only while gemReady is set. Without it, a completed fifth
                        // sequence just resets the position and has to be played again. Setting
                        // completed here makes all later key presses ignored.
                        completed = true;
                        CurrentPuzzleStep = 9;
                        StartCoroutine(MoveElevatorAgain());
                    }
                }
            }
            else
            {
                if (interactables.IndexOf(interactable) == sequences[currentSequenceIndex][0])
                {
                    currentPositionIndex = 1;
                }
                else
                {
                    currentPositionIndex = 0;
                }
            }
        }
        
        
    }
    /// <summary>
    /// Records step 8 and allows the fifth sequence to finish the puzzle.
    /// </summary>
    public void GemReady()
    {
        CurrentPuzzleStep = 8;
        gemReady = true;
    }
    /// <summary>
    /// One-shot listener: on the first selection event after the fourth sequence, it starts the
    /// wall climb and unsubscribes itself.
    /// </summary>
    void PianoDone(bool selected, CameraNode node)
    {
        CorruptedSoulAnims.instance.ClimbWall();
        node.onNodeSelected -= PianoDone;
    }
    /// <summary>
    /// Enables the Animator and fires its "Reverse" trigger.
    /// </summary>
    public void ReverseOpen()
    {
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("Reverse");
    }
    /// <summary>
    /// Lowers the drawer by 0.1171777 along the curve over about one second. The loop yields before
    /// advancing the timer, so the first frame shows curve(0). The final line snaps to the full
    /// distance before the key becomes pickable.
    /// </summary>
    IEnumerator MoveElevator()
    {
        paperTurn.Play(myAudio);
        float timer = 0;
        Vector3 startPos = drawer.localPosition;
        while (timer < 1)
        {
            drawer.localPosition = startPos + new Vector3(0, -0.1171777f*curve.Evaluate(timer), 0);
            yield return null;
            timer += Time.deltaTime;
        }
        drawer.localPosition = startPos + new Vector3(0, -0.1171777f, 0);
        key.enabled = true;
    }
    /// <summary>
    /// Activates and subscribes the gem before lowering the drawer by 0.1207 over about one second.
    /// It then plays the reveal sound and snaps to the exact end, the same offset LoadStep9
    /// applies.
    /// </summary>
    IEnumerator MoveElevatorAgain()
    {
        hiddenGem.SetActive(true);
        hiddenGem.GetComponent<PickUpInteractable>().enabled = true;
        hiddenGem.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;
        float timer = 0;
        Vector3 startPos = drawer.localPosition;
        while (timer < 1)
        {
            drawer.localPosition = startPos - new Vector3(0, 0.1207f * curve.Evaluate(timer), 0);
            yield return null;
            timer += Time.deltaTime;
        }
        gemReveal.Play(myAudio);
        drawer.localPosition = startPos - new Vector3(0, 0.1207f, 0);
    }
    /// <summary>
    /// Records step 10 when the gem is picked up; LoadStep10 hides it on restore.
    /// </summary>
    private void DiamondPickedUp(bool pickedUp, InteractableBase diamond)
    {
        CurrentPuzzleStep = 10;
    }
}
