/*
 * Runs an eight-step machine puzzle in which one main button (interactables[0]) alternates with
 * three section buttons (interactables[1] to [3]), and the external calls ToothDone, FleshDone and
 * BloodDone open each section in turn. The index field records which section is live.
 * InteractableCompleted branches on index and on which button fired to set CurrentPuzzleStep,
 * start or stop the blink coroutines, spin the gauge pointers and launch the skeleton, flesh or
 * blood reveal coroutines. The LoadStepN methods rebuild the same visible state without player
 * input, and Initialize replays them in order up to the saved step. Camera view changes drive the
 * tutorial hints and the delayed slang animations.
 */
using DG.Tweening;
using FTRuntime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress lives in two places that must stay in step: CurrentPuzzleStep from the base class,
/// which Initialize uses for replay, and the local index, which decides what a main-button press
/// does. Each public "Done" method and each index branch updates both.
/// </summary>
public class SoulMachinePuzzle : PuzzleBase
{
    /// <summary>
    /// These are the main-button lights. BlinkLights toggles them on a one-second cycle, and every
    /// path that stops that coroutine also forces both lights off so they don't freeze in the lit
    /// phase.
    /// </summary>
    [SerializeField] private GameObject blinkLightSmall;
    [SerializeField] private GameObject blinkLightBig;

    /// <summary>
    /// These are the gauge hands. Each transition spins them with RotateMode.FastBeyond360, so a
    /// target such as 810 degrees makes two full turns and stops at 90 degrees rather than taking
    /// the shortest route.
    /// </summary>
    [SerializeField] private Transform pointerBlack;
    [SerializeField] private Transform pointerWhite;
    [SerializeField] private Transform pointerRed;

    /// <summary>
    /// These mirror hands get the same target angles as the main hands but use DOTween's default
    /// rotate mode, which normalises the angle. With 810 they go straight to 90 degrees, usually in
    /// a shorter duration than the main hands.
    /// </summary>
    [SerializeField] private Transform pointerCopyBlack;
    [SerializeField] private Transform pointerCopyWhite;
    [SerializeField] private Transform pointerCopyRed;

    /// <summary>
    /// Each section (tooth, flesh, blood) has a big and a small light. They blink while that
    /// section waits for its button and turn steady green once it is pressed.
    /// </summary>
    [SerializeField] private GameObject blinkLightTooth;
    [SerializeField] private GameObject blinkLightFlesh;
    [SerializeField] private GameObject blinkLightBlood;

    [SerializeField] private GameObject blinkLightToothSmall;
    [SerializeField] private GameObject blinkLightFleshSmall;
    [SerializeField] private GameObject blinkLightBloodSmall;

    /// <summary>
    /// This is the live section selector: 0 is the first main press, 1 tooth, 2 flesh, 3 blood, 4
    /// the final main press armed, and 5 the final press done. SetFinal checks it against 5, so 5
    /// is terminal.
    /// </summary>
    private int index = 0;

    [SerializeField] private GameObject skeletonSmall;
    [SerializeField] private GameObject skeletonBig;

    /// <summary>
    /// DoBlood indexes entries 0 to 2 of both lists, and other code uses CSBig[0] and CSBig[1] for
    /// audio, so each list needs at least three entries. CSBig[0] and CSBig[1] also need an
    /// AudioSource.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> CSSmall;
    [SerializeField] private List<SpriteRenderer> CSBig;

    [SerializeField] private GameObject fleshSmall;
    [SerializeField] private GameObject fleshBig;

    [SerializeField] private GameObject blood1;
    [SerializeField] private GameObject blood2;
    [SerializeField] private GameObject albertBloodSmall;
    [SerializeField] private GameObject albertBloodBig;

    [SerializeField] private Camera2DView myView;

    /// <summary>
    /// These one-shot sound events are played through the AudioSource on CSBig[0]. addBubbles is
    /// the exception: it goes through CSBig[1] once at start, and through this object's first child
    /// in the repeating loop.
    /// </summary>
    [SerializeField] private SimpleAudioEvent addSoulEvent;
    [SerializeField] private SimpleAudioEvent addBonesEvent;
    [SerializeField] private SimpleAudioEvent addSkinEvent;
    [SerializeField] private SimpleAudioEvent addBloodEvent;
    [SerializeField] private SimpleAudioEvent addBubbles;

    [SerializeField] private SimpleAudioEvent lightBeep;
    /// <summary>
    /// The beep is played on both sources each blink, so it can be heard whichever camera view is
    /// active.
    /// </summary>
    [SerializeField] private AudioSource lightBeepZoomedOut;
    [SerializeField] private AudioSource lightBeepZoomedIn;

    /// <summary>
    /// When the camera switches to bigView, CheckSlangAnimation starts any slang animation whose
    /// flag has been set by ToothDone, FleshDone or BloodDone.
    /// </summary>
    [SerializeField] private Camera2DView bigView;
    [SerializeField] private Animator slangAAnimator;
    [SerializeField] private Animator slangBAnimator;
    [SerializeField] private Animator slangCAnimator;

