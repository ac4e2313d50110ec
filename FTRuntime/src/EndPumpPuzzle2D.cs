/*
 * Runs an eight-step pump sequence puzzle and then the blood-jug stage that follows it.
 * Interactable 0 is the power switch, interactable 1 is the plunger, and interactables 2 to 9 are
 * eight selectable buttons. While running, each plunger press must match the next entry of one B
 * sequence, which is picked from the first press. Each correct press restarts a 12-second gauge
 * and raises the blood level; eight correct presses complete the puzzle. CurrentPuzzleStep moves
 * from 1 (doors open) to 2 (zoomed out, jug active) to 3 (jug emptied), and Initialize replays
 * LoadStep1 to LoadStep3 to rebuild that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FTRuntime;

public class EndPumpPuzzle2D : PuzzleBase
{
    #region Variables

    /// <summary>
    /// The A and B lists are paired by position: the B list at sequenceIndex gives the button order
    /// the plunger checks, and the A list at the same index picks the hint sprite shown after each
    /// correct press.
    /// </summary>
    private List<int> sequence1 = new List<int>() { 1, 5, 2, 3, 0, 6, 7, 4 };
    private List<int> sequence2 = new List<int>() { 2, 3, 0, 4, 7, 6, 1, 5 };
    private List<int> sequence3 = new List<int>() { 3, 4, 1, 2, 0, 5, 7, 6 };

    private List<int> sequence1b = new List<int>() { 3, 0, 2, 7, 6, 4, 5, 1 };
    private List<int> sequence2b = new List<int>() { 7, 4, 5, 1, 2, 0, 6, 3 };
    private List<int> sequence3b = new List<int>() { 5, 0, 2, 1, 4, 6, 5, 3 };

    /// <summary>
    /// True only while the pump is running; it gates button selection, the gauge timeout in Update
    /// and the shake loops.
    /// </summary>
    private bool started;
    /// <summary>
    /// The button chosen last, 0 to 7 (interactable index minus 2); -1 means none and never equals
    /// a sequence entry, so a press with nothing selected fails.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Count of correct presses in the current run (0 to 8), and also the position checked in the
    /// chosen B sequence.
    /// </summary>
    private int currentIndex;

    [SerializeField] private List<Sprite> hintSprites;
    [SerializeField] private SpriteRenderer hintRenderer;

    [SerializeField] private Transform pointer;
    [SerializeField] private Transform pump;

    [SerializeField] private GameObject pumpLightGood;
    [SerializeField] private GameObject pumpLightBad;

    private Vector3 backPlatePosition;
    [SerializeField] private Vector3 pumpStartPosition;
    [SerializeField] private Vector3 pumpEndPosition;

    [SerializeField] private Transform blood;
    [SerializeField] private Transform bloodDarker;

    [SerializeField] private Camera2DView backView;
    [SerializeField] private SpriteRenderer bloodRenderer;
    [SerializeField] private SpriteRenderer bloodRendererLine;

    [SerializeField] private Transform topDoor;
    [SerializeField] private Transform botDoor;

    [SerializeField] private ChangeCameraView2D currentView;

    [SerializeField] private Transform pumpHintMask;
    private Vector3 startPositionMask;

    [SerializeField] private Transform shakeHolderMachine;
    [SerializeField] private Transform shakeHolderPipe;

    [SerializeField] private SwfClipController pipe;
    [SerializeField] private Sprite beeSprite;

    private Vector3 startPosMachine;
    private Vector3 startPosPipe;
    private Vector3 startPosBlood;

    private int sequenceIndex = 0;
    private List<List<int>> sequencesA = new List<List<int>>();
    private List<List<int>> sequencesB = new List<List<int>>();
    private List<int> sequenceEnd = new List<int>() { 1, 2, 3, 7 };
    private int currentCorrect = 0;

    private bool endGame;
    private bool ready;
    private bool completed;

    private Vector2 endTargetValue;

    private float timeSinceStarted;

    [SerializeField] private SimpleAudioEvent powerSwitch;
    [SerializeField] private SimpleAudioEvent plungerPress;
    [SerializeField] private SimpleAudioEvent plungerFail;
    [SerializeField] private SimpleAudioEvent pressureDrop;
    [SerializeField] private SimpleAudioEvent plungerRumble;
    [SerializeField] private SimpleAudioEvent bloodJugFill;
    [SerializeField] private SimpleAudioEvent bloodJugEmpty;
    [SerializeField] private AudioSource pressureAudio;
    [SerializeField] private SimpleAudioEvent hatchOpen;
    [SerializeField] private AudioSource hatchSource;
    private AudioSource myAudio;
    /// <summary>
    /// Update eases the blood transform toward this height every frame.
    /// </summary>
    private float bloodYtarget;

    private int idVersion;
    #endregion

    #region PublicMethods

    /// <summary>
    /// Replays the saved progress: with CurrentPuzzleStep 2, LoadStep1 and then LoadStep2 run, in
    /// that order.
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
    /// Set once the zoom-out stage has begun; OnZoomOut checks it so it runs only once.
    /// </summary>
    private bool zoomedOut = false;

    /// <summary>
    /// Skipped from step 2 on because OnZoomOut moves the doors back by the same 0.4, so their net
    /// offset is zero.
    /// </summary>
    private void LoadStep1()
    {
        if (CurrentPuzzleStep < 2)
        {
            topDoor.DOLocalMoveY(topDoor.transform.localPosition.y - 0.4f, 1f);
            botDoor.DOLocalMoveY(botDoor.transform.localPosition.y + 0.4f, 1f);
        }
    }

    /// <summary>
    /// Rebuilds the jug state of OnZoomOut without the camera move, door move or hatch and drip
    /// sounds.
    /// </summary>
    private void LoadStep2()
    {
        zoomedOut = true;

        bloodJugFill.Play(bloodRenderer.GetComponent<AudioSource>(), 0f);
        currentView.enabled = false;
        bloodRenderer.transform.DOLocalMoveY(-6.963f, 1);
        bloodRenderer.transform.parent.GetComponent<Animator>().enabled = true;
        bloodRendererLine.enabled = true;
        bloodRendererLine.transform.DOScaleX(0, 1);
        bloodRenderer.GetComponent<ButtonInteractable>().enabled = true;
        bloodRenderer.GetComponent<ButtonInteractable>().onInteractableComplete += BloodDone;
    }

    /// <summary>
    /// Removes the jug listener added by LoadStep2, then applies the same emptied-jug end state
    /// that BloodDone and SmallDelay reach.
    /// </summary>
    private void LoadStep3()
    {
        bloodRenderer.GetComponent<ButtonInteractable>().onInteractableComplete -= BloodDone;

        bloodRenderer.GetComponent<ButtonInteractable>().enabled = false;

        bloodRenderer.transform.DOLocalMoveY(-7.911f, 1);

        pipe.enabled = true;
        pipe.OnStopPlayingEvent += SetToFirstFrame;

        bloodRenderer.transform.parent.GetComponent<Animator>().enabled = false;

        bloodRenderer.transform.parent.GetChild(2).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(3).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(4).gameObject.SetActive(false);
    }

    #endregion

    /// <summary>
    /// The step list is filled before base.Start, because Initialize indexes it by
    /// CurrentPuzzleStep.
    /// </summary>
    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();

        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

        myAudio = transform.GetChild(0).GetComponent<AudioSource>();

        startPosMachine = shakeHolderMachine.localPosition;
        startPosPipe = shakeHolderPipe.localPosition;

        startPosBlood = blood.localPosition;

        sequencesA.Add(sequence1);
        sequencesA.Add(sequence2);
        sequencesA.Add(sequence3);

        sequencesB.Add(sequence1b);
        sequencesB.Add(sequence2b);
        sequencesB.Add(sequence3b);

        if (GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        // idVersion stays 0 when no GameTokenManager exists, so hint sprite 1 is then replaced by
        // beeSprite as well.
        if (idVersion == 0)
            hintSprites[1] = beeSprite;

        base.Start();

        bloodYtarget = blood.localPosition.y;

        startPositionMask = pumpHintMask.localPosition;
    }

    private IEnumerator ShowNewHint(int index)
    {
        yield return null;
    }

    /// <summary>
    /// Moves the doors by the same amounts as LoadStep1, so a replayed step 1 matches a live
    /// activation.
    /// </summary>
    public void Activate()
    {
        CurrentPuzzleStep = 1;

        topDoor.DOLocalMoveY(topDoor.transform.localPosition.y - 0.4f, 1f);
        botDoor.DOLocalMoveY(botDoor.transform.localPosition.y + 0.4f, 1f);

        hatchSource.loop = false;
        hatchOpen.Play(hatchSource, 0f);
    }

    /// <summary>
    /// Interactables are told apart by their index in the list: 0 is the switch, 1 is the plunger,
    /// and any other index is treated as a button.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactables.IndexOf(interactable) == 0)
        {
            // After completion, pressing the switch or plunger triggers the zoom-out at once
            // instead of waiting for the timer.
            if (!zoomedOut && readyToZoomOut)
            {
                OnZoomOut();
            }
            else
            if (!started)
            {
                myAudio.loop = true;

                plungerRumble.Play(myAudio,0f);

                pressureDrop.Play(pressureAudio, 0f);

                powerSwitch.Play(interactable.GetComponent<AudioSource>(), 0f);

                // Flipping the switch parent's Y scale shows the switch as on; Stop sets it back
                // to one.
                interactables[0].transform.parent.localScale = new Vector3(1, -1, 1);

                pumpLightGood.SetActive(true);

                started = true;

                timeSinceStarted = Time.timeSinceLevelLoad;

                pointer.DOKill();
                pointer.DOLocalRotate(new Vector3(0, 0, -50), 0.05f).SetEase(Ease.OutCirc);
                hintRenderer.enabled = true;
                hintRenderer.sprite = null;

                StartCoroutine(ShakeObject(startPosMachine, shakeHolderMachine));
                StartCoroutine(ShakeObject(startPosPipe, shakeHolderPipe));
            }
            else
            {
                Stop();
            }

            return;
        }

        if (interactables.IndexOf(interactable) == 1)
        {
            if (!zoomedOut && readyToZoomOut)
            {
                OnZoomOut();
            }
            else
            {
                if (!started)
                    return;

                StartCoroutine(MovePump());

                // Only the first press chooses the sequence. A selection of 7 matches
                // sequencesB[1][0], so sequenceIndex becomes 1 and the next press must be 4. If no
                // first entry matches, the old sequenceIndex stays and the check below fails.
                if (currentIndex == 0)
                {
                    if (sequencesB[0][0] == selectedIndex)
                    {
                        sequenceIndex = 0;
                    }

                    if (sequencesB[1][0] == selectedIndex)
                    {
                        sequenceIndex = 1;
                    }

                    if (sequencesB[2][0] == selectedIndex)
                    {
                        sequenceIndex = 2;
                    }
                }

                // A correct press resets the gauge and clears the button highlight, while a wrong
                // one stops the pump and the whole run starts over.
                if (currentIndex < 8 && sequencesB[sequenceIndex][currentIndex] == selectedIndex)
                {

                    if (moveSlightly != null)
                    {
                        StopCoroutine(moveSlightly);
                    }

                    pressureDrop.Play(pressureAudio, 0f);

                    // The plunger clip is chosen by step, so plungerPress needs at least eight
                    // clips.
                    interactable.GetComponent<AudioSource>().PlayOneShot(plungerPress.clips[currentIndex]);

                    timeSinceStarted = Time.timeSinceLevelLoad;

                    pointer.DOKill();
                    pointer.DOLocalRotate(new Vector3(0, 0, -50), 0.2f).SetEase(Ease.OutCirc);

                    for (int i = 2; i < 10; i++)
                    {
                        interactables[i].GetComponent<SpriteRenderer>().color = Color.white;
                    }

                    currentIndex++;

                    // Each correct step raises the blood by 0.085375, so after three presses the
                    // target is startPosBlood.y + 0.256125.
                    bloodYtarget = startPosBlood.y + 0.085375f * currentIndex;

                    // The mask is reset before DelayHint restarts, so each hint reveal starts from
                    // the same place.
                    pumpHintMask.transform.localPosition = startPositionMask;

                    if (showingHint != null)
                    {
                        StopCoroutine(showingHint);
                    }

                    showingHint = StartCoroutine(DelayHint());

                    // Uses the step just completed: the first correct press on sequence 0 gives
                    // currentIndex 1 and sprite hintSprites[sequencesA[0][0]], which is
                    // hintSprites[1].
                    if (currentIndex < 8)
                    {
                        hintRenderer.sprite = hintSprites[sequencesA[sequenceIndex][currentIndex - 1]];
                    }
                    else
                    {
                        hintRenderer.sprite = hintSprites[sequencesA[sequenceIndex][currentIndex - 1]];
                        CompletePuzzle();
                    }
                }
                else
                {
                    plungerFail.Play(interactable.GetComponent<AudioSource>(), 0f);
                    Stop();
                }
            }
        }
        else
        {
            if (started)
            {
                if (moveSlightly != null)
                {
                    StopCoroutine(moveSlightly);
                }

                // After 0.7 s the pump gives a small hop, unless a plunger press stops it first.
                moveSlightly = StartCoroutine(MovePumpLittle());

                // Interactables 2 to 9 map to buttons 0 to 7; the chosen button turns grey and the
                // rest turn white.
                selectedIndex = interactables.IndexOf(interactable) - 2;

                for (int i = 2; i < 10; i++)
                {
                    if (i != selectedIndex + 2)
                    {
                        interactables[i].GetComponent<SpriteRenderer>().color = Color.white;
                    }
                    else
                    {
                        interactables[i].GetComponent<SpriteRenderer>().color = Color.grey;
                    }
                }
            }
            else
            {
                for (int i = 2; i < 10; i++)
                {
                    interactables[i].GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
        }
        
    }
    private bool showing;
    private Coroutine showingHint;

    /// <summary>
    /// Slides the hint mask in eight 0.05 s steps from its start to local Y -0.347, because the
    /// offset is -0.347 minus the start Y; this takes 0.4 s in all.
    /// </summary>
    private IEnumerator DelayHint()
    {
        float startPos = -0.347f - startPositionMask.y;

        for (int i = 1; i < 9; i++)
        {
            yield return new WaitForSeconds(0.05f);

            pumpHintMask.transform.localPosition = startPositionMask + startPos * ((float)i / 8f) * Vector3.up;
        }
    }

    private void Update()
    {
        // Covers 12 × deltaTime of the remaining gap each frame, so the blood approaches the
        // target smoothly without overshooting at normal frame rates.
        blood.transform.localPosition = new Vector3(blood.transform.localPosition.x, blood.transform.localPosition.y + (bloodYtarget - blood.transform.localPosition.y) * Time.deltaTime * 12f, 0);

        if (started)
        {
            if (Time.timeSinceLevelLoad - timeSinceStarted < 12f)
            {
                // Sweeps the pointer from -50 to +50 degrees over 12 s since the last correct
                // press; at 6 s it points at 0.
                pointer.transform.localEulerAngles = new Vector3(0, 0, -50f + ((Time.timeSinceLevelLoad - timeSinceStarted) * 100 / 12f));
            }
            else
            {
                // Letting the gauge run out counts as a failed press.
                plungerFail.Play(interactables[1].GetComponent<AudioSource>(), 0f);
                Stop();
            }
        }
    }

    /// <summary>
    /// Resets the run to zero progress, turns off the good light and shows the bad light for 0.2 s.
    /// </summary>
    private void Stop()
    {
        plungerRumble.Stop();
        pressureAudio.Stop();

        powerSwitch.Play(interactables[0].GetComponent<AudioSource>(), 0f);

        bloodYtarget = startPosBlood.y;

        currentIndex = 0;
        selectedIndex = -1;

        interactables[0].transform.parent.localScale = Vector3.one;

        started = false;

        pumpLightGood.SetActive(false);
        pumpLightBad.SetActive(true);

        pointer.DOKill();
        pointer.DOLocalRotate(new Vector3(0, 0, 50), 0.2f).SetEase(Ease.OutCirc);

        for (int i = 2; i < 10; i++)
        {
            interactables[i].GetComponent<SpriteRenderer>().color = Color.white;
        }

        hintRenderer.sprite = null;

        StartCoroutine(TurnOffLight());
    }

    /// <summary>
    /// Jitters the object within 0.002 units at random 0.02 to 0.04 s intervals until started is
    /// cleared, then puts it back at the position it was given.
    /// </summary>
    private IEnumerator ShakeObject(Vector3 startPos, Transform objectToShake)
    {
        while (started)
        {
            objectToShake.localPosition = startPos + (Vector3)UnityEngine.Random.insideUnitCircle * 0.002f;

            float x = Random.Range(0.02f, 0.04f);
            yield return new WaitForSeconds(x);
        }

        objectToShake.localPosition = startPos;
    }

    private IEnumerator TurnOffLight()
    {
        yield return new WaitForSeconds(0.2f);
        pumpLightBad.SetActive(false);
    }

    /// <summary>
    /// Jumps straight to step 3 with the same end state as LoadStep3, and also silences the jug
    /// line audio.
    /// </summary>
    public void FinishBlood()
    {
        CurrentPuzzleStep = 3;

        bloodRenderer.GetComponent<ButtonInteractable>().onInteractableComplete -= BloodDone;

        bloodRenderer.GetComponent<ButtonInteractable>().enabled = false;

        bloodRenderer.transform.DOLocalMoveY(-7.911f, 1);

        bloodRendererLine.GetComponent<AudioSource>().Stop();

        pipe.enabled = true;
        pipe.OnStopPlayingEvent += SetToFirstFrame;

        bloodRenderer.transform.parent.GetComponent<Animator>().enabled = false;

        bloodRenderer.transform.parent.GetChild(2).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(3).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(4).gameObject.SetActive(false);
    }

    /// <summary>
    /// The parameter named blood is the jug interactable, not the blood Transform field, so the
    /// line that disables it affects the jug button.
    /// </summary>
    private void BloodDone(bool done, InteractableBase blood)
    {

        bloodRendererLine.GetComponent<AudioSource>().Stop();
        CurrentPuzzleStep = 3;

        bloodJugEmpty.Play(bloodRenderer.GetComponent<AudioSource>(), 0f);

        bloodRenderer.GetComponent<ButtonInteractable>().onInteractableComplete -= BloodDone;

        blood.enabled = false;

        bloodRenderer.transform.DOLocalMoveY(-7.911f, 1);

        pipe.enabled = true;

        // The drip cleanup in SmallDelay waits until the player next changes the camera view.
        CameraManager2D.instance.onViewChanged += TurnedAway;

        pipe.GetComponent<AudioSource>().Play();
        pipe.OnStopPlayingEvent += SetToFirstFrame;
    }

    /// <summary>
    /// Rewinds the pipe clip and disables its controller after each playback, so the pipe rests on
    /// its first frame.
    /// </summary>
    private void SetToFirstFrame(SwfClipController controller)
    {
        pipe.clip.ToBeginFrame();
        pipe.enabled = false;
    }

    /// <summary>
    /// Unsubscribes first so the cleanup runs only for the first view change.
    /// </summary>
    private void TurnedAway(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= TurnedAway;

        StartCoroutine(SmallDelay());
    }

    private IEnumerator SmallDelay()
    {
        yield return new WaitForSeconds(0.2f);
        FindObjectOfType<BloodDripSound>().StopAudio();

        bloodRenderer.transform.parent.GetComponent<Animator>().enabled = false;

        bloodRenderer.transform.parent.GetChild(2).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(3).gameObject.SetActive(false);
        bloodRenderer.transform.parent.GetChild(4).gameObject.SetActive(false);
    }

    /// <summary>
    /// Cancels any pending small hop and running pump tweens, then presses to pumpEndPosition in
    /// 0.2 s and bounces back to the start in 0.5 s.
    /// </summary>
    private IEnumerator MovePump()
    {
        if (moveSlightly != null)
        {
            StopCoroutine(moveSlightly);
        }

        pump.DOKill();

        pump.localEulerAngles = Vector3.zero;
        pump.DOLocalMove(pumpEndPosition, 0.2f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);
        pump.DOLocalMove(pumpStartPosition, 0.5f).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(0.5f);
    }

    private Coroutine moveSlightly;

    /// <summary>
    /// DOKill comes after the wait, so a press within 0.7 s can still cancel this coroutine before
    /// it touches the pump.
    /// </summary>
    private IEnumerator MovePumpLittle()
    {
        yield return new WaitForSeconds(0.7f);

        pump.DOKill();

        pump.DOLocalJump(pumpStartPosition, -0.007f, 1, 0.6f).SetEase(Ease.OutBack);
    }

    #region Finishing

    private bool endExecuted;

    /// <summary>
    /// Clearing started stops the gauge timeout and ends the shake loops. The zoom-out then comes
    /// from whichever happens first: the 4 s timer, a camera view change, or a switch or plunger
    /// press.
    /// </summary>
    private void CompletePuzzle()
    {
        plungerRumble.Stop();
        myAudio.DOFade(0, 0.75f);

        FindObjectOfType<SoulMachinePuzzle>().BloodDone();

        readyToZoomOut = true;

        started = false;

        StartCoroutine(WaitTillZoomOut());

        CameraManager2D.instance.onViewChanged += CheckDone;
    }

    /// <summary>
    /// The listener removes itself, so only the first view change after completion is handled.
    /// </summary>
    private void CheckDone(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= CheckDone;

        if (!zoomedOut && readyToZoomOut)
        {
            OnZoomOut();
        }
    }

    private bool readyToZoomOut;

    /// <summary>
    /// The zoomedOut check in OnZoomOut keeps this call harmless if the zoom-out has already
    /// happened.
    /// </summary>
    private IEnumerator WaitTillZoomOut()
    {
        yield return new WaitForSeconds(4);

        OnZoomOut();
    }

    /// <summary>
    /// Enters step 2: it moves the camera to the back view if needed, closes the doors with the
    /// reverse of the Activate offsets, and brings the jug down with its line shrinking over 1 s.
    /// It then waits for the jug's interaction, which calls BloodDone.
    /// </summary>
    private void OnZoomOut()
    {
        if (zoomedOut)
            return;

        CurrentPuzzleStep = 2;

        zoomedOut = true;

        if (CameraManager2D.instance.currentNode != backView)
        {
            CameraManager2D.instance.SetCameraNode(backView, E_ViewDirection.Back, true);
        }

        bloodJugFill.Play(bloodRenderer.GetComponent<AudioSource>(), 0f);
        currentView.enabled = false;

        hatchSource.loop = false;
        hatchOpen.Play(hatchSource, 0f);
        topDoor.DOLocalMoveY(topDoor.transform.localPosition.y + 0.4f, 1f);
        botDoor.DOLocalMoveY(botDoor.transform.localPosition.y - 0.4f, 1f);

        bloodRenderer.transform.DOLocalMoveY(-6.963f, 1);
        bloodRenderer.transform.parent.GetComponent<Animator>().enabled = true;
        FindObjectOfType<BloodDripSound>().PlayBloodSound();

        bloodRendererLine.enabled = true;
        bloodRendererLine.transform.DOScaleX(0, 1);
        bloodRendererLine.GetComponent<AudioSource>().Play();

        bloodRenderer.GetComponent<ButtonInteractable>().enabled = true;
        bloodRenderer.GetComponent<ButtonInteractable>().onInteractableComplete += BloodDone;
    }

    #endregion
}
