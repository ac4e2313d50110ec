/*
 * Runs a timed pump puzzle that the player can enter only after a lever opens the pump doors.
 * Flipping the switch picks one of three sequence pairs at random. It then scrolls a paper hint
 * for each step and gives the player 12 seconds, shown by a rotating pointer, to select a button
 * and press the pump. Each right press lowers the blood fill by an eighth and restarts the timer,
 * and the eighth right press completes the puzzle. A wrong press or a timeout resets progress
 * through Stop, and Initialize replays the saved step loaders to restore progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//Each time the puzzle is started, a random set of sequences will be chosen

public class EndPumpPuzzle : PuzzleBase
{
    /// <summary>
    /// Singleton reference assigned in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static EndPumpPuzzle instance;
    /// <summary>
    /// Answer lists: each entry is the interactables index (0–7) of the button that must be
    /// selected at that step.
    /// </summary>
    List<int> sequence1 = new List<int>()
        { 1, 5, 2, 3, 0, 6, 7, 4 };
    /// <summary>
    /// Used together with sequence2b; the same sequenceIndex picks one list from each of sequencesA
    /// and sequencesB.
    /// </summary>
    List<int> sequence2 = new List<int>()
        { 2, 3, 0, 4, 7, 6, 1, 5 };
    List<int> sequence3 = new List<int>()
        { 3, 4, 1, 2, 0, 5, 7, 6 };

    //Beginning sequences
    List<int> sequence1b = new List<int>()
        { 3, 0, 2, 7, 6, 4, 5, 1 };
    /// <summary>
    /// Hint lists: each entry chooses which of the eight regions of the paper texture is scrolled
    /// into view at that step.
    /// </summary>
    List<int> sequence2b = new List<int>()
        { 7, 4, 5, 1, 2, 0, 6, 3 };
    List<int> sequence3b = new List<int>()
        { 5, 0, 2, 1, 4, 6, 5, 3 };

    bool started = false;
    /// <summary>
    /// Index in interactables of the currently pressed button, or -1 when none is pressed; a pump
    /// press with -1 never matches an answer.
    /// </summary>
    int selectedIndex = -1;
    /// <summary>
    /// Number of correct pumps so far; it indexes both the answer list and the hint list, and Stop
    /// resets it to zero.
    /// </summary>
    int currentIndex = 0;
    [SerializeField] List<Sprite> hintSprites;
    [SerializeField] Transform pointer, pump, leftDoor, rightDoor;
    [SerializeField] GameObject hiddenObject;
    [SerializeField] Transform hiddenDoor, bloodValveDoor;
    [SerializeField] MeshRenderer pumpLight;
    [SerializeField] CameraNode pumpNode;
    [SerializeField] GameObject pumpNode2;
    /// <summary>
    /// Resting local position of the back plate (child 0), around which Update jitters it while the
    /// puzzle runs.
    /// </summary>
    Vector3 backPlatePosition;
    [SerializeField] SetFillAmount blood;
    [SerializeField] Vector3 pumpStartPosition, pumpEndPosition;
    int sequenceIndex = 0;
    List<List<int>> sequencesA = new List<List<int>>();
    List<List<int>> sequencesB = new List<List<int>>();
    List<int> sequenceEnd = new List<int>()
        { 1, 2, 3, 7 };
    int currentCorrect;
    bool endGame = false;
    bool ready = false;
    bool completed = false;

    /// <summary>
    /// Final offset of a hint scroll that is still in progress, or zero once the scroll has
    /// finished; RollOff uses it to finish an interrupted scroll.
    /// </summary>
    Vector2 endTargetValue;

    /// <summary>
    /// Time of the last start or correct pump; Update measures the 12-second limit and the pointer
    /// angle from it.
    /// </summary>
    float timeSinceStarted;
    [SerializeField] MeshRenderer paper;
    [SerializeField] GameObject bloodFX;
    AudioSource myAudio;
    [SerializeField] SimpleAudioEvent doorsOpen, rumbleBlood, goodPump, failPump, scrollPaper, moveForward, futurePump;
    /// <summary>
    /// Pending MovePumpLittle coroutine, kept so that a new button press can cancel the previous
    /// nudge.
    /// </summary>
    Coroutine moveSlightly;
    bool showing = false;
    bool openingDoors = false;

    private void Awake()
    {
        instance = this;
    }
    public override void Initialize()
    {
        base.Initialize();
        // Replays the loaders for every completed step in order, so a saved step of 2 runs
        // LoadStep1 and then LoadStep2.
        for (int i = 0; i < CurrentPuzzleStep; i++)
            puzzleStepMethods[i]();
    }
    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // The lists must be filled in this order, because sequenceIndex pairs sequencesA[i] with
        // sequencesB[i].
        sequencesA.Add(sequence1);
        sequencesA.Add(sequence2);
        sequencesA.Add(sequence3);
        sequencesB.Add(sequence1b);
        sequencesB.Add(sequence2b);
        sequencesB.Add(sequence3b);
        base.Start();

        pumpLight.material.EnableKeyword("_EMISSION");
        pumpLight.material.SetColor("_EmissionColor", Color.clear);

        // Filled after base.Start, and read by Initialize by position: index 0 restores the open
        // doors and index 1 restores completion.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
    }
    private void LoadStep1()
    {
        // Restores the state that openDoors ends in, but uses 0.1-second door tweens and no waits.
        pumpNode2.gameObject.SetActive(true);
        float endMove = 0.2161037f;
        leftDoor.DOLocalMoveX(leftDoor.transform.localPosition.x - endMove, 0.1f).SetEase(Ease.InOutQuad);
        rightDoor.DOLocalMoveX(rightDoor.transform.localPosition.x + endMove, 0.1f).SetEase(Ease.InOutQuad);
        CorruptedSoulAnims.instance.DeactivateStandInCorner();
        transform.GetChild(0).DOLocalMoveZ(-0.436f, 1f).SetEase(Ease.OutQuad);
        // Set directly to the tween's destination, because the one-second move has not finished
        // yet when this runs.
        backPlatePosition = new Vector3(transform.GetChild(0).localPosition.x, transform.GetChild(0).localPosition.y, -0.436f);

        ready = true;
        for (int i = 0; i < 8; i++)
            interactables[i].CanBeInteractedWith(true);
        interactables[8].CanBeInteractedWith(true);

        interactables[10].enabled = false;
        // Leaves the lever disabled and in its pulled pose, so it cannot be used again.
        interactables[10].transform.localEulerAngles = new Vector3(-65, 0f, 0f);

        pumpNode.GetComponent<CameraNode>().ReactivateCollider = false;
        pumpNode.GetComponent<BoxCollider>().enabled = false;
        pumpNode.GetComponent<ZoomInteractable>().enabled = false;
    }
    private void LoadStep2()
    {
        StainedGlassPuzzle.instance.LightDoor(1);
        completed = true;
        blood.SetFill(0f);
        bloodFX.SetActive(true);
        pumpLight.material.SetColor("_EmissionColor", Color.clear);
    }
    IEnumerator ShowNewHint(int index)
    {
        // A hint that is still displayed is rolled off first, so only one region is ever visible.
        if (showing)
            yield return StartCoroutine(RollOff());
        scrollPaper.Play(paper.GetComponent<AudioSource>());
        Vector2 startOffset = Vector2.zero;
        // The texture is read as two columns of four rows: indices 0–3 use x 0.6449 and 4–7 use x
        // 0. For example, index 6 gives (0, 0.515).
        if (index < 4)
            startOffset = new Vector2(0.6449f, 0.015f + index * 0.25f);
        else
            startOffset = new Vector2(0f, 0.015f + (index - 4) * 0.25f);

        float amount3 = 0f;
        float targetValue = 0.12f;
        endTargetValue = startOffset + new Vector2(0f, targetValue);
        // Scrolls 0.12 of texture height at half a unit per second, which takes about 0.24
        // seconds.
        while (amount3 < targetValue)
        {
            paper.material.mainTextureOffset = startOffset + new Vector2(0f, amount3);
            amount3 += Time.deltaTime / 2;
            yield return null;
        }
        paper.material.mainTextureOffset = startOffset + new Vector2(0f, targetValue);
        endTargetValue = Vector2.zero;
        showing = true;
    }
    IEnumerator RollOff()
    {
        Vector2 startOffset = paper.material.mainTextureOffset;
        float amount3 = 0f;
        float targetValue = 0.12f;
        // If a show was interrupted, it adds the distance left to its target. For example,
        // starting at 0.575 with a target of 0.635, the scroll is 0.18, so the paper ends where a
        // full show followed by a roll-off would end.
        if (endTargetValue != Vector2.zero)
            targetValue += (endTargetValue.y - startOffset.y);
        while (amount3 < targetValue)
        {
            paper.material.mainTextureOffset = startOffset + new Vector2(0f, amount3);
            amount3 += Time.deltaTime / 2;
            yield return null;
        }
        paper.material.mainTextureOffset = startOffset + new Vector2(0f, targetValue);
        showing = false;
        // Re-enables the start switch, which Stop disabled until the paper had finished rolling
        // off.
        interactables[8].CanBeInteractedWith(true);
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // The lever is subscribed in OpenDoor; pulling it saves step 1 and starts the door
        // sequence.
        if (interactable as LeverRotateInteractable != null)
        {
            CurrentPuzzleStep = 1;
            StartCoroutine(openDoors());
        }
        if (IsFinished)
            return;
        if (ready)
            if (!endGame)
            {
                if (interactable as PressButtonInteractable != null)
                {
                    if (started)
                    {
                        // Button presses act like radio buttons: pressing one clears the other
                        // seven, and releasing it clears the selection.
                        if ((interactable as PressButtonInteractable).currentState)
                        {
                            if (moveSlightly != null)
                                StopCoroutine(moveSlightly);
                            moveSlightly = StartCoroutine(MovePumpLittle());
                            selectedIndex = interactables.IndexOf(interactable);
                            for (int i = 0; i < 8;i++)
                            {
                                if (i != selectedIndex)
                                    (interactables[i] as PressButtonInteractable).DetermineButtonState(false);
                            }
                        }
                        else
                            selectedIndex = -1;
                    }
                    else
                    {
                        (interactable as PressButtonInteractable).DetermineButtonState(false);
                        // Before the switch is flipped, a press is undone at once and its sound is
                        // cut off.
                        interactable.GetComponent<AudioSource>().Stop();
                        return;
                    }
                }
                if (interactable as ButtonInteractable != null && started)
                {
                    StartCoroutine(MovePump());
                    // The hint shown came from sequencesB, but the answer is checked against
                    // sequencesA at the same step.
                    if (sequencesA[sequenceIndex][currentIndex] == selectedIndex)
                    {
                        // The clip is chosen by step, so goodPump needs at least eight clips.
                        interactable.GetComponent<AudioSource>().PlayOneShot(goodPump.clips[currentIndex]);
                        timeSinceStarted = Time.timeSinceLevelLoad;
                        pointer.transform.DOLocalRotate(new Vector3(0, 0f, -90), 0.2f).SetEase(Ease.OutCirc);
                        currentIndex++;
                        // The fill drops in eighths; for example, after three correct pumps it is
                        // 1 − 3/8 = 0.625.
                        blood.SetFill(1f - (currentIndex / 8f));
                        selectedIndex = -1;
                        if (currentIndex < 8)
                            StartCoroutine(ShowNewHint(sequencesB[sequenceIndex][currentIndex]));
                        else
                            CompletePuzzle();
                    }
                    else
                    {
                        failPump.Play(interactable.GetComponent<AudioSource>());
                        Stop();
                    }
                }
                if (interactable as FlickSwitchInteractable != null)
                {
                    if (!started)
                    {
                        myAudio.loop = true;
                        rumbleBlood.Play(myAudio);
                        pumpLight.material.color = Color.white * 1.5f;
                        pumpLight.material.SetColor("_EmissionColor", Color.white * 8f);
                        started = true;
                        timeSinceStarted = Time.timeSinceLevelLoad;
                        pointer.transform.DOLocalRotate(new Vector3(0, 0f, -90), 0.2f).SetEase(Ease.OutCirc);
                        // The integer overload excludes the upper bound, so the result is 0, 1 or
                        // 2.
                        sequenceIndex = Random.Range(0, 3);
                        // currentIndex is 0 here because Stop resets it, so the first hint of the
                        // chosen pair is shown.
                        StartCoroutine(ShowNewHint(sequencesB[sequenceIndex][currentIndex]));
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
    }
    IEnumerator LightUpMomentarily(GameObject button)
    {
        button.GetComponent<MeshRenderer>().material.color = Color.white * 1.5f;
        yield return new WaitForSeconds(0.5f);
        button.GetComponent<MeshRenderer>().material.color = Color.white;
    }
    private void Update()
    {
        if (started)
        {
            // Shakes the back plate by up to 0.0003 units around its resting position on every
            // frame.
            transform.GetChild(0).localPosition = backPlatePosition + Random.onUnitSphere * 0.0003f;
            if (Time.timeSinceLevelLoad - timeSinceStarted < 12f)
            {
                // At 15 degrees per second the pointer sweeps from -90 to 90 in the 12 seconds
                // before the timeout.
                pointer.transform.localEulerAngles = new Vector3(0f, 0f, -90 + (Time.timeSinceLevelLoad - timeSinceStarted) * 15f);
            }
            else
            {
                Stop();
            }
        }
    }
    void Stop()
    {
        // The switch stays off until RollOff re-enables it, so the puzzle cannot restart while the
        // paper is still moving.
        interactables[8].CanBeInteractedWith(false);
        myAudio.Stop();
        StartCoroutine(RollOff());
        // Completion sets completed before calling Stop, so a successful finish skips the red
        // failure flash.
        if (!completed)
            StartCoroutine(LightPump(new Color(10f, 0f, 0f)));
        blood.SetFill(1f);
        selectedIndex = -1;
        currentIndex = 0;
        for (int i = 0; i < 8; i++)
            (interactables[i] as PressButtonInteractable).DetermineButtonState(false);
        // Returns the pointer to 90, the same angle as an expired timer.
        pointer.transform.DOLocalRotate(new Vector3(0, 0f, 90), 0.2f).SetEase(Ease.OutCirc);
        started = false;
        (interactables[8] as FlickSwitchInteractable).SetState(false, true);
    }
    IEnumerator LightPump(Color targetColor)
    {
        // Three flashes of 0.2 seconds on and 0.1 seconds off, about 0.9 seconds in all.
        // Afterwards the light is restored to white or cleared, depending on whether a new run
        // started in the meantime.
        for(int i = 0;i < 3;i++)
        {
            pumpLight.material.SetColor("_EmissionColor", targetColor);
            yield return new WaitForSeconds(0.2f);
            pumpLight.material.SetColor("_EmissionColor", Color.clear);
            yield return new WaitForSeconds(0.1f);
        }
        if (started)
        {
            pumpLight.material.SetColor("_EmissionColor", Color.white * 8f);
        }
        else
        {
            pumpLight.material.SetColor("_EmissionColor", Color.clear);
        }
    }
    IEnumerator MovePump()
    {
        // Kills any running pump tween, including a pending nudge, so the plunge always starts
        // from a clean pose.
        pump.DOKill();
        pump.localEulerAngles = Vector3.zero;
        pump.DOLocalMove(pumpEndPosition, 0.2f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);
        pump.DOLocalMove(pumpStartPosition, 0.5f).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(0.5f);
    }
    IEnumerator MovePumpLittle()
    {
        // The delay lets MovePump's 0.7-second plunge and return finish before the small nudge
        // runs.
        yield return new WaitForSeconds(0.7f);
        pump.DOKill();
        pump.DOLocalJump(pumpStartPosition, -0.007f, 1, 0.4f);
    }
    void CompletePuzzle()
    {
        // Plays on the second AudioSource on this object, so at least two must be attached.
        futurePump.Play(GetComponents<AudioSource>()[1]);
        CurrentPuzzleStep = 2;
        StainedGlassPuzzle.instance.LightDoor(1);
        completed = true;
        CameraManager.instance.MoveToBaseNode(false);
        // Stop refills the blood to 1, so the fill is set to 0 afterwards to show the drained
        // pump.
        Stop();
        blood.SetFill(0f);
        StartCoroutine(ShowBloodSequence());
        pumpLight.material.SetColor("_EmissionColor", Color.clear);
    }
    IEnumerator ShowBloodSequence()
    {
        CameraShake.instance.TraumaOverTime(0.6f, 0.1f, 6f);
        yield return new WaitForSeconds(2f);
        bloodFX.SetActive(true);
    }
    public void OpenDoor()
    {
        bloodValveDoor.DOLocalRotate(new Vector3(-105f, 0f, 0f), 0.5f).SetEase(Ease.OutBounce);
        // The lever is only activated and subscribed while the doors have not yet been opened.
        if (CurrentPuzzleStep < 1)
        {
            interactables[10].enabled = true;
            interactables[10].onInteractableComplete += InteractableCompleted;
        }
    }
    IEnumerator openDoors()
    {
        // The guard lets the lever trigger this sequence only once.
        if (!openingDoors)
        {
            FindObjectOfType<PeekholeUnlockPuzzle>().Peekhole4Unlocked();
            openingDoors = true;
            pumpLight.transform.parent.GetComponent<Outline>().dynamicOutline = true;
            CameraManager.instance.SetCameraNode(pumpNode);
            pumpNode.GetComponent<CameraNode>().ReactivateCollider = false;
            pumpNode.GetComponent<BoxCollider>().enabled = false;
            pumpNode.GetComponent<ZoomInteractable>().enabled = false;
            pumpNode2.gameObject.SetActive(true);
            // The waits match the tween lengths: 4 seconds for the doors and 1 second for the back
            // plate move.
            yield return new WaitForSeconds(1.5f);
            doorsOpen.Play(myAudio);
            
            float endMove = 0.2161037f;
            leftDoor.DOLocalMoveX(leftDoor.transform.localPosition.x - endMove, 4f).SetEase(Ease.InOutQuad);
            rightDoor.DOLocalMoveX(rightDoor.transform.localPosition.x + endMove, 4f).SetEase(Ease.InOutQuad);
            yield return new WaitForSeconds(4f);
            moveForward.Play(myAudio);
            CorruptedSoulAnims.instance.DeactivateStandInCorner();
            transform.GetChild(0).DOLocalMoveZ(-0.436f, 1f).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(1f);
            // Read only after the move has finished, so the jitter in Update centres on the final
            // position.
            backPlatePosition = transform.GetChild(0).localPosition;
            ready = true;
            for (int i = 0; i < 8; i++)
                interactables[i].CanBeInteractedWith(true);
            interactables[8].CanBeInteractedWith(true);
        }
    }
    public void Reactivate()
    {
       
    }
    private IEnumerator OpenDiamondDoor()
    {
        hiddenObject.SetActive(true);
        hiddenObject.GetComponent<PickUpInteractable>().enabled = true;
        // Lowers the hidden door at one sixth of a unit per second until its y reaches -0.1453.
        while (hiddenDoor.localPosition.y > -0.1453f)
        {
            hiddenDoor.localPosition -= Vector3.up * Time.deltaTime / 6;
            yield return null;
        }
    }
}