    /// <summary>
    /// The small flick parts copy the pressed section button. Each moves to local Y -7.114 in 0.1 s
    /// while its big button moves to -7.858 in 0.5 s.
    /// </summary>
    [SerializeField] private Transform smallFlickThingBone;
    [SerializeField] private Transform smallFlickThingFlesh;
    [SerializeField] private Transform smallFlickThingBlood;

    /// <summary>
    /// This part copies the main button's rotation: -90 degrees when the button is armed, 0 when
    /// its press has been handled.
    /// </summary>
    [SerializeField] private Transform smallTurnThing;


    /// <summary>
    /// These flags are set when a section finishes and cleared by the matching Play coroutine
    /// before it waits. Because of that, re-entering bigView cannot start the same animation twice.
    /// </summary>
    private bool canDoSlangA = false;
    private bool canDoSlangB = false;
    private bool canDoSlangC = false;

    /// <summary>
    /// This value comes from GameTokenManager in Start and stays 0 when no manager exists. It picks
    /// between two tables of pointer target angles: 0 selects the first table, and any other value
    /// selects the second.
    /// </summary>
    private int idVersion;


    /// <summary>
    /// After the base setup, this replays step methods 0 to CurrentPuzzleStep-1. A saved step of 3
    /// runs LoadStep1, LoadStep2 and LoadStep3 in that order, rebuilding the state that live play
    /// would have reached.
    /// </summary>
    override public void Initialize() {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; ++i) {
            puzzleStepMethods[i].Invoke();
        }
    }
    /// <summary>
    /// This rebuilds the state reached by Activate, without the sound: the CS sprites are shown,
    /// the main button is armed and the main lights start blinking.
    /// </summary>
    private void LoadStep1() {
        foreach (SpriteRenderer sprite in CSSmall) sprite.enabled = true;
        foreach (SpriteRenderer sprite in CSBig) sprite.enabled = true;

        interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
        // The coroutine is started by its string name because StopCoroutine with a string only
        // stops coroutines that were started that way. The later StopCoroutine("BlinkLights")
        // calls depend on this.
        StartCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);
    }
    /// <summary>
    /// This replays the first main press. Blinking stops, the main button is disarmed and
    /// unsubscribed, and both it and smallTurnThing return to 0 degrees.
    /// </summary>
    private void LoadStep2() {
        StopCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);

        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;

        smallTurnThing.transform.DORotate(Vector3.zero, 0.1f).SetEase(Ease.OutBounce);
        interactables[0].transform.DORotate(Vector3.zero, 0.1f).SetEase(Ease.OutBounce);

        // The pointers only spin if replay stops here or at the next step. With a saved step of 8,
        // 8 < 4 is false, so this is skipped and LoadStep8 sets the final angles.
        if(CurrentPuzzleStep < 4) {
            if (idVersion == 0) {
                // Black and red go to 810 (two turns plus 90 degrees), and white goes to 900 (two
                // turns plus 180). Staggered durations of 2.5, 2.8 and 3.1 s make the hands settle
                // one after another.
                pointerBlack.transform.DORotate(new Vector3(0, 0, 810), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 900), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 810), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                // The mirror hands reach the same final angles, but over 1.5, 1.8 and 2.1 s and
                // without the extra turns.
                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 810), 1.5f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 900), 1.8f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 810), 2.1f).SetEase(Ease.OutCirc);
            }
            else {
                pointerBlack.transform.DORotate(new Vector3(0, 0, 1110), 2.4f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 990), 2.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 870), 1.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1110), 2.4f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 990), 2.1f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 870), 1.8f).SetEase(Ease.OutCirc);
            }
        }

        // The first main press ends the tutorial. The view listener added by ActivateTutorial is
        // removed and both hints are cleared.
        CameraManager2D.instance.onViewChanged -= CheckMyView;
        TutorialManager.instance.DeactivateHint("Soul");
        TutorialManager.instance.DeactivateHint("ZoomSoul");
    }
    /// <summary>
    /// This replays ToothDone without the slang flag: the main button turns to -90, index becomes
    /// 1, the tooth light blinks and button 1 is armed.
    /// </summary>
    private void LoadStep3() {
        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 1;
        StartCoroutine("BlinkToothLight");
        interactables[1].enabled = true; interactables[1].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// This replays the tooth button press and then the main press that follows it. Button 1 is
    /// disabled, its light turns steady green and the skeleton reveal runs.
    /// </summary>
    private void LoadStep4() {
        interactables[1].enabled = false;
        StopCoroutine("BlinkToothLight");
        blinkLightTooth.gameObject.SetActive(true);
        blinkLightToothSmall.gameObject.SetActive(true);
        smallFlickThingBone.DOLocalMoveY(-7.114f, 0.1f);
        interactables[1].transform.DOLocalMoveY(-7.858f, 0.5f);

        // The light itself is set to green at half alpha, and every child sprite is set to green
        // at quarter alpha. Each child must carry a SpriteRenderer.
        blinkLightTooth.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
        blinkLightToothSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

        foreach (Transform child in blinkLightTooth.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }
        foreach (Transform child in blinkLightToothSmall.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }
        interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;

        // DoSkeleton is started directly rather than by name, so it runs to its end and cannot be
        // stopped by a string.
        StartCoroutine(DoSkeleton());


        // From here the main press is replayed. Button 0 is armed above and then disarmed here, so
        // after replay it ends disabled with no handler attached.
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);

        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;

        smallTurnThing.transform.DORotate(Vector3.zero, 0.1f).SetEase(Ease.OutBounce);
        interactables[0].transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);

        // The same replay rule applies here: these angles are only shown if the saved step is 4 or
        // 5. Later steps spin the hands themselves.
        if(CurrentPuzzleStep < 6) {
            if (idVersion == 0) {
                pointerBlack.transform.DORotate(new Vector3(0, 0, 1350), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 1470), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 1350), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1350), 1.5f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1470), 1.8f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1350), 2.1f).SetEase(Ease.OutCirc);
            }
            else {
                pointerBlack.transform.DORotate(new Vector3(0, 0, 960), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 690), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 720), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 960), 1.5f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 690), 1.8f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 720), 2.1f).SetEase(Ease.OutCirc);
            }
        }
    }
    /// <summary>
    /// This replays FleshDone without the slang flag: index becomes 2, the flesh light blinks and
    /// button 2 is armed.
    /// </summary>
    private void LoadStep5() {
        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 2;
        StartCoroutine("BlinkFleshLight");
        interactables[2].enabled = true; interactables[2].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// This replays the flesh button press and the main press after it. DoFlesh swaps the skeleton
    /// for the flesh clips.
    /// </summary>
    private void LoadStep6() {
        interactables[2].enabled = false;
        StopCoroutine("BlinkFleshLight");
        blinkLightFlesh.gameObject.SetActive(true);
        blinkLightFleshSmall.gameObject.SetActive(true);
        smallFlickThingFlesh.DOLocalMoveY(-7.114f, 0.1f);
        interactables[2].transform.DOLocalMoveY(-7.858f, 0.5f);

        blinkLightFlesh.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
        blinkLightFleshSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

        foreach (Transform child in blinkLightFlesh.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }
        foreach (Transform child in blinkLightFleshSmall.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }

        // BlinkLights is stopped here, although it was not started in this method. Live play
        // starts it in the flesh button branch, so the lights end off either way.
        StopCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);

        StartCoroutine(DoFlesh());

        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;

        smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);
        interactables[0].transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);

        // The flesh angles are kept only when the saved step is 6 or 7.
        if(CurrentPuzzleStep < 8) {
            if (idVersion == 0) {
                pointerBlack.transform.DORotate(new Vector3(0, 0, 1290), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 1380), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 1320), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1290), 1.5f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1380), 1.8f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1320), 2.1f).SetEase(Ease.OutCirc);
            }
            else {
                pointerBlack.transform.DORotate(new Vector3(0, 0, 870), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerWhite.transform.DORotate(new Vector3(0, 0, 720), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                pointerRed.transform.DORotate(new Vector3(0, 0, 960), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 870), 1.5f).SetEase(Ease.OutCirc);
                pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 720), 1.8f).SetEase(Ease.OutCirc);
                pointerCopyRed.transform.DORotate(new Vector3(0, 0, 960), 2.1f).SetEase(Ease.OutCirc);
            }
        }
    }
    /// <summary>
    /// This replays BloodDone without the slang flag: index becomes 3, the blood light blinks and
    /// button 3 is armed.
    /// </summary>
    private void LoadStep7() {
        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 3;
        StartCoroutine("BlinkBloodLight");
        interactables[3].enabled = true; interactables[3].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// This replays the blood button press and the main press after it. DoBlood runs for about 3.2
    /// s before the flesh is hidden.
    /// </summary>
    private void LoadStep8() {
        interactables[3].enabled = false;
        StopCoroutine("BlinkBloodLight");
        blinkLightBlood.gameObject.SetActive(true);
        blinkLightBloodSmall.gameObject.SetActive(true);
        smallFlickThingBlood.DOLocalMoveY(-7.114f, 0.1f);
        interactables[3].transform.DOLocalMoveY(-7.858f, 0.5f);

        blinkLightBlood.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
        blinkLightBloodSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

        foreach (Transform child in blinkLightBlood.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }
        foreach (Transform child in blinkLightBloodSmall.transform) {
            child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
        }
        interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;

        StartCoroutine(DoBlood());

        // Leaving index at 4 lets a later SetFinal arm the final main press, which
        // ActivateInteractable also sets to 4.
        index = 4;
        StopCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);

        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;

        smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);
        interactables[0].transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);

        // There is no step guard here because this is the last replayed step, so its angles always
        // stand after replay.
        if (idVersion == 0) {
            pointerBlack.transform.DORotate(new Vector3(0, 0, 1260), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerWhite.transform.DORotate(new Vector3(0, 0, 1320), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerRed.transform.DORotate(new Vector3(0, 0, 1380), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

            pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1260), 1.5f).SetEase(Ease.OutCirc);
            pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1320), 1.8f).SetEase(Ease.OutCirc);
            pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1380), 2.1f).SetEase(Ease.OutCirc);
        }
        else {
            pointerBlack.transform.DORotate(new Vector3(0, 0, 810), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerWhite.transform.DORotate(new Vector3(0, 0, 930), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerRed.transform.DORotate(new Vector3(0, 0, 810), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

            pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 810), 1.5f).SetEase(Ease.OutCirc);
            pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 930), 1.8f).SetEase(Ease.OutCirc);
            pointerCopyRed.transform.DORotate(new Vector3(0, 0, 810), 2.1f).SetEase(Ease.OutCirc);
        }
    }
    /// <summary>
    /// The step list is filled before base.Start() so it is in place for Initialize's replay, which
    /// indexes it by step: entry 0 is LoadStep1, and step N replays entries 0 to N-1.
    /// </summary>
    override protected void Start() {
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);

        // If there is no GameTokenManager instance, idVersion keeps its default of 0 and the first
        // angle table is used.
        if (GameTokenManager.instance != null) {
            idVersion = GameTokenManager.instance.id;
        }

        base.Start();
        StartCoroutine(PlayBubble());
        // This listener is added once and never removed in the code shown, so a slang animation
        // can start on any later switch to bigView.
        CameraManager2D.instance.onViewChanged += CheckSlangAnimation;
    }
    /// <summary>
    /// Only a switch to bigView matters here. Several flags may be set at once, for example if two
    /// sections finished while another view was active, and then all their animations start
    /// together.
    /// </summary>
    private void CheckSlangAnimation(Camera2DView view) {
        if (view == bigView) {
            if (canDoSlangA) {
                StartCoroutine(PlayAAnim());
            }
            if (canDoSlangB) {
                StartCoroutine(PlayBAnim());
            }
            if (canDoSlangC) {
                StartCoroutine(PlayCAnim());
            }
        }
    }
    /// <summary>
    /// The flag is cleared before the 0.3 s wait so that a second view change during the wait
    /// cannot start the coroutine again. The animator needs an AudioSource on the same object.
    /// </summary>
    private IEnumerator PlayAAnim() {
        canDoSlangA = false;
        yield return new WaitForSeconds(0.3f);
        slangAAnimator.GetComponent<AudioSource>().Play();
        slangAAnimator.enabled = true;
    }
    /// <summary>
    /// The sound starts and DOTween fades its volume to 0 over 2.4 s while the animator runs.
    /// </summary>
    private IEnumerator PlayBAnim() {
        canDoSlangB = false;
        yield return new WaitForSeconds(0.3f);
        slangBAnimator.GetComponent<AudioSource>().Play();
        slangBAnimator.GetComponent<AudioSource>().DOFade(0, 2.4f);
        slangBAnimator.enabled = true;
    }
    /// <summary>
    /// EndPumpPuzzle2D.FinishBlood is called at once, before the delay. FindObjectOfType needs such
    /// an object to be in the scene.
    /// </summary>
    private IEnumerator PlayCAnim() {
        canDoSlangC = false;
        FindObjectOfType<EndPumpPuzzle2D>().FinishBlood();
        yield return new WaitForSeconds(0.3f);
        slangCAnimator.GetComponent<AudioSource>().Play();
        slangCAnimator.enabled = true;
    }

    /// <summary>
    /// This plays one bubble sound 8 to 20 s after start (a float range, so any value in between).
    /// PlayBubbles takes over after the first main press.
    /// </summary>
    private IEnumerator PlayBubble() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(8f, 20f));
        addBubbles.Play(CSBig[1].GetComponent<AudioSource>());
    }
    /// <summary>
    /// This starts the Soul/ZoomSoul hint switching. The handler stays attached until the first
    /// main press or LoadStep2 removes it.
    /// </summary>
    public void ActivateTutorial() {
        CameraManager2D.instance.onViewChanged += CheckMyView;
    }
    /// <summary>
    /// In myView the in-view "Soul" hint replaces "ZoomSoul". In any other view, the zoom hint
    /// replaces it. Each branch removes the identifier of the hint it is about to activate before
    /// activating it.
    /// </summary>
    void CheckMyView(Camera2DView view) {
        if (view == myView) {
            TutorialManager.instance.DeactivateHint("ZoomSoul");
            TutorialManager.instance.RemoveIdentifier("Soul");
            TutorialManager.instance.ActivateHint("Soul", 8f);
        }
        else {
            TutorialManager.instance.DeactivateHint("Soul");
            TutorialManager.instance.RemoveIdentifier("ZoomSoul");
            TutorialManager.instance.ActivateHint("ZoomSoul", 8f);
        }
    }

    /// <summary>
    /// The base handling runs first. Then the button's position in interactables decides the path:
    /// index 0 is the main button, and 1 to 3 are the tooth, flesh and blood buttons.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);


        // The index checks run in a fixed order, with 4 first. The index 3 branch sets index to 4,
        // but the 4 check has already run, so one press never handles two stages.
        if (interactable is ButtonInteractable && interactables.IndexOf(interactable) == 0) {
            // This is the final main press, armed by SetFinal through ActivateInteractable. It
            // moves index to 5, which SetFinal treats as finished, and notifies AlbertMaskPuzzle,
            // which must be in the scene.
            if (index == 4) {
                index = 5;
                StopCoroutine("BlinkLights");
                blinkLightSmall.gameObject.SetActive(false);
                blinkLightBig.gameObject.SetActive(false);

                // The notification happens after blinking stops and before the button is released.
                FindObjectOfType<AlbertMaskPuzzle>().CodeUpdated();

                interactable.onInteractableComplete -= InteractableCompleted;
                interactable.enabled = false;

                interactable.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
                smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);

                if (idVersion == 0) {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1230), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 1350), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 1290), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1230), 2.4f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1350), 2.1f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1290), 1.8f).SetEase(Ease.OutCirc);
                }
                else {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1020), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 1110), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 1110), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1020), 2.4f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1110), 2.1f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1110), 1.8f).SetEase(Ease.OutCirc);
                }
            }
            // This is the first main press, after Activate. It moves to step 2, spins the hands to
            // their first angles, starts the endless bubble loop and ends the tutorial hints.
            // index stays 0 until ToothDone.
            if (index == 0) {
                CurrentPuzzleStep = 2;
                StopCoroutine("BlinkLights");
                blinkLightSmall.gameObject.SetActive(false);
                blinkLightBig.gameObject.SetActive(false);

                interactable.onInteractableComplete -= InteractableCompleted;
                interactable.enabled = false;

                interactable.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
                smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);

                if (idVersion == 0) {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 810), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 900), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 810), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 810), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 900), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 810), 2.1f).SetEase(Ease.OutCirc);
                }
                else {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1110), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 990), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 870), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1110), 2.4f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 990), 2.1f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 870), 1.8f).SetEase(Ease.OutCirc);
                }

                // PlayBubbles restarts itself each time, so this one call keeps bubbles going for
                // the life of this component.
                StartCoroutine(PlayBubbles());
                CameraManager2D.instance.onViewChanged -= CheckMyView;
                TutorialManager.instance.DeactivateHint("Soul");
                TutorialManager.instance.DeactivateHint("ZoomSoul");
            }
            // This is the main press after the tooth section. It moves to step 4 and activates
            // MouseManager and InitialCubeBehaviour, both found in the scene.
            if (index == 1) {
                CurrentPuzzleStep = 4;
                StopCoroutine("BlinkLights");
                blinkLightSmall.gameObject.SetActive(false);
                blinkLightBig.gameObject.SetActive(false);

                interactable.onInteractableComplete -= InteractableCompleted;
                interactable.enabled = false;

                interactable.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
                smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);

                if (idVersion == 0) {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1350), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 1470), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 1350), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1350), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1470), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1350), 2.1f).SetEase(Ease.OutCirc);
                }
                else {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 960), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 690), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 720), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 960), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 690), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 720), 2.1f).SetEase(Ease.OutCirc);
                }

                // Both lookups use FindObjectOfType, so each object must exist when this branch
                // runs.
                FindObjectOfType<MouseManager>().Activate();
                FindObjectOfType<InitialCubeBehaviour>().ActivateExplode();
            }
            // This is the main press after the flesh section. It moves to step 6 and activates
            // ButterflyManager's singleton.
            if (index == 2) {
                CurrentPuzzleStep = 6;

                StopCoroutine("BlinkLights");
                blinkLightSmall.gameObject.SetActive(false);
                blinkLightBig.gameObject.SetActive(false);

                interactable.onInteractableComplete -= InteractableCompleted;
                interactable.enabled = false;

                interactable.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
                smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);

                if (idVersion == 0) {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1290), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 1380), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 1320), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1290), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1380), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1320), 2.1f).SetEase(Ease.OutCirc);
                }
                else {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 870), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 720), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 960), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 870), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 720), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 960), 2.1f).SetEase(Ease.OutCirc);
                }

                ButterflyManager.instance.Activate();
            }
            // This is the main press after the blood section. It moves to step 8 and reactivates
            // PowerCubePuzzle.
            if (index == 3) {
                CurrentPuzzleStep = 8;
                // index is set to 4 here, but the final branch only becomes reachable after
                // SetFinal re-arms the button, because this branch disarms it below.
                index = 4;
                StopCoroutine("BlinkLights");
                blinkLightSmall.gameObject.SetActive(false);
                blinkLightBig.gameObject.SetActive(false);

                interactable.onInteractableComplete -= InteractableCompleted;
                interactable.enabled = false;

                interactable.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
                smallTurnThing.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutBounce);

                if (idVersion == 0) {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 1260), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 1320), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 1380), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1260), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1320), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1380), 2.1f).SetEase(Ease.OutCirc);
                }
                else {
                    pointerBlack.transform.DORotate(new Vector3(0, 0, 810), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerWhite.transform.DORotate(new Vector3(0, 0, 930), 2.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
                    pointerRed.transform.DORotate(new Vector3(0, 0, 810), 3.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

                    pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 810), 1.5f).SetEase(Ease.OutCirc);
                    pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 930), 1.8f).SetEase(Ease.OutCirc);
                    pointerCopyRed.transform.DORotate(new Vector3(0, 0, 810), 2.1f).SetEase(Ease.OutCirc);
                }
                // PowerCubePuzzle must be in the scene, since FindObjectOfType is used to reach
                // it.
                FindObjectOfType<PowerCubePuzzle>().Reactivate();
            }
        }
        // This is the tooth button press. The button stays subscribed but is disabled, its light
        // stops blinking and turns steady green, and the main button is re-armed with blinking for
        // the index 1 press.
        if (interactable is ButtonInteractable && interactables.IndexOf(interactable) == 1) {
            interactable.enabled = false;
            smallFlickThingBone.DOLocalMoveY(-7.114f, 0.1f);
            StopCoroutine("BlinkToothLight");
            blinkLightTooth.gameObject.SetActive(true);
            blinkLightToothSmall.gameObject.SetActive(true);
            interactable.transform.DOLocalMoveY(-7.858f, 0.5f);

            blinkLightTooth.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
            blinkLightToothSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

            foreach (Transform child in blinkLightTooth.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }
            foreach (Transform child in blinkLightToothSmall.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }

            // The main lights start blinking again by name so the index 1 branch can stop them
            // with the same string.
            StartCoroutine("BlinkLights");
            interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
            StartCoroutine(DoSkeleton());
        }
        // This is the flesh button press. It follows the same pattern as the tooth button and runs
        // DoFlesh, re-arming the main button for the index 2 press.
        if (interactable is ButtonInteractable && interactables.IndexOf(interactable) == 2) {
            interactable.enabled = false;
            smallFlickThingFlesh.DOLocalMoveY(-7.114f, 0.1f);
            StopCoroutine("BlinkFleshLight");
            blinkLightFlesh.gameObject.SetActive(true);
            blinkLightFleshSmall.gameObject.SetActive(true);
            interactable.transform.DOLocalMoveY(-7.858f, 0.5f);

            blinkLightFlesh.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
            blinkLightFleshSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

            foreach (Transform child in blinkLightFlesh.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }
            foreach (Transform child in blinkLightFleshSmall.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }

            StartCoroutine("BlinkLights");

            interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
            StartCoroutine(DoFlesh());
        }
        // This is the blood button press. It follows the same pattern and runs DoBlood, re-arming
        // the main button for the index 3 press.
        if (interactable is ButtonInteractable && interactables.IndexOf(interactable) == 3) {
            interactable.enabled = false;
            smallFlickThingBlood.DOLocalMoveY(-7.114f, 0.1f);
            StopCoroutine("BlinkBloodLight");
            blinkLightBlood.gameObject.SetActive(true);
            blinkLightBloodSmall.gameObject.SetActive(true);
            interactable.transform.DOLocalMoveY(-7.858f, 0.5f);

            blinkLightBlood.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);
            blinkLightBloodSmall.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.5f);

            foreach (Transform child in blinkLightBlood.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }
            foreach (Transform child in blinkLightBloodSmall.transform) {
                child.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 0.25f);
            }

            StartCoroutine("BlinkLights");
            interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
            StartCoroutine(DoBlood());
        }
    }
    /// <summary>
    /// Each pass waits, plays once, and starts a fresh copy of itself, so the loop continues
    /// without limit. It needs an AudioSource on this object's first child.
    /// </summary>
    private IEnumerator PlayBubbles() {
        // This uses the integer overload of Random.Range, which excludes the maximum, so the wait
        // is a whole number of seconds from 7 to 19.
        yield return new WaitForSeconds(UnityEngine.Random.Range(7, 20));
        addBubbles.Play(transform.GetChild(0).GetComponent<AudioSource>());
        StartCoroutine(PlayBubbles());
    }
    /// <summary>
    /// This is the live entry to step 1. It plays the soul sound and then does what LoadStep1 does.
    /// The lights are set off after BlinkLights starts because the coroutine first runs
    /// synchronously and turns them on.
    /// </summary>
    public void Activate() {
        CurrentPuzzleStep = 1;

        addSoulEvent.Play(CSBig[0].GetComponent<AudioSource>());
        foreach (SpriteRenderer sprite in CSSmall) sprite.enabled = true;
        foreach (SpriteRenderer sprite in CSBig) sprite.enabled = true;

        interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
        StartCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);
    }

    /// <summary>
    /// The lights cycle every second: beep and on for 0.5 s, then off for 0.5 s. The loop only ends
    /// when StopCoroutine("BlinkLights") is called.
    /// </summary>
    private IEnumerator BlinkLights() {
        while (true) {
            lightBeep.Play(lightBeepZoomedOut);
            lightBeep.Play(lightBeepZoomedIn);
            blinkLightSmall.gameObject.SetActive(true);
            blinkLightBig.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            blinkLightSmall.gameObject.SetActive(false);
            blinkLightBig.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// This runs the same one-second blink for the tooth lights. The tooth button press stops it
    /// and sets the lights steady.
    /// </summary>
    private IEnumerator BlinkToothLight() {
        while (true) {
            lightBeep.Play(lightBeepZoomedOut);
            lightBeep.Play(lightBeepZoomedIn);
            blinkLightTooth.gameObject.SetActive(true);
            blinkLightToothSmall.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            blinkLightTooth.gameObject.SetActive(false);
            blinkLightToothSmall.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// This runs the same one-second blink for the flesh lights until the flesh button is pressed.
    /// </summary>
    private IEnumerator BlinkFleshLight() {
        while (true) {
            lightBeep.Play(lightBeepZoomedOut);
            lightBeep.Play(lightBeepZoomedIn);
            blinkLightFlesh.gameObject.SetActive(true);
            blinkLightFleshSmall.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            blinkLightFlesh.gameObject.SetActive(false);
            blinkLightFleshSmall.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// This runs the same one-second blink for the blood lights until the blood button is pressed.
    /// </summary>
    private IEnumerator BlinkBloodLight() {
        while (true) {
            lightBeep.Play(lightBeepZoomedOut);
            lightBeep.Play(lightBeepZoomedIn);
            blinkLightBlood.gameObject.SetActive(true);
            blinkLightBloodSmall.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            blinkLightBlood.gameObject.SetActive(false);
            blinkLightBloodSmall.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// This is called from outside when the tooth section is complete. It sets step 3 and index 1,
    /// arms button 1, and flags slang A for the next switch to bigView.
    /// </summary>
    public void ToothDone() {
        canDoSlangA = true;
        CurrentPuzzleStep = 3;

        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 1;
        StartCoroutine("BlinkToothLight");
        interactables[1].enabled = true; interactables[1].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// This is called from outside when the flesh section is complete. It sets step 5 and index 2,
    /// arms button 2, and flags slang B.
    /// </summary>
    public void FleshDone() {
        canDoSlangB = true;
        CurrentPuzzleStep = 5;

        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 2;
        StartCoroutine("BlinkFleshLight");
        interactables[2].enabled = true; interactables[2].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// This is called from outside when the blood section is complete. It sets step 7 and index 3,
    /// arms button 3, and flags slang C.
    /// </summary>
    public void BloodDone() {
        canDoSlangC = true;
        CurrentPuzzleStep = 7;

        interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce);
        smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);

        index = 3;
        StartCoroutine("BlinkBloodLight");
        interactables[3].enabled = true; interactables[3].onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// The CS sprites dim to 30 percent: the small ones over 0.1 s and the big ones over 1 s. The
    /// big skeleton's bones are then revealed one by one.
    /// </summary>
    private IEnumerator DoSkeleton() {
        addBonesEvent.Play(CSBig[0].GetComponent<AudioSource>());
        foreach(SpriteRenderer rend in CSSmall) {
            rend.DOFade(0.3f, 0.1f);
        }
        foreach (SpriteRenderer rend in CSBig) {
            rend.DOFade(0.3f, 1);
        }
        skeletonBig.SetActive(true);
        skeletonSmall.SetActive(true);
        foreach (Transform child in skeletonBig.transform) {
            child.GetComponent<SpriteRenderer>().enabled = false;
        }
        // Each bone's rest position is saved, then the bone is shown 5 units lower and eased back
        // with overshoot over 2.5 s. Bones start 0.25 s apart, so with four bones the last one
        // starts 0.75 s in.
        foreach (Transform child in skeletonBig.transform) {
            Vector3 initPos = child.localPosition;
            child.GetComponent<SpriteRenderer>().enabled = true;
            child.localPosition -= Vector3.up * 5f;
            child.DOLocalMove(initPos, 2.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.25f);
        }

        yield return null;
    }
    /// <summary>
    /// The skeleton is swapped for both flesh clips, which start playing. When the small clip
    /// stops, SetToFirstFrame rewinds both clips.
    /// </summary>
    private IEnumerator DoFlesh() {
        addSkinEvent.Play(CSBig[0].GetComponent<AudioSource>());
        skeletonBig.SetActive(false);
        skeletonSmall.SetActive(false);
        fleshBig.SetActive(true);
        fleshBig.GetComponent<SwfClipController>().enabled = true;
        fleshSmall.SetActive(true);
        fleshSmall.GetComponent<SwfClipController>().enabled = true;
        // This handler is added each time DoFlesh runs and is never removed in the code shown.
        fleshSmall.GetComponent<SwfClipController>().OnStopPlayingEvent += SetToFirstFrame;


        yield return null;
    }
    /// <summary>
    /// The stopped small controller and the big flesh controller are both rewound to their first
    /// frame and disabled, so the two clips stay matched and hold still.
    /// </summary>
    private void SetToFirstFrame(SwfClipController controller) {
        controller.clip.ToBeginFrame();
        fleshBig.GetComponent<SwfClipController>().clip.ToBeginFrame();
        controller.enabled = false;
        fleshBig.GetComponent<SwfClipController>().enabled = false;
    }

    /// <summary>
    /// All three CS sprite pairs fade out over 0.2 s. Then blood1 runs down for 2 s and blood2
    /// starts 0.2 s later and runs for 3 s.
    /// </summary>
    private IEnumerator DoBlood() {
        addBloodEvent.Play(CSBig[0].GetComponent<AudioSource>());
        CSSmall[0].DOFade(0, 0.2f);
        CSBig[0].DOFade(0, 0.2f);
        CSSmall[1].DOFade(0, 0.2f);
        CSBig[1].DOFade(0, 0.2f);

        CSSmall[2].DOFade(0, 0.2f);
        CSBig[2].DOFade(0, 0.2f);

        blood1.transform.DOLocalMoveY(-5f, 2f);
        // The 0.2 s wait plus the 3 s wait means 3.2 s pass before the flesh is swapped for the
        // albert blood sprites. By then blood2's 3 s move has just finished.
        yield return new WaitForSeconds(0.2f);
        blood2.transform.DOLocalMoveY(-5f, 3f);
        yield return new WaitForSeconds(3f);
        albertBloodSmall.SetActive(true);
        albertBloodBig.SetActive(true);
        fleshBig.SetActive(false);
        fleshSmall.SetActive(false);
        blood1.GetComponent<SpriteRenderer>().DOFade(0, 0.05f);
        blood2.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);

        yield return null;
    }

    /// <summary>
    /// This arms the final main press unless it has already happened (index 5). Blinking starts at
    /// once, but the button only becomes active when its turn to -90 degrees finishes.
    /// </summary>
    public void SetFinal() {
        if (index < 5) {
            StartCoroutine("BlinkLights");
            // ActivateInteractable runs from the tween's onComplete, so a press during the 0.5 s
            // turn is not handled.
            interactables[0].transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBounce).onComplete += ActivateInteractable;
            smallTurnThing.transform.DORotate(new Vector3(0, 0, -90), 0.1f).SetEase(Ease.OutBounce);
        }
    }
    /// <summary>
    /// This stops the blinking and hides the main lights. It does not disarm the button or change
    /// index.
    /// </summary>
    public void ResetFinal() {
        StopCoroutine("BlinkLights");
        blinkLightSmall.gameObject.SetActive(false);
        blinkLightBig.gameObject.SetActive(false);
    }
    /// <summary>
    /// This sets index to 4 so the next main press takes the final branch, then enables the button
    /// and attaches the handler.
    /// </summary>
    private void ActivateInteractable() {
        index = 4;
        interactables[0].enabled = true; interactables[0].onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// When the view changes to myView, this spins all hands to the final angles from the first
    /// table. It unsubscribes itself first, so it fires only once per subscription.
    /// </summary>
    private void CheckViewFinal(Camera2DView view) {
        if (view == myView) {
            CameraManager2D.instance.onViewChanged -= CheckViewFinal;
            pointerBlack.transform.DORotate(new Vector3(0, 0, 1230), 2.4f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerWhite.transform.DORotate(new Vector3(0, 0, 1350), 2.1f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
            pointerRed.transform.DORotate(new Vector3(0, 0, 1290), 1.8f, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);

            pointerCopyBlack.transform.DORotate(new Vector3(0, 0, 1230), 2.4f).SetEase(Ease.OutCirc);
            pointerCopyWhite.transform.DORotate(new Vector3(0, 0, 1350), 2.1f).SetEase(Ease.OutCirc);
            pointerCopyRed.transform.DORotate(new Vector3(0, 0, 1290), 1.8f).SetEase(Ease.OutCirc);
        }
    }
}
