/*
 * Runs an in-world computer terminal as a state machine that reacts to its physical keys. Every
 * key press arrives in InteractableCompleted, which branches on the screen-state code
 * currentProgress. Depending on that state, a press edits a four-digit year, edits a four-letter
 * code, toggles a yes/no choice, moves a menu selection, or advances the story. Screens are drawn
 * by coroutines built on ShowText, which types text and blocks input by clearing isInteractable
 * until it finishes. The saved chapter position is the inherited CurrentPuzzleStep; Initialize
 * replays the LoadStep methods up to it, so the last relevant one rebuilds the current screen.
 * Other puzzles report back through the public ...Done methods, and the terminal answers with
 * cutscenes, alarms, glitches and camera moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComputerPuzzle : PuzzleBase
{
    /// <summary>
    /// Assigned in Awake so other scripts can call the terminal directly. If several instances
    /// wake, the last one to run Awake is the one kept.
    /// </summary>
    public static ComputerPuzzle instance;

    public LocalizedString startUpTerm;
    /// <summary>
    /// Read by fixed positions up to 35 throughout the class, so the inspector list needs at least
    /// 36 entries, and reordering it changes which screen shows which text. For example, 13 is the
    /// text shown with the 1001 selection list, 14 to 16 are the three door hints, 26 is the fuse
    /// template and 31 is its per-fuse filler.
    /// </summary>
    public List<LocalizedString> localisedMessages;
    public LocalizedString XtoReturn;
    public LocalizedString XtoReturnAndEnter;
    public LocalizedString altEnd;

    [SerializeField] private List<string> messages;
    /// <summary>
    /// Typing speed used by ShowText and ShowTextFirst. A character is revealed once
    /// 1/lettersPerSecond seconds have built up, and at most one per frame. At 60 fps, any value
    /// above 60 therefore behaves like 60.
    /// </summary>
    [SerializeField] private float lettersPerSecond;
    [SerializeField] public TMP_Text screenText;
    [SerializeField] private CameraNode paintingNode, computerNode, powerButtonNode, ventCameraNode;

    [SerializeField] private SpriteRenderer hintRenderer;
    [SerializeField] private List<Sprite> hintImages1;
    [SerializeField] private List<Sprite> hintImages2;
    /// <summary>
    /// Unity does not serialize a list of lists, so this is rebuilt in Start from hintImages1 and
    /// hintImages2. ShowHint indexes it with 0 or 1.
    /// </summary>
    [SerializeField] private List<List<Sprite>> hintImagesAll;
    [SerializeField] private List<TMP_Text> yearTexts;
    [SerializeField] private SpriteRenderer hint;
    [SerializeField] private Sprite hintEmpty;
    [SerializeField] private Sprite hintFull;
    [SerializeField] private List<TMP_Text> sureTexts;
    [SerializeField] private TMP_Text continueText;
    [SerializeField] private List<Sprite> staticImages;
    [SerializeField] private List<TMP_Text> codeTexts;
    [SerializeField] private List<TMP_Text> step1001Texts;
    [SerializeField] private SpriteRenderer backgroundHint;
    [SerializeField] private SpriteRenderer letterHint;
    [SerializeField] private SimpleAudioEvent staticNoise, casseteEject, letterPrompt;
    [SerializeField] private AudioSource staticAudio, promptAudio;

    /// <summary>
    /// Selected row of step1001Texts while currentProgress is 1001. Rows 0, 1 and 2 pair with
    /// boneDone, fleshDone and bloodDone. Row 3 is the last entry, which the arrow keys reach only
    /// after doorsDone is set.
    /// </summary>
    private int doorIndex;
    /// <summary>
    /// The letters shown in codeTexts during the coffin code entry. They start as four 'A's and
    /// always stay between 'A' and 'Z', because both edit formulas wrap modulo 26.
    /// </summary>
    List<char> codeCharacters = new List<char>()
        { 'A', 'A', 'A', 'A' };

    /// <summary>
    /// The two accepted coffin codes. Start puts them in codeCharacterSequences in this order, so
    /// GameTokenManager id 0 picks codeCharactersBee and id 1 picks codeCharactersBut.
    /// </summary>
    List<char> codeCharactersBee = new List<char>()
        { 'I', 'D', 'A', 'V' };

    List<char> codeCharactersBut = new List<char>()
        { 'R', 'V', 'D', 'B' };

    private List<List<char>> codeCharacterSequences = new List<List<char>>();

    private List<char> chosenCharacterSequence = new List<char>();
    [SerializeField] private Sprite hintImageBee, hintImageBut;
    private List<Sprite> boxHintImages = new List<Sprite>();

    /// <summary>
    /// Per-variant interactable index that starts the closing countdown in state 22. Start copies
    /// the entry for the current id into chosenInteractableIndex.
    /// </summary>
    private int interactableIndexBee = 4;
    private int interactableIndexBut = 2;
    private int chosenInteractableIndex = 4;

    List<int> interactableIndexes = new List<int>();

    /// <summary>
    /// Position of the letter being edited in codeTexts, from 0 to 3. It is reset to 0 each time
    /// ShowCoffinSecurityQuestion opens the code entry.
    /// </summary>
    private int charIndex;

    private int hintTextIndex;
    /// <summary>
    /// Shared flag whose meaning depends on currentProgress. At 6 it means the coffin view rather
    /// than the code entry is up. At 1001 it means a door hint is open rather than the selection
    /// list. At 5 it means a hint image is displayed.
    /// </summary>
    private bool hintShowing;

    private bool started;
    /// <summary>
    /// Cleared while any screen coroutine is typing or animating and set again when it ends. Nearly
    /// every key branch in InteractableCompleted checks it, so presses made during typing are
    /// ignored.
    /// </summary>
    private bool isInteractable = true;
    /// <summary>
    /// Screen state that InteractableCompleted branches on. Values are not contiguous: negative
    /// ones belong to the start-up sequence, small ones to the early chapters, 1001 and 1002 to the
    /// door selection and its question, and 1111 to 1113 to the surge and alarm. The values -10000,
    /// 123456 and 123321 match no key branch, which parks the terminal during cutscenes. Unlike
    /// CurrentPuzzleStep, this value is rebuilt by the LoadStep methods rather than read back.
    /// </summary>
    private int currentProgress = -14;
    /// <summary>
    /// At -1, neither hint-image branch in the Enter handler fires.
    /// </summary>
    private int hintIndex = -1;
    [SerializeField] private TMP_Text titleText;
    /// <summary>
    /// Four-digit value edited one digit at a time. Every edit is taken modulo 10000, so it stays
    /// between 0 and 9999.
    /// </summary>
    private int year = 1900;
    /// <summary>
    /// Which year digit is selected: 0 is the thousands digit and 3 is the units digit. Left and
    /// right wrap within 0 to 3.
    /// </summary>
    private int currentYearIndex;
    /// <summary>
    /// Selected option of a two-choice question. 0 is the first option, which takes the yes path
    /// with the enterYes sound. 1 is the second option, which ShowSureQuestion and
    /// ShowHatchQuestion select by default.
    /// </summary>
    private int sureIndex = 1;
    /// <summary>
    /// Handle of the one flashUnderline loop. Every selection change stops it before starting a new
    /// one; otherwise two endless loops would fight over font styles.
    /// </summary>
    private Coroutine underLineRoutine;
    [SerializeField] private Animator topAnimator;
    [SerializeField] private Animator ventAnimator;
    [SerializeField] private Animator cassetteAnimator;

    [SerializeField] private PickUpInteractable cassette;

    [SerializeField] List<GameObject> doors;
    [SerializeField] List<GameObject> hints;


    [SerializeField] GameObject lastDoor;
    string continueString = "Press enter to continue.";
    private bool continueDone = false;
    private bool doorsDone = false;
    private bool chessDone = false;
    /// <summary>
    /// Marks a door as opened. The Enter handler sets it the first time the door is selected from
    /// the list, which is before its boneDone, fleshDone or bloodDone flag. Those flags are set
    /// only when the player confirms the hatch question or a sub-puzzle reports completion.
    /// </summary>
    public List<bool> doorsDoneList = new List<bool>() { false, false, false };
    [SerializeField] private List<CameraNode> doorNodes;

    [SerializeField] private EmergencyFXController emergencyFX;
    [SerializeField] private GlassPuzzle endPuzzle;
    /// <summary>
    /// When set, pressing the power switch only flickers it, and the terminal start-up sequence
    /// never runs.
    /// </summary>
    [SerializeField] private bool demoMode;

    private bool timeDone = false;
    private bool timerStarted = false;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last finished press of the countdown key. Update compares
    /// against it.
    /// </summary>
    private float timerStart;
    private AudioSource myAudio;

    [SerializeField] private Animator matchBox;
    [SerializeField] private GameObject matchBoxNode;
    [SerializeField] private PickUpInteractable start;
    [SerializeField] private MouseAnimations mouse;
    [SerializeField] private Transform bottomCube, topCube;
    [SerializeField] private List<Sprite> hatchSprites;
    [SerializeField] private SpriteRenderer hatchSpriteRenderer;
    [SerializeField] private SpriteRenderer loadingBar;
    [SerializeField] private Transform loadingFill;


    private bool hatchShowing = false;
    [SerializeField] private SpriteRenderer loadingBarStart;
    [SerializeField] private Transform loadingFillStart;
    [SerializeField] private TMP_Text textStart;
    [SerializeField] private SpriteRenderer imageStart;
    [SerializeField] private LocalizedString warningString;

    [SerializeField] private SpriteRenderer familyButtonImage;
    [SerializeField] private SpriteRenderer fanImage, fanImage2, fanImageScroll, corrputedSoulImage;
    [SerializeField] private SpriteMask corrputedSoulMask;
    [SerializeField] private SpriteRenderer coffinRenderer;
    [SerializeField] private List<Sprite> coffinImages;
    [SerializeField] private SpriteRenderer emergencyRenderer;

    [SerializeField] private SpriteRenderer albertImage, modeImage;
    [SerializeField] private SpriteMask albertMask;
    [SerializeField] private List<Sprite> bloodGreenImages;
    [SerializeField] private List<Sprite> beeSprites;
    [SerializeField] private List<Sprite> butterflySPrites;
    private Color greenColor;

    [SerializeField] private Sprite normalStartup;
    [SerializeField] private Sprite normalStartupEnter;
    [SerializeField] private LocalizedString emergency;
    private bool isShaking;
    [SerializeField] private GameObject backArrow;
    private bool blockZoom;

    [SerializeField] List<Sprite> bloodAnimation;
    [SerializeField] List<Sprite> bloodAnimationAlt;
    [SerializeField] List<Sprite> corruptionAnimation;
    [SerializeField] AudioEvent blastDoor, cassetteUnfold;
    bool isEnding;
    /// <summary>
    /// Set once the start screen has been passed. After that, StartScreenHelp stops toggling the
    /// StartScreen tutorial hint.
    /// </summary>
    private bool startHelpCompleted = false;
    bool[] doorActive = new bool[4];
    /// <summary>
    /// BlinkGreen starts a fresh copy of itself each cycle and stores it here. Stopping the blink
    /// must therefore use this field rather than the handle of the first call.
    /// </summary>
    private Coroutine blinkGreen = null;


    /// <summary>
    /// These accumulate as the fuse puzzles report in, so each FirstFuseDone, SecondFuseDone or
    /// ThirdFuseDone call redraws the fuse text with every fuse finished so far.
    /// </summary>
    private bool firstFuseDone = false;
    private bool secondFuseDone = false;
    private bool thirdFuseDone = false;

    [SerializeField] private AudioEvent alarmEvent;
    [SerializeField] AudioEvent cutSceneEvent;

    bool boneDone = false;
    bool fleshDone = false;
    bool bloodDone = false;

    [SerializeField] private LocalizedString collectedBoneString;
    [SerializeField] private LocalizedString collectedBloodString;
    [SerializeField] private LocalizedString collectedFleshString;

    [SerializeField] private AudioClip newMusic;

    public List<Sprite> completedHintsIcon;
    public List<Sprite> completedHintsIconWhite;
    [SerializeField] private LocalizedString powerSurge;
    [SerializeField] private LocalizedString confirmTranslatable;
    [SerializeField] private LocalizedString communicateAndEnter;
    [SerializeField] private SimpleAudioEvent cutsceneBee, cutsceneBlood, cutsceneButterfly, cutsceneCoffin, cutsceneCS;
    [SerializeField] private Sprite alternativeCoffin9Alt;
    [SerializeField] private Sprite alternativeCoffin10Alt;
    [SerializeField] private LocalizedString processTimeAltText;
    [SerializeField] private SimpleAudioEvent enterYes, enterNo, puzzleWin, puzzleFail;
    private AudioSource keyPressSource;
    /// <summary>
    /// Set by PaintingButtonDone. On the first ShowConfirm it decides whether the saved step
    /// becomes 5 or 4.
    /// </summary>
    private bool rotatedKnob = false;

    [SerializeField] private GameObject beginAnimation;
    [SerializeField] private SimpleAudioEvent redLight;
    private bool enterDone;
    private bool enterButtonStarted;
    /// <summary>
    /// Only the first unopened door selection adds the BackArrow tutorial hint and the zoom-out
    /// listener.
    /// </summary>
    private bool firstTimeHatch = true;

    /// <summary>
    /// Calls the base Awake before publishing the static instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        // Resolves the localized fuse template once at start; the result is not stored.
        var test = localisedMessages[26].ToString();


        // ComputerSelected runs on every selection change of the computer camera node. It enforces
        // the zoom lock during the end question.
        computerNode.onNodeSelected += ComputerSelected;

        hintImagesAll = new List<List<Sprite>>();
        hintImagesAll.Add(hintImages1);
        hintImagesAll.Add(hintImages2);

        myAudio = GetComponent<AudioSource>();
        // Keeps the starting colour of the first selection-row icon before BlinkGreen begins
        // recolouring the rows.
        greenColor = step1001Texts[0].GetComponentInChildren<SpriteRenderer>().color;

        // Defaults to 0 when no GameTokenManager exists. id 1 swaps coffin frames 8 and 9, the
        // blood animation, the code, the hint sprite and the countdown key.
        int id = 0;
        if (GameTokenManager.instance != null)
        {
            id = GameTokenManager.instance.id;
        }

        if (id == 1)
        {
            coffinImages[8] = alternativeCoffin9Alt;
            coffinImages[9] = alternativeCoffin10Alt;

            bloodAnimation = bloodAnimationAlt;
        }


        codeCharacterSequences.Add(codeCharactersBee);
        codeCharacterSequences.Add(codeCharactersBut);

        // id indexes lists with two entries, so it must be 0 or 1.
        chosenCharacterSequence = codeCharacterSequences[id];

        boxHintImages.Add(hintImageBee);
        boxHintImages.Add(hintImageBut);


        hintRenderer.sprite = boxHintImages[id];
        // Also becomes the "full" frame of BlinkSquareHint, so the blinking square shows the
        // variant's hint image.
        hintFull = boxHintImages[id];

        interactableIndexes.Add(interactableIndexBee);
        interactableIndexes.Add(interactableIndexBut);


        chosenInteractableIndex = interactableIndexes[id];


        // Entry i restores step i+1, and Initialize runs entries 0 through CurrentPuzzleStep-1.
        // The list must be filled before Initialize uses it, which is why it is built ahead of
        // base.Start.
        puzzleStepMethods = new List<Action>()
        {
            LoadStep1,
            LoadStep2,
            LoadStep3,
            LoadStep4,
            LoadStep5,
            LoadStep6,
            LoadStep7,
            LoadStep8,
            LoadStep9,
            LoadStep10,
            LoadStep11,
            LoadStep12,
            LoadStep13,
            LoadStep14,
            LoadStep15,
            LoadStep16,
            LoadStep17,
            LoadStep18,
            LoadStep19,
            LoadStep20,
            LoadStep21,
            LoadStep22,
            LoadStep23,
            LoadStep24,
            LoadStep25,
            LoadStep26,
            LoadStep27,
            LoadStep28,
            LoadStep29,
            LoadStep30,
            LoadStep31
        };

        base.Start();

        // The fourth AudioSource on this object plays key sounds. Index 2 carries cutscene and
        // alarm audio, and GetComponent returns the first one for myAudio. The order of the
        // AudioSource components on the object therefore matters.
        keyPressSource = GetComponents<AudioSource>()[3];
    }


    /// <summary>
    /// Rebuilds the saved state by replaying every reached step in order. Later steps can then rely
    /// on objects and flags set by earlier ones.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        // Each LoadStep guards its screen text, so only the last relevant step starts typing.
        // Example: with CurrentPuzzleStep 3, LoadStep1 skips its message (guard < 2), LoadStep2
        // skips the year question (guard < 3), and LoadStep3 shows the hint question.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }


    /// <summary>
    /// Restores the powered-on terminal: the started flag, the red emission on the power switch,
    /// the switch set on, and the PC lights. It also hides the power-button camera node so it
    /// cannot be selected again.
    /// </summary>
    void LoadStep1()
    {
        started = true;
        interactables[6].GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");

        interactables[6].GetComponent<MeshRenderer>().material
            .SetColor("_EmissionColor", Color.red * 0.5f);
        (interactables[6] as FlickSwitchInteractable).SetState(true, false);

        // Button lights are switched on only for saves from before step 5.
        if (CurrentPuzzleStep < 5)
        {
            FindObjectOfType<ButtonLights>().enabled = true;
        }

        FindObjectOfType<EnableAllPCLights>().EnableLights(true);

        enterButtonStarted = true;
        powerButtonNode.gameObject.SetActive(false);
        // Only a save at step 1 restarts the boot text. Passing true sends Progress through
        // CustomWait without its 6.5 s delay.
        if (CurrentPuzzleStep < 2)
            ShowMessage(0, true);
    }

    void LoadStep2()
    {
        // Restores the year entry: state 1, visible digits and a pulsing underline on the selected
        // digit. The prompt here is a fixed string rather than confirmTranslatable.
        if (CurrentPuzzleStep < 3)
        {
            currentProgress = 1;

            StartCoroutine(ShowText(
                localisedMessages[1], true, "Press enter to confirm."));

            foreach (var yearText in yearTexts)
            {
                yearText.enabled = true;
            }

            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }
    }

    void LoadStep3()
    {
        if (CurrentPuzzleStep < 4)
        {
            // Started by name so ShowHintQuestion and ReShowSquare can stop it by name before
            // restarting it.
            StartCoroutine(nameof(BlinkSquareHint));

            currentProgress = 2;
            StartCoroutine(ShowText(localisedMessages[2], true));

            hint.enabled = true;
        }
    }

    void LoadStep4()
    {
        // The guard also covers step 5, because LoadStep5 itself does nothing.
        if (CurrentPuzzleStep < 6)
        {
            currentProgress = 3;
            StartCoroutine(ShowText(localisedMessages[4], false));
        }

        matchBox.enabled = true;
        // The match box animator always runs, at 100 times normal speed, for any save from step 4
        // on. The match box camera node is made selectable again.
        matchBox.speed = 100f;
        matchBoxNode.SetActive(true);
    }

    void LoadStep5()
    {
    }

    void LoadStep6()
    {
        if (CurrentPuzzleStep < 7)
        {
            // Steps 6 to 9 are restored from the same messages that PaintingDone, SmokeDone,
            // FanDone and PeekholeDone type live. Only the exact saved step shows its text.
            fanImage.enabled = true;
            fanImage2.enabled = true;
            StartCoroutine(ShowText(localisedMessages[27], false));
        }
    }

    void LoadStep7()
    {
        if (CurrentPuzzleStep < 8)
            StartCoroutine(ShowText(localisedMessages[28], false));
    }

    void LoadStep8()
    {
        if (CurrentPuzzleStep < 9)
            StartCoroutine(ShowText(localisedMessages[29], false));
    }

    void LoadStep9()
    {
        if (CurrentPuzzleStep < 10)
            StartCoroutine(ShowText(localisedMessages[30], false));
    }

    void LoadStep10()
    {
        // Fog density is set for every save at step 10 or later. At step 10 the coffin loop and
        // the coffin view are restored without the first-time cutscene.
        RenderSettings.fogDensity = 0.03f;
        if (CurrentPuzzleStep < 11)
        {
            StartCoroutine(nameof(ShowCoffinFast));
            StartCoroutine(ShowCoffinHint(false));
        }
    }

    void LoadStep11()
    {
        // Steps 11 to 18 all belong to the door selection, so the guard is < 19. The selection
        // list is rebuilt here, and LoadStep12 to LoadStep18 then mark which doors are finished.
        if (CurrentPuzzleStep < 19)
        {
            titleText.text = "Chapter 5: enable sound";

            backgroundHint.enabled = false;
            letterHint.enabled = false;
            codeTexts[0].transform.parent.parent.gameObject.SetActive(false);

            hintShowing = false;
            screenText.text = "";
            hints[0].gameObject.SetActive(false);

            StartCoroutine(ShowText(localisedMessages[13], false));
            // Door row state is set up exactly as in HintDone: blink, state 1001, visible list and
            // a pulsing underline on the row at doorIndex.
            blinkGreen = StartCoroutine(BlinkGreen(step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>()));

            currentProgress = 1001;
            step1001Texts[0].transform.parent.gameObject.SetActive(true);

            step1001Texts[doorIndex].fontStyle = FontStyles.Bold;
            step1001Texts[doorIndex].fontStyle = FontStyles.Underline;

            if (underLineRoutine != null)
                StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(step1001Texts[doorIndex]));
        }
    }

    void LoadStep12()
    {
        // Steps 12 to 17 each encode one combination of finished doors: 12 is door 0; 13 is door
        // 1; 14 is door 2; 15 is doors 0 and 1; 16 is doors 0 and 2; 17 is doors 1 and 2. The ==
        // guards make only the exact saved combination apply.
        if (CurrentPuzzleStep == 12)
        {
            step1001Texts[0].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[0];
            // A finished door shows its white completed icon and loses the mesh marker under its
            // row.
            step1001Texts[0].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            boneDone = true;
            doorsDoneList[0] = true;
        }
    }

    void LoadStep13()
    {
        if (CurrentPuzzleStep == 13)
        {
            step1001Texts[1].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[1];
            step1001Texts[1].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            // Door 1's sub-puzzle is reopened on load, matching the live Enter handler, which
            // opens DiaPuzzle on the first selection of door 1.
            FindObjectOfType<DiaPuzzle>().Open();

            doorsDoneList[1] = true;
            fleshDone = true;
        }
    }

    void LoadStep14()
    {
        if (CurrentPuzzleStep == 14)
        {
            step1001Texts[2].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[2];
            step1001Texts[2].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            ComputerPrinterBehaviour.instance.Open();

            doorsDoneList[2] = true;
            bloodDone = true;
        }
    }

    void LoadStep15()
    {
        if (CurrentPuzzleStep == 15)
        {
            step1001Texts[0].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[0];
            step1001Texts[0].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
            step1001Texts[1].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[1];
            step1001Texts[1].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            FindObjectOfType<DiaPuzzle>().Open();

            doorsDoneList[0] = true;
            doorsDoneList[1] = true;

            boneDone = true;
            fleshDone = true;
        }
    }

    void LoadStep16()
    {
        if (CurrentPuzzleStep == 16)
        {
            step1001Texts[0].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[0];
            step1001Texts[0].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
            step1001Texts[2].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[2];
            step1001Texts[2].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            ComputerPrinterBehaviour.instance.Open();

            doorsDoneList[0] = true;
            doorsDoneList[2] = true;

            bloodDone = true;
            boneDone = true;
        }
    }

    void LoadStep17()
    {
        if (CurrentPuzzleStep == 17)
        {
            step1001Texts[1].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[1];
            step1001Texts[1].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
            step1001Texts[2].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[2];
            step1001Texts[2].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            FindObjectOfType<DiaPuzzle>().Open();
            ComputerPrinterBehaviour.instance.Open();

            doorsDoneList[1] = true;
            doorsDoneList[2] = true;

            fleshDone = true;
            bloodDone = true;
        }
    }

    void LoadStep18()
    {
        // Unguarded, because every step from 18 on has all three doors done. Setting doorsDone and
        // showing step1001Texts[3] lets the arrows reach the last row.
        step1001Texts[0].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[0];
        step1001Texts[0].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        step1001Texts[1].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[1];
        step1001Texts[1].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        step1001Texts[2].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[2];
        step1001Texts[2].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

        boneDone = true;
        fleshDone = true;
        bloodDone = true;

        FindObjectOfType<DiaPuzzle>().Open();
        ComputerPrinterBehaviour.instance.Open();

        doorsDoneList[0] = true;
        doorsDoneList[1] = true;
        doorsDoneList[2] = true;

        doorsDone = true;
        step1001Texts[3].gameObject.SetActive(true);
    }

    void LoadStep19()
    {
        // Year digits are hidden for every step from 19 on, because no later screen uses them.
        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }


        if (CurrentPuzzleStep < 20)
        {
            StartCoroutine(ShowText(localisedMessages[19], false));
            cassetteAnimator.enabled = true;
            cassette.enabled = true;
            // Subscribes so that picking up the cassette reaches InteractableCompleted. Its
            // PickUpInteractable branch plays the unfold and moves to step 20.
            cassette.onInteractableComplete += InteractableCompleted;
        }
    }

    void LoadStep20()
    {
        if (CurrentPuzzleStep == 20)
        {
            StartCoroutine(ShowText(localisedMessages[34], false));
        }
    }

    void LoadStep21()
    {
        // Set unconditionally. For steps 22 and later, LoadStep22 runs afterwards and replaces
        // 1111 with 1113.
        currentProgress = 1111;
        if (CurrentPuzzleStep < 22)
        {
            StartCoroutine(ShowText(localisedMessages[25], true));
        }

        RenderSettings.fog = false;
    }

    /// <summary>
    /// Restores the alarm state for any step from 22 on. The alarm loops on source 2 at volume 0.4
    /// and TurnOffAlarm fades it out; the vent animator jumps ahead at 100 times speed.
    /// </summary>
    void LoadStep22()
    {
        StartCoroutine(FindObjectOfType<FlickerRedLight>().FlickerRed());
        ventAnimator.enabled = true;
        ventAnimator.speed = 100f;
        alarmEvent.Play(GetComponents<AudioSource>()[2]);
        GetComponents<AudioSource>()[2].volume = 0.4f;
        GetComponents<AudioSource>()[2].loop = true;
        StartCoroutine(TurnOffAlarm());

        currentProgress = 1113;
        if (CurrentPuzzleStep < 30)
            StartCoroutine(ShowText(ComposeFuseText(false, false, false), false));
    }

    /// <summary>
    /// Builds the fuse status from message 26 by filling its three placeholders. A done flag
    /// inserts message 31 and a pending one removes the placeholder. Example: (true, false, true)
    /// fills slots 1 and 3 and leaves slot 2 empty.
    /// </summary>
    string ComposeFuseText(bool firstDone, bool secondDone, bool thirdDone)
    {
        string defaultText = localisedMessages[26].ToString();

        if (firstDone)
            defaultText = defaultText.Replace("<DONETEXT1>", localisedMessages[31].ToString());
        else
            defaultText = defaultText.Replace("<DONETEXT1>", "");

        if (secondDone)
            defaultText = defaultText.Replace("<DONETEXT2>", localisedMessages[31].ToString());
        else
            defaultText = defaultText.Replace("<DONETEXT2>", "");

        if (thirdDone)
            defaultText = defaultText.Replace("<DONETEXT3>", localisedMessages[31].ToString());
        else
            defaultText = defaultText.Replace("<DONETEXT3>", "");


        return defaultText;
    }

    /// <summary>
    /// Steps 23 to 29 encode which fuses are finished, as arguments to ComposeFuseText. 23 sets the
    /// third flag, 24 the second and 25 the first; 26 sets the second and third, 27 the first and
    /// third, 28 the first and second, and 29 all three. These match the transitions in
    /// FusePeekholeDone, FuseSwitchDone and FuseSliderDone.
    /// </summary>
    void LoadStep23()
    {
        if (CurrentPuzzleStep == 23)
        {
            thirdFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(false, false, true), false));
        }
    }

    void LoadStep24()
    {
        if (CurrentPuzzleStep == 24)
        {
            secondFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(false, true, false), false));
        }
    }

    void LoadStep25()
    {
        if (CurrentPuzzleStep == 25)
        {
            firstFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(true, false, false), false));
        }
    }

    void LoadStep26()
    {
        if (CurrentPuzzleStep == 26)
        {
            secondFuseDone = true;
            thirdFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(false, true, true), false));
        }
    }

    void LoadStep27()
    {
        if (CurrentPuzzleStep == 27)
        {
            firstFuseDone = true;
            thirdFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(true, false, true), false));
        }
    }

    void LoadStep28()
    {
        if (CurrentPuzzleStep == 28)
        {
            firstFuseDone = true;
            secondFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(true, true, false), false));
        }
    }

    void LoadStep29()
    {
        if (CurrentPuzzleStep == 29)
        {
            firstFuseDone = true;
            secondFuseDone = true;
            thirdFuseDone = true;
            StartCoroutine(ShowText(ComposeFuseText(true, true, true), false));
        }
    }

    /// <summary>
    /// chessDone and timeDone are set for step 30 and everything after it. The Enter handler in
    /// state 3 then takes the end-question path instead of the early-chapter one.
    /// </summary>
    void LoadStep30()
    {
        if (CurrentPuzzleStep == 30)
        {
            foreach (var yearText in yearTexts)
            {
                yearText.enabled = false;
            }

            StartCoroutine(ShowText(localisedMessages[17], true));
        }

        chessDone = true;
        timeDone = false;
    }

    /// <summary>
    /// Step 31 is saved by EndTriggered. Restoring it reopens the end question in state 3, and
    /// blockZoom makes ComputerSelected lock the camera on the screen.
    /// </summary>
    void LoadStep31()
    {
        blockZoom = true;
        currentProgress = 3;
        StartCoroutine(ShowSureQuestion(true));
    }


    /// <summary>
    /// Starts the ending once. The condition 10 - elapsed &lt; 5 holds once more than 5 s have
    /// passed since timerStart, and isEnding stops it firing again. Example: with timerStart at 100
    /// s, at 105.1 s the remaining value is 4.9, below 5, so the alarm source fades up and StartEnd
    /// runs.
    /// </summary>
    private void Update()
    {
        if (timerStarted && (10f - (Time.timeSinceLevelLoad - timerStart)) < 5f && !isEnding)
        {
            GetComponents<AudioSource>()[2].DOFade(1f, 0.5f);
            isEnding = true;
            StartCoroutine(StartEnd());
        }
    }


    /// <summary>
    /// isShaking keeps the 15-second camera trauma from stacking. After one second the end sequence
    /// and the green blood frames run side by side, and timerStarted is cleared.
    /// </summary>
    IEnumerator StartEnd()
    {
        if (!isShaking)
        {
            CameraShake.instance.TraumaOverTime(0.1f, 0.3f, 15f);
            isShaking = true;
        }


        yield return new WaitForSeconds(1f);
        StartCoroutine(FindObjectOfType<EmergencyEndPuzzle>().EndSequence());
        StartCoroutine(ShowBloodGreenEnd());
        timerStarted = false;
    }


    /// <summary>
    /// Alternates the two frames of the selected door, doorIndex*2 and doorIndex*2+1, every 0.3 s.
    /// It stops when isInteractable turns true, which happens when the hatch loading text typed
    /// into textStart finishes. Started and stopped by name, so the Enter handler can cut it short
    /// with the same name.
    /// </summary>
    IEnumerator BlinkHatch()
    {
        hatchSpriteRenderer.gameObject.SetActive(true);
        isInteractable = false;
        while (!isInteractable)
        {
            hatchSpriteRenderer.sprite = hatchSprites[doorIndex * 2];
            yield return new WaitForSeconds(0.3f);
            hatchSpriteRenderer.sprite = hatchSprites[doorIndex * 2 + 1];
            yield return new WaitForSeconds(0.3f);
        }

        imageStart.gameObject.SetActive(false);

        hatchShowing = false;
        StartCoroutine(ShowStep1001Hint());
        textStart.text = "";
        hatchSpriteRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows text at once with no typing. ForceMeshUpdate is needed so textInfo.characterCount
    /// describes the new text; without it, a limit left over from an earlier ShowText could hide
    /// the tail.
    /// </summary>
    public void SetScreenText(string text)
    {
        screenText.text = text;
        screenText.ForceMeshUpdate();
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }

    /// <summary>
    /// Hides the power-button camera node once the camera returns to the base node. This is only
    /// subscribed when the press happened while that node was the current one.
    /// </summary>
    private void PowerButtonNodeDeselected(bool selected, CameraNode node)
    {
        if (node == CameraManager3D.instance.baseNode)
        {
            powerButtonNode.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flickers the switch emission between 0.5 and 0.05 of red while toggling the static noise
    /// volume, about 0.31 s in total. It ends with the button lights on and enterButtonStarted set,
    /// which StartScreenHelp checks.
    /// </summary>
    IEnumerator FlickerStartButton(MeshRenderer renderer)
    {
        renderer.material.EnableKeyword("_EMISSION");
        staticNoise.Play(myAudio);
        yield return new WaitForSeconds(0.1f);
        renderer.material.SetColor("_EmissionColor", Color.red * 0.5f);
        yield return new WaitForSeconds(0.05f);
        renderer.material.SetColor("_EmissionColor", Color.red * 0.05f);
        myAudio.volume = 0f;
        yield return new WaitForSeconds(0.08f);
        renderer.material.SetColor("_EmissionColor", Color.red * 0.5f);
        myAudio.volume = 0.75f;
        yield return new WaitForSeconds(0.03f);
        renderer.material.SetColor("_EmissionColor", Color.red * 0.05f);
        myAudio.volume = 0f;
        yield return new WaitForSeconds(0.05f);
        renderer.material.SetColor("_EmissionColor", Color.red * 0.5f);
        myAudio.volume = 0.75f;
        FindObjectOfType<ButtonLights>().enabled = true;
        enterButtonStarted = true;
    }

    /// <summary>
    /// The full start-up runs only outside demo mode. It flickers the switch, saves step 1, moves
    /// the camera to the computer and, after 1.5 s, plays the begin animation and the boot text
    /// through ShowMessage(0).
    /// </summary>
    IEnumerator StartButtonSequence(InteractableBase interactable)
    {
        if (!demoMode)
        {
            yield return new WaitForSeconds(0.15f);

            yield return StartCoroutine(
                FlickerStartButton(interactable.GetComponent<MeshRenderer>()));

            CurrentPuzzleStep = 1;

            // If the camera is still on the power-button node, hiding that node waits until the
            // player zooms back out. Otherwise it is hidden at once.
            if (CameraManager3D.instance.currentNode == powerButtonNode)
            {
                CameraManager3D.instance.baseNode.onNodeSelected += PowerButtonNodeDeselected;
            }
            else
            {
                powerButtonNode.gameObject.SetActive(false);
            }

            CameraManager3D.instance.SetCameraNode(computerNode, overrideCheck: true);
            computerNode.onNodeSelected += StartScreenHelp;

            yield return new WaitForSeconds(1.5f);
            beginAnimation.GetComponent<Animator>().enabled = true;
            ShowMessage(0);
            ScreenGlitch.instance.DoSmallGlitch(new List<Color>() { Color.green, Color.black }, 6.5f, 0.5f);
        }
        else
        {
            yield return StartCoroutine(
                FlickerStartButton(interactable.GetComponent<MeshRenderer>()));
        }
    }

    /// <summary>
    /// Keeps the tutorial hints in step with the camera. The StartScreen hint is hidden while the
    /// computer is viewed and re-armed after leaving, until startHelpCompleted. The EnterButton
    /// hint shows only while viewing, between the start flicker and CustomWait.
    /// </summary>
    void StartScreenHelp(bool isSelected, CameraNode node)
    {
        if (isSelected && !startHelpCompleted)
        {
            TutorialManager.instance.DeactivateHint("StartScreen");
        }
        else if (!startHelpCompleted)
        {
            TutorialManager.instance.RemoveIdentifier("StartScreen");
            TutorialManager.instance.ActivateHint("StartScreen", 1f);
        }


        if (isSelected && enterButtonStarted && !enterDone)
        {
            TutorialManager.instance.RemoveIdentifier("EnterButton");
            TutorialManager.instance.ActivateHint("EnterButton", 3f);
        }
        else if (!isSelected && enterButtonStarted && !enterDone)
        {
            TutorialManager.instance.DeactivateHint("EnterButton");
        }
    }

    /// <summary>
    /// Single entry point for every key press. The key is identified by its position in
    /// interactables: 0 confirms, 1 backs out, 2 and 4 step a digit or letter up and down, 3 and 5
    /// move the selection left and right, and 6 is the power switch. Branches are independent ifs,
    /// so one press can match several; most also need isInteractable.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        // Handled before the started check and returns at once, so the cassette works in any
        // state. It is the only path that saves step 20 from a pickup.
        if (interactable is PickUpInteractable)
        {
            cassetteUnfold.Play(cassetteAnimator.GetComponent<AudioSource>());
            cassetteAnimator.enabled = true;
            cassetteAnimator.SetFloat("Speed", -1f);
            cassetteAnimator.Play("ShowCassette", 0, 1);
            CurrentPuzzleStep = 20;
            StartCoroutine(ShowText(localisedMessages[34], false));
            return;
        }

        // The countdown key in state 22. A finished completion resets timerStart every time, so
        // Update's five-second window restarts. FusePuzzle.StartCloseHatch runs only when the
        // countdown was not already running.
        if (currentProgress == 22 && interactables.IndexOf(interactable) == chosenInteractableIndex)
        {
            if (isFinished)
            {
                cutSceneEvent.Play(GetComponents<AudioSource>()[2]);
                GetComponents<AudioSource>()[2].volume = 0f;
                timerStart = Time.timeSinceLevelLoad;

                if (!timerStarted)
                    FindObjectOfType<FusePuzzle>().StartCloseHatch();

                timerStarted = true;
            }
            else
            {
                // A completion that is not finished stops the alarm source and cancels the
                // countdown, unless the ending has already begun.
                if (!isEnding)
                {
                    GetComponents<AudioSource>()[2].Stop();

                    isShaking = false;
                    timerStarted = false;
                }
            }
        }

        // Backing out in state 22 returns to the end question in state 3, with timeDone cleared so
        // the next Enter takes the first branch again.
        if (currentProgress == 22 && interactables.IndexOf(interactable) == 1)
        {
            currentProgress = 3;
            sureIndex = 0;
            UpdateSureText();
            StartCoroutine(ShowSureQuestion(true));
            timeDone = false;
        }

        // Checked before the started and isFinished filter, so the power switch works before the
        // terminal has started and on any completion.
        if (interactables.IndexOf(interactable) == 6)
        {
            StartCoroutine(StartButtonSequence(interactable));
        }

        // Everything below needs a started terminal and a finished completion. Only then does the
        // base class see the press.
        if (!started || !isFinished) return;

        base.InteractableCompleted(isFinished, interactable);

        if (interactables.IndexOf(interactable) == 1
            && isInteractable)
        {
            // Backing out during steps 4 and 5 parks the screen in state 678. From there Enter
            // goes through Progress to ShowConfirm again.
            if (CurrentPuzzleStep == 4 || CurrentPuzzleStep == 5)
                StartCoroutine(ReShowSquare());

            if (currentProgress == 6 && !hintShowing)
            {
                StartCoroutine(ShowCoffinHint(false));
            }

            // Leaving the scroll view: state 0 plus Progress reopens the year question and leaves
            // state 1.
            if (currentProgress == -1616)
            {
                FindObjectOfType<SliderPuzzle1>().DisableScroll();
                fanImageScroll.enabled = false;
                currentProgress = 0;
                Progress();
            }
            else if (currentProgress == 1001 && hintShowing)
            {
                foreach (var hint in hints)
                {
                    hint.SetActive(false);
                }

                // Backing out of an open door hint returns to the selection list without marking
                // the door done.
                StartCoroutine(HintDone());
            }

            if (currentProgress == 7)
            {
                StartCoroutine(HintDone());
            }
        }

        if (interactables.IndexOf(interactable) == 0
            && isInteractable)
        {
            // The year question accepts two values. 1867 opens the scroll view in state -1616, and
            // 1926 advances to the hint question. Any other value flashes all four digits red.
            if (currentProgress == 1 && year == 1867)
            {
                startHelpCompleted = true;
                TutorialManager.instance.DeactivateHint("StartScreen");
                currentProgress = -1616;
                puzzleWin.Play(keyPressSource);

                foreach (var yearText in yearTexts)
                {
                    yearText.enabled = false;
                }

                // Types only a return prompt. The empty main text leaves the screen clear for the
                // scroll image.
                StartCoroutine(ShowText("", true, XtoReturn.ToString()));
                fanImageScroll.enabled = true;
                FindObjectOfType<SliderPuzzle1>().EnableScroll();
            }
            else if (currentProgress == 1 && year == 1926)
            {
                puzzleWin.Play(keyPressSource);

                foreach (var yearText in yearTexts)
                {
                    yearText.enabled = false;
                }

                // Progress starts ShowHintQuestion, and its ShowText clears isInteractable before
                // its first yield. The state-2 Enter branch further down this call therefore does
                // not fire for the new state.
                Progress();
            }
            else if (currentProgress == 1)
            {
                puzzleFail.Play(keyPressSource);
                foreach (var yearText in yearTexts)
                {
                    StartCoroutine(flashRed(yearText));
                }
            }


            // States 0, -12 and 678 advance with Enter. -12 leads to the cube animation and 678 to
            // ShowConfirm.
            if (currentProgress == 0 || currentProgress == -12 || currentProgress == 678)
            {
                Progress();
            }
            else if (hintIndex == 0)
            {
                StartCoroutine(ShowHint(hintIndex));
            }
            else if (hintIndex == 1)
            {
                StartCoroutine(ShowHint(hintIndex));
            }


            // Confirm question for a finished hatch. The first option records the door as done
            // through HintDone(true); the second reopens the door's hint.
            if (currentProgress == 1002)
            {
                if (sureIndex == 0)
                {
                    enterYes.Play(keyPressSource);
                    StartCoroutine(HintDone(true));
                }
                else
                {
                    enterNo.Play(keyPressSource);
                    StartCoroutine(ShowStep1001Hint());
                }
            }

            if (currentProgress == 100)
            {
                currentProgress = 3;
                StartCoroutine(ShowSureQuestion(true));
            }

            if (currentProgress == 1111)
            {
                StartCoroutine(PowerSurge());
            }
            else if (currentProgress == 1112)
            {
                StartCoroutine(StartAlarm());
            }

            // The final year entry accepts 1984. It resets the year, starts the cassette ejection
            // and saves step 19.
            if (currentProgress == 7 && year == 1984)
            {
                puzzleWin.Play(keyPressSource);

                year = 1900;
                StartCoroutine(CasseteEject());

                CurrentPuzzleStep = 19;
            }
            else if (currentProgress == 7)
            {
                puzzleFail.Play(keyPressSource);
                foreach (var yearText in yearTexts)
                {
                    StartCoroutine(flashRed(yearText));
                }
            }

            // Enter on the open hint of a door that is not yet done asks the hatch confirm
            // question (state 1002). Door 3 has no hint and instead opens the last puzzle.
            if (currentProgress == 1001 && doorIndex != 3 && hintShowing &&
                ((doorIndex == 0 && !boneDone) ||
                 (doorIndex == 1 && !fleshDone) ||
                 (doorIndex == 2 && !bloodDone)))
            {
                foreach (var hint in hints)
                {
                    hint.SetActive(false);
                }

                StartCoroutine(CheckHintDone());
            }
            else if (currentProgress == 1001 && doorIndex == 3)
            {
                StartCoroutine(ShowLastPuzzle());
            }

            // All four letters must match the chosen variant's code while the code entry is up.
            // When the coffin view is up instead, Enter switches to the code entry.
            if (currentProgress == 6 && codeCharacters[0] == chosenCharacterSequence[0] &&
                codeCharacters[1] == chosenCharacterSequence[1] &&
                codeCharacters[2] == chosenCharacterSequence[2] &&
                codeCharacters[3] == chosenCharacterSequence[3] && !hintShowing)
            {
                puzzleWin.Play(keyPressSource);
                StartCoroutine(HintDone());
            }
            else if (currentProgress == 6 && !hintShowing)
            {
                puzzleFail.Play(keyPressSource);
                foreach (var codeText in codeTexts)
                {
                    StartCoroutine(flashRed(codeText));
                }
            }
            else if (currentProgress == 6)
            {
                StartCoroutine(ShowCoffinSecurityQuestion());
            }

            // A second Enter during the hatch blink skips straight to the door's hint.
            if (currentProgress == 1001 && hatchShowing)
            {
                hatchShowing = false;
                StopCoroutine(nameof(BlinkHatch));
                StartCoroutine(ShowStep1001Hint());
                hatchSpriteRenderer.gameObject.SetActive(false);
            }
            else if (currentProgress == 1001 && doorIndex >= 0 && doorIndex < 3 && !hintShowing)
            {
                foreach (var hint in hints)
                {
                    hint.SetActive(false);
                }

                if (!doorsDoneList[doorIndex])
                {
                    // The BackArrow hint and zoom listener are added only once. CheckZoomHatch
                    // removes both on the next base-node selection.
                    if (firstTimeHatch)
                    {
                        firstTimeHatch = false;
                        TutorialManager.instance.RemoveIdentifier("BackArrow");
                        TutorialManager.instance.ActivateHint("BackArrow", 20f);
                        CameraManager3D.instance.baseNode.onNodeSelected += CheckZoomHatch;
                    }

                    StartCoroutine(nameof(BlinkHatch));
                    hatchShowing = true;
                    imageStart.gameObject.SetActive(true);
                    imageStart.GetComponent<SpriteRenderer>().enabled = false;
                    screenText.text = "";
                    isInteractable = false;

                    // Uses message 32, the start-screen loading bar and textStart. The prompt is a
                    // single space, so the default continue text is not used.
                    StartCoroutine(ShowText(localisedMessages[32], true, " ",
                        loadingFillStart, loadingBarStart, textStart, 5, false));

                    step1001Texts[0].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    StartCoroutine(ShowStep1001Hint());
                }

                // Door 0 always reopens TeethPuzzle. Doors 1 and 2 open their puzzles only the
                // first time, before doorsDoneList is set below.
                if (!doorsDoneList[doorIndex] && doorIndex == 1)
                    FindObjectOfType<DiaPuzzle>().Open();

                if (doorIndex == 0)
                    TeethPuzzle.instance.Open();

                if (!doorsDoneList[doorIndex] && doorIndex == 2)
                {
                    ComputerPrinterBehaviour.instance.Open();
                }

                doorsDoneList[doorIndex] = true;

                // Once all three flags are true, the last row is revealed, and the arrow keys
                // start including it.
                if (doorsDone == false && boneDone && bloodDone && fleshDone)
                {
                    doorsDone = true;
                    step1001Texts[3].gameObject.SetActive(true);
                }
            }
        }

        if (currentProgress == 1 && interactables.IndexOf(interactable) == 2 &&
            isInteractable)
        {
            TutorialManager.instance.DeactivateHint("UpButton");

            // Raises the selected digit without carrying into the next one. initDigit is the digit
            // one place higher; if the addition changed it, the carry is taken back. Example: year
            // 1909 with currentYearIndex 3 gives initDigit 0 (the tens digit); 1909 + 1 = 1910
            // makes it 1, so 10 is subtracted, leaving 1900, and the units wrap from 9 to 0.
            int initDigit = Mathf.FloorToInt(year %
                                             Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1));
            year = (year + (int)Mathf.Pow(10, 3 - currentYearIndex)) % 10000;
            if (initDigit != Mathf.FloorToInt(year %
                                              Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1)))
            {
                year = (year - (int)Mathf.Pow(10, 3 - currentYearIndex + 1)) % 10000;
            }

            UpdateYear();
        }

        if (currentProgress == 1 && interactables.IndexOf(interactable) == 4 &&
            isInteractable)
        {
            // Lowers the selected digit without borrowing. Adding 10000 before the modulo keeps
            // the value non-negative. Example: 1900 at index 3 becomes 1899, which changes the
            // tens digit from 0 to 9, so 10 is added back, giving 1909. At index 0, 1900 becomes
            // 10900 % 10000 = 900.
            int initDigit = Mathf.FloorToInt(year %
                                             Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1));
            year = (year - (int)Mathf.Pow(10, 3 - currentYearIndex) + 10000) % 10000;
            if (initDigit != Mathf.FloorToInt(year %
                                              Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1)))
            {
                year = (year + (int)Mathf.Pow(10, 3 - currentYearIndex + 1)) % 10000;
            }

            UpdateYear();
        }

        if (currentProgress == 1 && interactables.IndexOf(interactable) == 3 &&
            isInteractable)
        {
            // The old digit keeps a plain bold style before the selection moves; the new one gets
            // the pulsing underline.
            yearTexts[currentYearIndex].fontStyle = FontStyles.Bold;

            // Adding 4 before the modulo keeps the result non-negative, so index 0 wraps to 3.
            currentYearIndex = (currentYearIndex - 1 + 4) % 4;
            yearTexts[currentYearIndex].fontStyle = FontStyles.Underline;

            StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }

        if (currentProgress == 1 && interactables.IndexOf(interactable) == 5 &&
            isInteractable)
        {
            yearTexts[currentYearIndex].fontStyle = FontStyles.Bold;

            currentYearIndex = (currentYearIndex + 1 + 4) % 4;
            yearTexts[currentYearIndex].fontStyle = FontStyles.Underline;

            StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }

        // Confirming the hint question leads through Progress to the sure question and hides the
        // blinking square.
        if (currentProgress == 2 && interactables.IndexOf(interactable) == 0
            && isInteractable)
        {
            Progress();

            hint.enabled = false;
        }

        if (currentProgress == -13 && interactables.IndexOf(interactable) == 0 && isInteractable)
        {
            Progress();
        }

        if (currentProgress == 3 || currentProgress == 1002)
        {
            if (interactables.IndexOf(interactable) == 3 && isInteractable)
            {
                // With two options, (sureIndex + 1) % 2 and (sureIndex + 3) % 2 both toggle. Left
                // and right therefore behave the same.
                sureIndex = (sureIndex + 1) % 2;
                UpdateSureText();
            }
        }

        if (currentProgress == 3 || currentProgress == 1002)
        {
            if (interactables.IndexOf(interactable) == 5 && isInteractable)
            {
                sureIndex = (sureIndex + 3) % 2;
                UpdateSureText();
            }
        }

        // State 3 serves three questions, chosen by chessDone and timeDone. Before chess, yes goes
        // on to ShowConfirm and no returns to the hint question. After chess, the first question
        // leads to ShowLastMessage or EndTriggered, and the second leads to ShowFinalTask or back
        // to the first question.
        if (currentProgress == 3 && interactables.IndexOf(interactable) == 0
            && isInteractable)
        {
            if (!chessDone)
            {
                foreach (var sureText in sureTexts)
                {
                    sureText.enabled = false;
                }

                if (sureIndex == 0)
                {
                    enterYes.Play(keyPressSource);
                    Progress();
                }
                else
                {
                    enterNo.Play(keyPressSource);
                    StartCoroutine(ShowHintQuestion());
                    currentProgress = 2;
                    sureIndex = 0;
                    UpdateSureText();
                }
            }
            else if (!timeDone)
            {
                foreach (var sureText in sureTexts)
                {
                    sureText.enabled = false;
                }


                if (sureIndex == 0)
                {
                    enterYes.Play(keyPressSource);
                    sureIndex = 0;
                    UpdateSureText();
                    StartCoroutine(ShowLastMessage());
                }
                else
                {
                    enterNo.Play(keyPressSource);
                    sureIndex = 0;
                    UpdateSureText();
                    EndTriggered();
                }
            }
            else
            {
                foreach (var sureText in sureTexts)
                {
                    sureText.enabled = false;
                }

                if (sureIndex == 0)
                {
                    enterYes.Play(keyPressSource);
                    StartCoroutine(ShowFinalTask());
                }
                else
                {
                    enterNo.Play(keyPressSource);
                    sureIndex = 0;
                    UpdateSureText();
                    StartCoroutine(ShowSureQuestion(true));
                    timeDone = false;
                }
            }
        }

        // State 5 shows hint images by hintTextIndex. At index 5, AudioDone is called instead.
        if (currentProgress == 5 && interactables.IndexOf(interactable) == 0
            && isInteractable)
        {
            if (!hintShowing)
            {
                if (hintTextIndex == 5)
                {
                    AudioDone();
                }
                else
                {
                    StartCoroutine(ShowStatic(hintImages1[hintTextIndex], hintRenderer));
                    hintShowing = true;
                }
            }
        }

        if (currentProgress == 5 && interactables.IndexOf(interactable) == 1
            && isInteractable)
        {
            if (hintShowing)
            {
                hintRenderer.sprite = null;
                hintShowing = false;
            }
        }

        if (currentProgress == 6 && interactables.IndexOf(interactable) == 4
            && isInteractable)
        {
            // Steps the letter back with wrap-around. For 'A' (65), (65 + 25 - 65) % 26 + 65 = 90,
            // which is 'Z'.
            codeCharacters[charIndex] =
                (char)((codeCharacters[charIndex] + 25 - 65) % 26 + 65);
            codeTexts[charIndex].text = codeCharacters[charIndex].ToString();
        }

        if (currentProgress == 6 && interactables.IndexOf(interactable) == 2
            && isInteractable)
        {
            // Steps the letter forward with wrap-around. For 'Z' (90), (90 + 1 - 65) % 26 = 0, so
            // the result is 65, 'A'.
            codeCharacters[charIndex] =
                (char)((codeCharacters[charIndex] + 1 - 65) % 26 + 65);
            codeTexts[charIndex].text = codeCharacters[charIndex].ToString();
        }

        if (currentProgress == 6 && interactables.IndexOf(interactable) == 3
            && isInteractable)
        {
            codeTexts[charIndex].fontStyle = FontStyles.Bold;

            // Same wrap rule as the year digits: the cursor moves over four letters, and index 0
            // goes to 3.
            charIndex = (charIndex - 1 + 4) % 4;
            codeTexts[charIndex].fontStyle = FontStyles.Underline;

            if (underLineRoutine != null)
                StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(codeTexts[charIndex]));
        }

        if (currentProgress == 6 && interactables.IndexOf(interactable) == 5
            && isInteractable)
        {
            codeTexts[charIndex].fontStyle = FontStyles.Bold;

            charIndex = (charIndex + 1 + 4) % 4;
            codeTexts[charIndex].fontStyle = FontStyles.Underline;

            if (underLineRoutine != null)
                StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(codeTexts[charIndex]));
        }


        // Moves the selection right, but only while the list is up and no hint is open. The old
        // row is reset to white first, because the blink may have been stopped while green.
        if (currentProgress == 1001 && interactables.IndexOf(interactable) == 5 && isInteractable &&
            !hintShowing)
        {
            step1001Texts[doorIndex].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            if (blinkGreen != null)
                StopCoroutine(blinkGreen);
            step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>().color = Color.white;
            step1001Texts[doorIndex].GetComponentInChildren<TMP_Text>().color = Color.white;

            // The modulo skips the last row until doorsDone is set. With four rows, row 2 wraps to
            // 0 before doorsDone; afterwards row 2 goes to 3 and row 3 wraps to 0.
            if (doorsDone)
                doorIndex = (doorIndex + 1) % (step1001Texts.Count);
            else
                doorIndex = (doorIndex + 1) % (step1001Texts.Count - 1);


            step1001Texts[doorIndex].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            blinkGreen = StartCoroutine(BlinkGreen(step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>()));
        }

        if (currentProgress == 1001 && interactables.IndexOf(interactable) == 3 && isInteractable &&
            !hintShowing)
        {
            if (blinkGreen != null)
                StopCoroutine(blinkGreen);
            step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>().color = Color.white;
            step1001Texts[doorIndex].GetComponentInChildren<TMP_Text>().color = Color.white;
            step1001Texts[doorIndex].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            // Moving left uses the same rule. Before doorsDone, row 0 wraps to 2; afterwards it
            // wraps to 3.
            if (doorsDone)
                doorIndex = (doorIndex - 1 + (step1001Texts.Count)) % (step1001Texts.Count);
            else
                doorIndex = (doorIndex - 1 + (step1001Texts.Count - 1)) % (step1001Texts.Count - 1);


            step1001Texts[doorIndex].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            blinkGreen = StartCoroutine(BlinkGreen(step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>()));
        }

        // The final year entry in state 7 uses the same non-carrying digit arithmetic as the year
        // question in state 1.
        if (currentProgress == 7 && interactables.IndexOf(interactable) == 2
            && isInteractable)
        {
            int initDigit = Mathf.FloorToInt(year %
                                             Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1));
            year = (year + (int)Mathf.Pow(10, 3 - currentYearIndex)) % 10000;
            if (initDigit != Mathf.FloorToInt(year %
                                              Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1)))
            {
                year = (year - (int)Mathf.Pow(10, 3 - currentYearIndex + 1)) % 10000;
            }

            UpdateYear();
        }

        if (currentProgress == 7 && interactables.IndexOf(interactable) == 4
            && isInteractable)
        {
            int initDigit = Mathf.FloorToInt(year %
                                             Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1));
            year = (year - (int)Mathf.Pow(10, 3 - currentYearIndex) + 10000) % 10000;
            if (initDigit != Mathf.FloorToInt(year %
                                              Mathf.Pow(10, 3 - currentYearIndex + 2) / Mathf.Pow(10, 3 - currentYearIndex + 1)))
            {
                year = (year + (int)Mathf.Pow(10, 3 - currentYearIndex + 1)) % 10000;
            }

            UpdateYear();
        }

        if (currentProgress == 7 && interactables.IndexOf(interactable) == 3
            && isInteractable)
        {
            yearTexts[currentYearIndex].fontStyle = FontStyles.Bold;

            currentYearIndex = (currentYearIndex - 1 + 4) % 4;
            yearTexts[currentYearIndex].fontStyle = FontStyles.Underline;

            StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }

        if (currentProgress == 7 && interactables.IndexOf(interactable) == 5
            && isInteractable)
        {
            yearTexts[currentYearIndex].fontStyle = FontStyles.Bold;

            currentYearIndex = (currentYearIndex + 1 + 4) % 4;
            yearTexts[currentYearIndex].fontStyle = FontStyles.Underline;

            StopCoroutine(underLineRoutine);
            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }

        // State 8 is a yes/no question whose arrows toggle like the others. Only the first option
        // reacts to Enter; it advances and runs endSequence.
        if (currentProgress == 8 && interactables.IndexOf(interactable) == 3
            && isInteractable)
        {
            sureIndex = (sureIndex + 1) % 2;
            UpdateSureText();
        }

        if (currentProgress == 8 && interactables.IndexOf(interactable) == 5
            && isInteractable)
        {
            sureIndex = (sureIndex + 3) % 2;
            UpdateSureText();
        }

        if (currentProgress == 8 && interactables.IndexOf(interactable) == 0
            && isInteractable)
        {
            if (sureIndex == 0)
            {
                enterYes.Play(keyPressSource);
                Progress();

                foreach (var sureText in sureTexts)
                {
                    sureText.enabled = false;
                }

                StartCoroutine(endSequence());
            }
        }
    }

    /// <summary>
    /// Blinks a row and its text green for 0.5 s and white for 0.5 s. It then restarts itself and
    /// updates blinkGreen, so the field always holds the live copy.
    /// </summary>
    IEnumerator BlinkGreen(SpriteRenderer renderer)
    {
        renderer.color = Color.green;
        renderer.GetComponentInChildren<TMP_Text>().color = Color.green;
        yield return new WaitForSeconds(0.5f);
        renderer.color = Color.white;
        renderer.GetComponentInChildren<TMP_Text>().color = Color.white;
        yield return new WaitForSeconds(0.5f);
        blinkGreen = StartCoroutine(BlinkGreen(renderer));
    }


    /// <summary>
    /// One-shot listener: it removes itself and the BackArrow hint on the first base-node
    /// selection.
    /// </summary>
    void CheckZoomHatch(bool selected, CameraNode node)
    {
        CameraManager3D.instance.baseNode.onNodeSelected -= CheckZoomHatch;
        TutorialManager.instance.DeactivateHint("BackArrow");
    }

    /// <summary>
    /// Waits one frame, then opens the hint for doorIndex in state 1001 and hides the selection
    /// list. Doors 0 to 2 use messages 14 to 16. A finished door offers only the return prompt; an
    /// unfinished one also offers Enter.
    /// </summary>
    IEnumerator ShowStep1001Hint()
    {
        textStart.text = "";
        isInteractable = false;

        yield return null;
        foreach (var sureText in sureTexts)
        {
            sureText.enabled = false;
        }

        hints[doorIndex].SetActive(true);

        currentProgress = 1001;
        hintShowing = true;
        step1001Texts[0].transform.parent.gameObject.SetActive(false);

        if (doorIndex == 0 && boneDone || doorIndex == 1 && fleshDone || doorIndex == 2 && bloodDone)
        {
            yield return StartCoroutine(ShowText(localisedMessages[14 + doorIndex], true, XtoReturn.ToString()));
        }
        else
        {
            yield return StartCoroutine(ShowText(localisedMessages[14 + doorIndex], true, XtoReturnAndEnter.ToString()));
        }
    }


    /// <summary>
    /// Plays each blood frame for 0.3125 s on source 2's cutscene. A list of 16 frames would take 5
    /// s.
    /// </summary>
    IEnumerator ShowAlbert()
    {
        cutsceneBlood.Play(GetComponents<AudioSource>()[2]);
        for (int i = 0; i < bloodAnimation.Count; i++)
        {
            albertImage.sprite = bloodAnimation[i];
            yield return new WaitForSeconds(0.3125f);
        }
    }

    /// <summary>
    /// Clears the screen, glitches it for 3.5 s, then steps through the green frames every 0.4 s.
    /// The last frame stays visible.
    /// </summary>
    IEnumerator ShowBloodGreenEnd()
    {
        yield return new WaitForSeconds(1f);
        screenText.text = "";
        continueText.text = "";
        yield return new WaitForSeconds(1f);
        if (ScreenGlitch.instance != null)
        {
            ScreenGlitch.instance.DoSmallGlitch(new List<Color>() { Color.green, Color.black }, 3.5f, 1f);
        }

        albertImage.enabled = true;

        for (int i = 0; i < bloodGreenImages.Count; i++)
        {
            albertImage.sprite = bloodGreenImages[i];
            yield return new WaitForSeconds(0.4f);
        }

        albertImage.enabled = true;
    }

    /// <summary>
    /// Scrubs ModeRevealAnimation by hand. With the animator speed at 0, the normalized time rises
    /// by 0.02 every 0.1 s, about 50 steps or 5 s. The variant's sprite frames then play at 0.3 s
    /// each.
    /// </summary>
    IEnumerator ShowBloodGreen()
    {
        float timer = 0;
        modeImage.enabled = true;
        var modeAnimator = modeImage.GetComponent<Animator>();
        modeAnimator.speed = 0f;
        modeAnimator.enabled = true;

        while (timer < 1f)
        {
            modeAnimator.Play("ModeRevealAnimation", 0, timer);
            timer += 0.02f;
            yield return new WaitForSeconds(0.1f);
        }

        modeAnimator.enabled = false;


        // Reads GameTokenManager.instance directly, unlike Start, so the manager must exist by
        // this point.
        if (GameTokenManager.instance.id == 1)
        {
            for (int i = 0; i < butterflySPrites.Count; i++)
            {
                modeImage.sprite = butterflySPrites[i];
                yield return new WaitForSeconds(0.3f);
            }
        }
        else
        {
            for (int i = 0; i < beeSprites.Count; i++)
            {
                modeImage.sprite = beeSprites[i];
                yield return new WaitForSeconds(0.3f);
            }
        }

        yield return new WaitForSeconds(0.1f);
        modeImage.enabled = false;
    }


    /// <summary>
    /// Parks the screen at -10000 so no key branch reacts. It plays the blood animation with the
    /// ejection sound, then makes the cassette pickable and has TeethPuzzle move its door.
    /// </summary>
    IEnumerator CasseteEject()
    {
        if (AchievementManager.instance != null)
        {
            AchievementManager.instance.Level13DAchievement2();
        }

        currentProgress = -10000;
        if (ScreenGlitch.instance != null)
        {
            ScreenGlitch.instance.DoSmallGlitch(
                new List<Color>() { Color.red, Color.black }, 3.5f, 1f);
        }

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }

        continueText.text = "";
        screenText.text = "";

        albertImage.enabled = true;
        albertMask.enabled = true;

        casseteEject.Play(cassetteAnimator.GetComponent<AudioSource>());
        yield return StartCoroutine(ShowAlbert());
        cassetteAnimator.enabled = true;
        cassette.enabled = true;
        // Listens for the pickup, which InteractableCompleted handles first and turns into step
        // 20.
        cassette.onInteractableComplete += InteractableCompleted;
        yield return new WaitForSeconds(1f);
        albertImage.enabled = false;
        albertMask.enabled = false;
        StartCoroutine(TeethPuzzle.instance.MoveDoor(true));

        yield return new WaitForSeconds(0.4f);

        yield return new WaitForSeconds(5f);
    }

    /// <summary>
    /// Types message 11, raises the base camera node by 0.5 and zooms out, starts the top
    /// animation, and fades to black after about 5.6 s.
    /// </summary>
    IEnumerator endSequence()
    {
        yield return StartCoroutine(ShowText(localisedMessages[11], true));
        CameraManager3D.instance.baseNode.transform.position += Vector3.up * 0.5f;
        CameraManager3D.instance.baseNode.Offset = 2.5f;
        CameraManager3D.instance.MoveToBaseNode();
        yield return new WaitForSeconds(0.3f);
        topAnimator.enabled = true;
        yield return new WaitForSeconds(5.3f);
        FadeImage.instance.Fade(1, 1, true);
        yield return new WaitForSeconds(3f);
    }

    /// <summary>
    /// Marks the chosen option bold and underlined and the other one bold only. The underline pulse
    /// is restarted on the chosen option.
    /// </summary>
    void UpdateSureText()
    {
        if (sureIndex == 0)
        {
            sureTexts[0].fontStyle = FontStyles.Bold | FontStyles.Underline;
            sureTexts[1].fontStyle = FontStyles.Bold;
        }
        else if (sureIndex == 1)
        {
            sureTexts[1].fontStyle = FontStyles.Bold | FontStyles.Underline;
            sureTexts[0].fontStyle = FontStyles.Bold;
        }

        if (underLineRoutine != null)
            StopCoroutine(underLineRoutine);
        underLineRoutine = StartCoroutine(flashUnderline(sureTexts[sureIndex]));
    }

    /// <summary>
    /// Splits year into four digits with integer division. Example: 1984 gives 1984 / 1000 = 1, 984
    /// / 100 = 9, 84 / 10 = 8 and 4.
    /// </summary>
    void UpdateYear()
    {
        yearTexts[0].text = Mathf.Floor(year % 10000 / 1000).ToString();
        yearTexts[1].text = Mathf.Floor(year % 1000 / 100).ToString();
        yearTexts[2].text = Mathf.Floor(year % 100 / 10).ToString();
        yearTexts[3].text = Mathf.Floor(year % 10).ToString();
    }

    /// <summary>
    /// Boot pause. From a save, fromloading skips the 6.5 s wait. It ends by typing message 8 and
    /// setting -12, which the next Enter passes to Progress.
    /// </summary>
    IEnumerator CustomWait(bool fromloading = false)
    {
        if (!fromloading)
        {
            yield return new WaitForSeconds(6.5f);
        }


        imageStart.gameObject.SetActive(false);
        imageStart.transform.GetChild(2).gameObject.SetActive(false);
        enterDone = true;
        TutorialManager.instance.ActivateHint("EnterButton", 8f);
        StartCoroutine(ShowText(localisedMessages[8], true));
        currentProgress = -12;
    }

    /// <summary>
    /// Starts the screen for the current state, then adds one. Coroutines that end later overwrite
    /// the value: -14 waits in CustomWait, which returns before the increment and ends at -12; -12
    /// plays the cubes and ends at -13; -13 plays the intro and ends at 0. After that, 0, 1 and 2
    /// step through the year, hint and sure questions, and 3 or 678 start ShowConfirm, leaving 4 or
    /// 679.
    /// </summary>
    void Progress(bool fromloading = false)
    {
        if (currentProgress == -14)
        {
            StartCoroutine(CustomWait(fromloading));
            return;
        }

        if (currentProgress == -12)
        {
            StartCoroutine(ShowGIF());
            TutorialManager.instance.DeactivateHint("EnterButton");
        }

        if (currentProgress == -13)
        {
            StartCoroutine(ShowIntro());
        }

        if (currentProgress == 0)
        {
            // The cube loop restarts itself by name, so it must be stopped by name before the
            // cubes are hidden.
            StopCoroutine(nameof(ShowAnimated));

            topCube.gameObject.SetActive(false);
            bottomCube.gameObject.SetActive(false);
            StartCoroutine(ShowYearQuestion());
        }

        if (currentProgress == 1)
        {
            StartCoroutine(ShowHintQuestion());
        }

        if (currentProgress == 2)
        {
            StartCoroutine(ShowSureQuestion());
        }

        if (currentProgress == 3 || currentProgress == 678)
        {
            StartCoroutine(ShowConfirm());
        }

        currentProgress++;
    }

    /// <summary>
    /// Index 0 starts the boot chain through Progress. Any other index just types that message.
    /// </summary>
    public void ShowMessage(int index, bool fromloading = false)
    {
        started = true;

        if (index == 0)
        {
            titleText.text = "Chapter 1: start device";
            Progress(fromloading);
        }
        else
        {
            StartCoroutine(ShowText(localisedMessages[index], true));
        }
    }

    /// <summary>
    /// Pulses an underline every 0.4 s and never ends on its own. Callers keep the handle in
    /// underLineRoutine so they can stop it.
    /// </summary>
    IEnumerator flashUnderline(TMP_Text text)
    {
        while (true)
        {
            text.fontStyle = FontStyles.Underline | FontStyles.Bold;

            yield return new WaitForSeconds(0.4f);

            text.fontStyle = FontStyles.Bold;

            yield return new WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// Flashes red twice over about 0.6 s, then restores white.
    /// </summary>
    IEnumerator flashRed(TMP_Text text)
    {
        text.color = Color.red;
        yield return new WaitForSeconds(0.2f);
        text.color = Color.white;
        yield return new WaitForSeconds(0.2f);
        text.color = Color.red;
        yield return new WaitForSeconds(0.2f);
        text.color = Color.white;
    }

    /// <summary>
    /// Swaps the two start-up frames every 0.5 s by restarting itself.
    /// </summary>
    IEnumerator SwitchSpriteEnter()
    {
        imageStart.sprite = normalStartup;
        yield return new WaitForSeconds(0.5f);
        imageStart.sprite = normalStartupEnter;
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(SwitchSpriteEnter());
    }

    /// <summary>
    /// Stops the cube loop and hides the cubes, then types message 23. State 0 is set only after
    /// typing, so Enter then opens the year question.
    /// </summary>
    IEnumerator ShowIntro()
    {
        started = true;
        StopCoroutine(nameof(ShowAnimated));

        topCube.gameObject.SetActive(false);
        bottomCube.gameObject.SetActive(false);
        yield return StartCoroutine(ShowText(localisedMessages[23], true));
        currentProgress = 0;
    }


    /// <summary>
    /// Starts the cube loop by name, types empty text to block input, shows the cubes for 2 s, then
    /// shows a continue prompt and sets -13.
    /// </summary>
    IEnumerator ShowGIF()
    {
        isInteractable = false;
        StartCoroutine(nameof(ShowAnimated));

        yield return StartCoroutine(ShowText("", false));

        isInteractable = false;
        topCube.gameObject.SetActive(true);
        bottomCube.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);

        yield return StartCoroutine(ShowText("", true));
        isInteractable = true;
        currentProgress = -13;
    }

    /// <summary>
    /// Opens the two cubes 0.06 apart in six 0.1 s steps, holds for 1 s, closes them, waits 0.5 s
    /// and restarts by name.
    /// </summary>
    IEnumerator ShowAnimated()
    {
        for (int i = 0; i < 6; i++)
        {
            yield return new WaitForSeconds(0.1f);
            topCube.transform.localPosition += Vector3.up * 0.01f;
            bottomCube.transform.localPosition -= Vector3.up * 0.01f;
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 6; i++)
        {
            yield return new WaitForSeconds(0.1f);
            topCube.transform.localPosition -= Vector3.up * 0.01f;
            bottomCube.transform.localPosition += Vector3.up * 0.01f;
        }

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(nameof(ShowAnimated));
    }

    /// <summary>
    /// Saves at least step 2, types the year prompt, shows the digits and starts the underline only
    /// if none is running yet.
    /// </summary>
    IEnumerator ShowYearQuestion()
    {
        started = true;
        if (CurrentPuzzleStep < 2)
        {
            CurrentPuzzleStep = 2;
        }

        yield return StartCoroutine(ShowText(localisedMessages[1], true, confirmTranslatable.ToString(),
            null, null, null, 1, true));
        
        TutorialManager.instance.ActivateHint("UpButton", 10f);

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = true;
        }

        if (underLineRoutine == null)
        {
            underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));
        }
    }

    /// <summary>
    /// Saves at least step 3, types message 2 and restarts the blinking square by name, so only one
    /// blink runs.
    /// </summary>
    IEnumerator ShowHintQuestion()
    {
        started = true;

        if (CurrentPuzzleStep < 3)
        {
            CurrentPuzzleStep = 3;
        }

        yield return StartCoroutine(ShowText(localisedMessages[2], true, "", null, null, null, 1, true));

        hint.enabled = true;
        StopCoroutine(nameof(BlinkSquareHint));
        StartCoroutine(nameof(BlinkSquareHint));
    }


    /// <summary>
    /// Alternates hintEmpty and hintFull every 0.5 s until stopped by name.
    /// </summary>
    IEnumerator BlinkSquareHint()
    {
        while (true)
        {
            hint.sprite = hintEmpty;
            yield return new WaitForSeconds(0.5f);
            hint.sprite = hintFull;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Chooses the question text. Early questions use message 3. The end questions use message 20,
    /// or processTimeAltText for id 1, and the last one uses message 21. It always preselects the
    /// second option before any text appears.
    /// </summary>
    IEnumerator ShowSureQuestion(bool lastStep = false, bool lastlastStep = false)
    {
        started = true;
        sureIndex = 1;
        if (!lastStep)
            yield return StartCoroutine(ShowText(localisedMessages[3], false));
        else
        {
            if (!lastlastStep)
            {
                if (GameTokenManager.instance.id == 0)
                {
                    yield return StartCoroutine(ShowText(localisedMessages[20], false));
                }
                else
                {
                    yield return StartCoroutine(ShowText(processTimeAltText.ToString(), false));
                }
            }
            else
                yield return StartCoroutine(ShowText(localisedMessages[21], false));
        }

        foreach (var sureText in sureTexts)
        {
            sureText.enabled = true;
            sureText.fontStyle = FontStyles.Bold;
        }

        if (underLineRoutine != null)
        {
            StopCoroutine(underLineRoutine);
        }

        underLineRoutine = StartCoroutine(flashUnderline(sureTexts[1]));
    }

    /// <summary>
    /// Frames named with "glitch" last 0.1 s and all others 0.5 s.
    /// </summary>
    IEnumerator ShowCorruptedSoul()
    {
        for (int i = 0; i < corruptionAnimation.Count; i++)
        {
            corrputedSoulImage.sprite = corruptionAnimation[i];
            if (corruptionAnimation[i].name.Contains("glitch"))
                yield return new WaitForSeconds(0.1f);
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Releases the wait loop in ShowConfirm.
    /// </summary>
    public void ShowPainting()
    {
        waitingPainting = false;
    }

    /// <summary>
    /// Moves the square to local y 0 and sets state 678. The next Enter goes through Progress back
    /// to ShowConfirm, where the chapter-2 text is retyped.
    /// </summary>
    IEnumerator ReShowSquare()
    {
        familyButtonImage.enabled = false;
        hint.transform.localPosition -= new Vector3(0, hint.transform.localPosition.y, 0);
        isInteractable = false;

        currentProgress = 678;
        yield return StartCoroutine(ShowText(""));
        hint.enabled = true;
        StopCoroutine(nameof(BlinkSquareHint));
        StartCoroutine(nameof(BlinkSquareHint));
    }


    /// <summary>
    /// ShowConfirm polls this every frame; only ShowPainting clears it.
    /// </summary>
    bool waitingPainting = true;
    private bool confirmDoneOnce;

    /// <summary>
    /// These thirteen values add up to exactly 100, so drawing all of them without replacement ends
    /// a ShowText counter at 100%. The same values divided by 20 give the waits, 5 s in total.
    /// </summary>
    private List<int> percentageList = new List<int>()
        { 6, 14, 3, 7, 12, 4, 4, 9, 11, 5, 8, 7, 10 };

    private List<int> percentageListCopy = new List<int>();
    private List<int> waitListCopy = new List<int>();

    /// <summary>
    /// The first confirmation runs the cutscene. It saves step 4 or 5, plays the variant's audio
    /// and the reveal, zooms out and enables the match box. It waits for ShowPainting before typing
    /// the chapter-2 text. Later calls only retype that text.
    /// </summary>
    IEnumerator ShowConfirm()
    {
        hint.enabled = false;
        if (!confirmDoneOnce)
        {
            confirmDoneOnce = true;
            startHelpCompleted = true;
            TutorialManager.instance.DeactivateHint("StartScreen");
            isInteractable = false;
            started = true;
            if (rotatedKnob)
            {
                CurrentPuzzleStep = 5;
            }
            else
            {
                CurrentPuzzleStep = 4;
            }

            screenText.text = "";
            if (GameTokenManager.instance.id == 1)
            {
                cutsceneButterfly.Play(GetComponents<AudioSource>()[2]);
            }
            else
            {
                cutsceneBee.Play(GetComponents<AudioSource>()[2]);
            }


            yield return new WaitForSeconds(0.3f);

            albertImage.enabled = true;
            albertMask.enabled = true;
            ServoSound.instance.StartScreenCutscene();
            ScreenGlitch.instance.DoSmallGlitch(new List<Color>() { Color.green, Color.black }, 7f, 1f);
            yield return StartCoroutine(ShowBloodGreen());
            albertImage.enabled = false;
            albertMask.enabled = false;

            CameraManager.instance.MoveToBaseNode();

            yield return new WaitForSeconds(1.1f);


            CameraShake.instance.TraumaOverTime(0.2f, 0.5f, 0.4f);
            matchBox.enabled = true;
            matchBoxNode.SetActive(true);
            TutorialManager.instance.ActivateHint("Matches", 3f);
            


            while (waitingPainting)
            {
                yield return null;
            }

            titleText.text = "Chapter 2: family access";
            yield return StartCoroutine(ShowText(localisedMessages[4], true, XtoReturn.ToString(), null, null, null, 1,
                true));
            familyButtonImage.enabled = true;
        }
        else
        {
            isInteractable = false;
            titleText.text = "Chapter 2: family access";
            yield return StartCoroutine(ShowText(localisedMessages[4], true, XtoReturn.ToString(), null, null, null, 1,
                true));
            familyButtonImage.enabled = true;
        }
    }


    /// <summary>
    /// Builds the shown text by appending one character at a time to currentExpression. An '@'
    /// discards everything typed so far and continues after it. A '%' switches to the counter
    /// branch. Afterwards, the continue prompt is typed into continueText.
    /// </summary>
    IEnumerator ShowTextFirst(string text, bool showContinueText = true, string otherContinueText = "")
    {
        continueText.text = "";

        isInteractable = false;

        string currentExpression = "";
        var timer = 0f;
        var parseText = text.Replace("\\n", "\n");
        continueDone = false;

        bool percentageOn = false;
        int percentage = 0;
        int percentageFloat = 0;

        continueText.text = "";
        while (currentExpression.Length < parseText.Length)
        {
            if (percentageOn)
            {
                int randomPercentageIndex = UnityEngine.Random.Range(0, percentageListCopy.Count);
                int waitIndex = UnityEngine.Random.Range(0, waitListCopy.Count);

                percentageFloat += percentageListCopy[randomPercentageIndex];
                percentageListCopy.RemoveAt(randomPercentageIndex);

                if (Mathf.Round(Time.timeSinceLevelLoad * 2) % 2 == 1)
                {
                    screenText.text = currentExpression + percentage + "%/";
                }
                else
                {
                    screenText.text = currentExpression + percentage + "%";
                }

                if (percentage == 100)
                {
                    percentageFloat = 0;
                    percentage = 0;
                    percentageOn = false;

                    currentExpression += "100%";
                }

                yield return new WaitForSeconds(waitListCopy[waitIndex] / 5f);
                waitListCopy.RemoveAt(waitIndex);
            }
            else if (timer > 1f / lettersPerSecond)
            {
                timer -= 1f / lettersPerSecond;

                if (!parseText.Substring(currentExpression.Length, 1).Contains("%") &&
                    !parseText.Substring(currentExpression.Length, 1).Contains("@"))
                {
                    if (!promptAudio.isPlaying)
                    {
                        letterPrompt.Play(promptAudio);
                    }

                    currentExpression +=
                        parseText.Substring(
                            currentExpression.Length, 1);
                }
                else if (parseText.Substring(currentExpression.Length, 1).Contains("@"))
                {
                    parseText = parseText.Substring(currentExpression.Length + 1);
                    currentExpression = "";
                }
                else
                {
                    percentageListCopy = new List<int>(percentageList);
                    waitListCopy = new List<int>(percentageList);
                    percentageOn = true;
                }

                screenText.text = currentExpression;
            }

            timer += Time.deltaTime;

            yield return null;
        }

        if (showContinueText)
        {
            screenText.text = currentExpression;
            currentExpression = "";
            timer = 0;
            if (otherContinueText != "")
                parseText = otherContinueText.Replace("\\n", "\n");
            else
                parseText = continueString.Replace("\\n", "\n");


            while (currentExpression.Length < parseText.Length)
            {
                if (timer > 1f / lettersPerSecond)
                {
                    timer -= 1f / lettersPerSecond;
                    if (!parseText.Substring(currentExpression.Length, 1).Contains("%"))
                    {
                        currentExpression +=
                            parseText.Substring(
                                currentExpression.Length, 1);
                        if (!promptAudio.isPlaying)
                        {
                            letterPrompt.Play(promptAudio);
                        }
                    }
                    else
                    {
                        percentageOn = true;
                    }

                    continueText.text = currentExpression;
                }

                timer += Time.deltaTime;

                yield return null;
            }

            continueText.text = currentExpression;

            continueDone = true;
        }


        isInteractable = true;
    }


    /// <summary>
    /// Resolves the localized string when called, in the current language, and forwards every
    /// argument.
    /// </summary>
    IEnumerator ShowText(LocalizedString localisedText, bool showContinueText = true, string otherContinueText = "",
        Transform loadingBarFill = null, SpriteRenderer loadingBarBorder = null, TMP_Text mP_Text = null,
        float rate = 1.0f, bool shortenText = false)
    {
        yield return ShowText(localisedText.ToString(), showContinueText, otherContinueText,
            loadingBarFill, loadingBarBorder, mP_Text, rate, shortenText);
    }

    /// <summary>
    /// Typewriter core. The full text is set once, and maxVisibleCharacters rises by one every
    /// 1/lettersPerSecond seconds. Optional arguments switch to another text component and loading
    /// bar. Input stays blocked from the first frame until the continue prompt has been typed.
    /// </summary>
    IEnumerator ShowText(string localisedText, bool showContinueText = true, string otherContinueText = "",
        Transform loadingBarFill = null, SpriteRenderer loadingBarBorder = null, TMP_Text mP_Text = null,
        float rate = 1.0f, bool shortenText = false)
    {
        Transform chosenBar = loadingBarFill;
        if (loadingBarFill == null) chosenBar = loadingFill;

        SpriteRenderer chosenSpriteRendererBorder = loadingBarBorder;
        if (loadingBarBorder == null) chosenSpriteRendererBorder = loadingBar;

        TMP_Text screenTextTyping = mP_Text;
        if (mP_Text == null) screenTextTyping = screenText;

        // Turns literal "\n" sequences into line breaks and replaces "<!!!>" with the localized
        // warning in white.
        screenTextTyping.text = localisedText.Replace("\\n", "\n")
            
            .Replace("<!!!>", $"<color=white>{warningString.ToString()}</color>");
        if (shortenText)
            screenText.rectTransform.sizeDelta = new Vector2(44.6f, 12f);
        else
            screenText.rectTransform.sizeDelta = new Vector2(44.6f, 17.34f);

        // Needed so textInfo.characterCount below describes the new text.
        screenTextTyping.ForceMeshUpdate();
        promptAudio.loop = true;
        if (!promptAudio.isPlaying)
        {
            letterPrompt.Play(promptAudio);
        }

        int characterCount = (screenTextTyping).textInfo.characterCount;
        int visibleCount = 0;
        screenTextTyping.maxVisibleCharacters = 0;


        continueText.text = "";

        isInteractable = false;

        string currentExpression = "";
        var timer = 0f;
        var parseText = screenTextTyping.text;
        continueDone = false;

        bool percentageOn = false;
        int percentage = 0;

        continueText.text = "";
        // Keeps looping while characters remain or a counter is running, so a counter at the very
        // end still reaches 100%.
        while (visibleCount < characterCount | percentageOn)
        {
            if (percentageOn)
            {
                // Each step draws one unused increment and one unused wait at random, then removes
                // both. Thirteen draws therefore empty the copies.
                int randomPercentageIndex = UnityEngine.Random.Range(0, percentageListCopy.Count);
                int waitIndex = UnityEngine.Random.Range(0, waitListCopy.Count);

                percentage += percentageListCopy[randomPercentageIndex];
                percentageListCopy.RemoveAt(randomPercentageIndex);

                // Rewrites the four characters ending at the revealed position as a three-digit
                // count and "%". For example, 42 becomes "042%".
                screenTextTyping.text = screenTextTyping.text.Substring(0, visibleCount - 4) +
                                        percentage.ToString("D3") + "%" +
                                        screenTextTyping.text.Substring(visibleCount);

                // Because the increments add up to 100, this is reached exactly on the thirteenth
                // draw. The bar border is then hidden and counting stops.
                if (percentage == 100)
                {
                    chosenSpriteRendererBorder.enabled = false;
                    chosenBar.localScale = new Vector3(0, 1, 1);
                    percentage = 0;
                    percentageOn = false;
                }

                chosenBar.localScale = new Vector3(percentage / 100f, 1, 1);

                yield return new WaitForSeconds(waitListCopy[waitIndex] / 20f);
                waitListCopy.RemoveAt(waitIndex);
            }
            else if (timer > 1f / lettersPerSecond)
            {
                timer -= 1f / lettersPerSecond;

                // An '@' moves the lookup string past it and resets the position, without
                // revealing a character.
                if (parseText.Substring(currentExpression.Length, 1).Contains("@"))
                {
                    parseText = parseText.Substring(currentExpression.Length + 1);
                    currentExpression = "";
                }
                else if (parseText.Substring(currentExpression.Length, 1).Contains("%"))
                {
                    visibleCount += 4;
                    currentExpression +=
                        parseText.Substring(
                            currentExpression.Length, 1);
                    screenTextTyping.maxVisibleCharacters = visibleCount;

                    chosenSpriteRendererBorder.enabled = true;
                    percentageOn = true;
                    ScreenGlitch.instance.DoSmallGlitch(new List<Color>() { Color.green, Color.black }, 5f, 0.5f);
                }
                else
                {
                    // The copies are refilled on every ordinary character, so each later counter
                    // starts with all thirteen values.
                    percentageListCopy = new List<int>(percentageList);
                    waitListCopy = new List<int>(percentageList);

                    visibleCount += 1;
                    currentExpression += parseText.Substring(
                        currentExpression.Length, 1);
                    screenTextTyping.maxVisibleCharacters = visibleCount;
                }
                
            }

            timer += Time.deltaTime;

            yield return null;
        }

        // Ensures the whole text is visible even if the loop ended short of the full count.
        screenTextTyping.maxVisibleCharacters = characterCount;
        continueText.enableAutoSizing = true;
        // An empty otherContinueText selects the default prompt, message 5. Callers pass a single
        // space to get a blank prompt instead.
        if (showContinueText)
        {
            if (otherContinueText != "")
                continueText.text = otherContinueText.Replace("\\n", "\n");
            else
                continueText.text = (localisedMessages[5].ToString()).Replace("\\n", "\n");
        }
        else
        {
            continueText.text = "";
        }

        // The prompt is typed the same way, one visible character per interval. continueDone is
        // set only after it is complete.
        continueText.ForceMeshUpdate();
        characterCount = (continueText).textInfo.characterCount;
        visibleCount = 0;
        continueText.maxVisibleCharacters = 0;

        if (showContinueText)
        {
            currentExpression = "";
            timer = 0;
            while (visibleCount < characterCount)
            {
                if (timer > 1f / lettersPerSecond)
                {
                    timer -= 1f / lettersPerSecond;
                    visibleCount += 1;
                    continueText.maxVisibleCharacters = visibleCount;
                }

                timer += Time.deltaTime;

                yield return null;
            }

            continueDone = true;
        }

        promptAudio.Stop();
        continueText.maxVisibleCharacters = characterCount;
        isInteractable = true;
    }

    /// <summary>
    /// Reported when the painting button is solved. It saves step 5, and rotatedKnob also makes the
    /// first ShowConfirm save 5.
    /// </summary>
    public void PaintingButtonDone()
    {
        familyButtonImage.enabled = false;
        rotatedKnob = true;
        CurrentPuzzleStep = 5;
    }

    /// <summary>
    /// Parks the screen at 123456, where no key branch matches, and shows the step-6 text.
    /// </summary>
    public void PaintingDone()
    {
        familyButtonImage.enabled = false;
        hint.enabled = false;
        currentProgress = 123456;
        StartCoroutine(ShowText(localisedMessages[27], false));
        fanImage.enabled = true;
        fanImage2.enabled = true;
        CurrentPuzzleStep = 6;
    }

    public void SmokeDone()
    {
        fanImage.enabled = false;
        fanImage2.enabled = false;
        StartCoroutine(ShowText(localisedMessages[28], false));
        CurrentPuzzleStep = 7;
    }

    public void FanDone()
    {
        StartCoroutine(ShowText(localisedMessages[29], false));
        CurrentPuzzleStep = 8;
    }

    public void PeekholeDone()
    {
        StartCoroutine(ShowText(localisedMessages[30], false));
        CurrentPuzzleStep = 9;
    }

    /// <summary>
    /// Moves the saved fuse combination forward when this fuse finishes (see LoadStep23 to 29). No
    /// target equals a later condition in the same method, so each call makes at most one
    /// transition.
    /// </summary>
    public void FusePeekholeDone()
    {
        if (CurrentPuzzleStep == 22)
            CurrentPuzzleStep = 23;
        if (CurrentPuzzleStep == 24)
            CurrentPuzzleStep = 26;
        if (CurrentPuzzleStep == 25)
            CurrentPuzzleStep = 27;
        if (CurrentPuzzleStep == 28)
            CurrentPuzzleStep = 29;
    }

    public void FuseSwitchDone()
    {
        if (CurrentPuzzleStep == 22)
            CurrentPuzzleStep = 24;
        if (CurrentPuzzleStep == 23)
            CurrentPuzzleStep = 26;
        if (CurrentPuzzleStep == 25)
            CurrentPuzzleStep = 28;
        if (CurrentPuzzleStep == 27)
            CurrentPuzzleStep = 29;
    }

    public void FuseSliderDone()
    {
        if (CurrentPuzzleStep == 22)
            CurrentPuzzleStep = 25;
        if (CurrentPuzzleStep == 23)
            CurrentPuzzleStep = 27;
        if (CurrentPuzzleStep == 24)
            CurrentPuzzleStep = 28;
        if (CurrentPuzzleStep == 26)
            CurrentPuzzleStep = 29;
    }


    IEnumerator ShowSymbolTask()
    {
        started = true;

        titleText.text = "Chapter 3: ventilation";
        yield return StartCoroutine(ShowText(localisedMessages[5], false));
    }

    /// <summary>
    /// Saves step 30, parks input at -10000, activates EmergencyEndPuzzle and types message 17.
    /// Afterwards, the state-3 handler takes the end-question path.
    /// </summary>
    public IEnumerator ChessCompleted()
    {
        CurrentPuzzleStep = 30;
        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }

        currentProgress = -10000;
        FindObjectOfType<EmergencyEndPuzzle>().Activate();
        yield return StartCoroutine(ShowText(localisedMessages[17], false, "", null, null, null, 1, true));
        emergencyRenderer.enabled = true;

        chessDone = true;
        timeDone = false;
    }

    /// <summary>
    /// Yes to the first end question. timeDone switches the state-3 handler to its last branch
    /// before the final question is typed.
    /// </summary>
    IEnumerator ShowLastMessage()
    {
        timeDone = true;

        currentProgress = 3;
        sureIndex = 0;

        yield return StartCoroutine(ShowSureQuestion(true, true));
    }

    /// <summary>
    /// Types the final instruction for the variant, then sets state 22, where the countdown key and
    /// the back key are handled.
    /// </summary>
    IEnumerator ShowFinalTask()
    {
        if (GameTokenManager.instance.id == 0)
        {
            yield return StartCoroutine(ShowText(localisedMessages[22], true, XtoReturn.ToString()));
        }
        else
        {
            yield return StartCoroutine(ShowText(altEnd, true, XtoReturn.ToString()));
        }

        currentProgress = 22;
    }

    /// <summary>
    /// Saves step 31 and locks zooming. The end question then reopens in state 3.
    /// </summary>
    public void EndTriggered()
    {
        blockZoom = true;
        CurrentPuzzleStep = 31;
        StartCoroutine(StartEndSequence());
    }

    IEnumerator StartEndSequence()
    {
        currentProgress = 3;

        emergencyRenderer.enabled = false;
        yield return StartCoroutine(ShowSureQuestion(true));
    }

    public void FloppyPlaced()
    {
        RenderSettings.fogDensity = 0.03f;
        StartCoroutine(ShowCoffinHint());
    }


    /// <summary>
    /// Saves step 21 and turns fog off before the disc text. FloppyPlacedTrue runs the same text
    /// without either change.
    /// </summary>
    public void FloppyPlaced2()
    {
        CurrentPuzzleStep = 21;
        RenderSettings.fog = false;
        StartCoroutine(Floppy2Text());
    }

    
    public void FloppyPlacedTrue()
    {
        
        StartCoroutine(Floppy2Text());
    }

    /// <summary>
    /// Parks input at 123321 during the disc text and the corrupted-soul frames. It ends at 1111,
    /// where Enter starts PowerSurge.
    /// </summary>
    IEnumerator Floppy2Text()
    {
        currentProgress = 123321;
        cutsceneCS.Play(GetComponents<AudioSource>()[2]);
        yield return StartCoroutine(ShowText(localisedMessages[33], false));
        screenText.text = "";
        corrputedSoulImage.enabled = true;
        corrputedSoulMask.enabled = true;
        ScreenGlitch.instance.DoSmallGlitch(
            new List<Color>() { Color.green, Color.black }, 3.4f, 1f);
        yield return StartCoroutine(ShowCorruptedSoul());
        corrputedSoulImage.enabled = false;
        corrputedSoulMask.enabled = false;

        yield return StartCoroutine(ShowText(localisedMessages[25], true));
        currentProgress = 1111;
    }

    public IEnumerator TransitionAnimation()
    {
        ScreenGlitch.instance.DoSmallGlitch(
            new List<Color>() { Color.green, Color.black }, 4f, 1f);
        yield return null;
    }

    /// <summary>
    /// Types the surge text with zoom-out blocked, then re-enables it. The next base-node selection
    /// or an Enter in state 1112 starts the alarm.
    /// </summary>
    IEnumerator PowerSurge()
    {
        isInteractable = false;
        currentProgress = 1112;

        CameraManager3D.instance.CanZoomOut = false;
        
        yield return StartCoroutine(ShowText(powerSurge.ToString()));
        CameraManager3D.instance.CanZoomOut = true;
        CameraManager3D.instance.baseNode.onNodeSelected += ZoomedOutEmergency;
        isInteractable = true;
    }

    /// <summary>
    /// Any selection event on the base node starts the alarm. StartAlarm unsubscribes this, so it
    /// fires once.
    /// </summary>
    void ZoomedOutEmergency(bool selected, CameraNode node)
    {
        StartCoroutine(StartAlarm());
    }

    /// <summary>
    /// Saves step 22 and sets 1113. It plays the alarm on source 2 and turns the screen red for 2
    /// s, then shakes the camera and opens the vent. It resets the puzzles that take part in the
    /// fuse hunt, disables the match box node, changes the music and types the empty fuse list.
    /// </summary>
    IEnumerator StartAlarm()
    {
        CameraManager3D.instance.baseNode.onNodeSelected -= ZoomedOutEmergency;
        currentProgress = 1113;
        CurrentPuzzleStep = 22;

        FindObjectOfType<TankEvent>().SetTankActive();
        StartCoroutine(FindObjectOfType<FlickerRedLight>().FlickerRed());

        ScreenGlitch.instance.DoSmallGlitch(
            new List<Color>() { Color.red, Color.black }, 7f, 1f);
        screenText.color = Color.red;
        // Looping is turned off before Play and on again after it. The alarm clip keeps looping
        // until TurnOffAlarm fades it.
        GetComponents<AudioSource>()[2].loop = false;
        alarmEvent.Play(GetComponents<AudioSource>()[2]);
        GetComponents<AudioSource>()[2].loop = true;

        CameraManager3D.instance.MoveToBaseNode();

        yield return new WaitForSeconds(2f);

        screenText.color = new Color(0, 1, 0.2805746f);

        ventAnimator.enabled = true;

        CameraShake.instance.AddTrauma(2f);

        blastDoor.Play(FindObjectOfType<FusePuzzle>().GetComponent<AudioSource>());

        FindObjectOfType<SliderPuzzle1>().canPickUpFuse();
        FindObjectOfType<FlickSwitchPuzzle>().CanOpenFuse();
        FindObjectOfType<FlickSwitchPuzzle>().Reset();
        FindObjectOfType<PeekholeDoorPuzzle>().ActivatePreta();
        FindObjectOfType<PeekholeDoorPuzzle>().Reset();
        matchBoxNode.GetComponent<ZoomInteractable>().enabled = false;
        matchBoxNode.GetComponent<Collider>().enabled = false;
        matchBoxNode.GetComponent<CameraNode>().ReactivateCollider = false;
        matchBoxNode.GetComponent<CameraNode>().enabled = false;
        FindObjectOfType<SliderPuzzle1>().Reset();
        StartCoroutine(TurnOffAlarm());
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(newMusic));
        yield return StartCoroutine(ShowText(ComposeFuseText(false, false, false), false));
    }


    /// <summary>
    /// After 4 s, fades source 2 to 0.1 over 12 s. This uses DOTween's DOFade on the AudioSource,
    /// which tweens its volume.
    /// </summary>
    IEnumerator TurnOffAlarm()
    {
        yield return new WaitForSeconds(4f);
        GetComponents<AudioSource>()[2].DOFade(0.1f, 12f);
    }

    IEnumerator ShowFirstHint()
    {
        started = true;

        titleText.text = "Chapter 4: examine disc";
        yield return StartCoroutine(ShowText(localisedMessages[8]));
    }

    /// <summary>
    /// Plays every coffin frame once at 0.5 s each, then loops frames 8 and 9 forever. coffinImages
    /// needs at least 10 entries.
    /// </summary>
    IEnumerator ShowCoffin()
    {
        foreach (var image in coffinImages)
        {
            coffinRenderer.sprite = image;
            yield return new WaitForSeconds(0.5f);
        }

        while (true)
        {
            coffinRenderer.sprite = coffinImages[8];
            yield return new WaitForSeconds(0.5f);
            coffinRenderer.sprite = coffinImages[9];
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Loops only frames 8 and 9 with a sound on each, with no intro. Used when restoring step 10.
    /// </summary>
    IEnumerator ShowCoffinFast()
    {
        while (true)
        {
            coffinRenderer.sprite = coffinImages[8];
            redLight.Play(coffinRenderer.GetComponent<AudioSource>());
            yield return new WaitForSeconds(0.5f);
            coffinRenderer.sprite = coffinImages[9];
            redLight.Play(coffinRenderer.GetComponent<AudioSource>());
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator ShowAgain()
    {
        while (true)
        {
            redLight.Play(coffinRenderer.GetComponent<AudioSource>());
            coffinRenderer.sprite = coffinImages[8];
            yield return new WaitForSeconds(0.5f);
            coffinRenderer.sprite = coffinImages[9];
            redLight.Play(coffinRenderer.GetComponent<AudioSource>());
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Saves step 10 and hides the code entry. The first time it plays the emergency text and the
    /// coffin animation with a 5.4 s glitch. It ends in state 6 with hintShowing set, so the next
    /// Enter opens the code entry.
    /// </summary>
    IEnumerator ShowCoffinHint(bool firstTime = true)
    {
        screenText.text = "";
        continueText.text = "";
        CurrentPuzzleStep = 10;
        titleText.text = "Chapter 5: enable sound";
        codeTexts[0].transform.parent.parent.gameObject.SetActive(false);
        isInteractable = false;
        if (firstTime)
        {
            cutsceneCoffin.Play(GetComponents<AudioSource>()[2]);
            yield return StartCoroutine(ShowText(emergency, false));
            coffinRenderer.enabled = true;
            screenText.text = "";
            continueText.text = "";
            StartCoroutine(nameof(ShowCoffin));
            ScreenGlitch.instance.DoSmallGlitch(
                new List<Color>() { Color.green, Color.black }, 5.4f, 1f);
            yield return new WaitForSeconds(5f);
        }
        else
        {
            coffinRenderer.enabled = true;
            screenText.text = "";
            continueText.text = "";
        }

        screenText.text = "";
        hintShowing = true;
        currentProgress = 6;
        yield return StartCoroutine(ShowText("", true, communicateAndEnter.ToString()));
    }

    /// <summary>
    /// Switches from the coffin view to the code entry. The cursor starts on the first letter, and
    /// hintShowing is cleared so Enter checks the code.
    /// </summary>
    IEnumerator ShowCoffinSecurityQuestion()
    {
        coffinRenderer.enabled = false;
        hintShowing = false;
        backgroundHint.enabled = false;
        letterHint.enabled = false;

        yield return StartCoroutine(ShowText(localisedMessages[7], true,
            XtoReturnAndEnter.ToString(), null, null, null, 1, true));
        codeTexts[0].transform.parent.parent.gameObject.SetActive(true);
        charIndex = 0;
        codeTexts[charIndex].fontStyle = FontStyles.Underline;

        if (underLineRoutine != null)
        {
            StopCoroutine(underLineRoutine);
        }
        underLineRoutine = StartCoroutine(flashUnderline(codeTexts[charIndex]));
    }

    /// <summary>
    /// Shows message 35 at once at full length, replacing whatever is on screen.
    /// </summary>
    public void ChessReady()
    {
        screenText.text = localisedMessages[35].ToString().Replace("\\n", "\n");
        screenText.ForceMeshUpdate();
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }

    /// <summary>
    /// Marks door 0 done from the teeth puzzle and returns to the selection list at 1001. It saves
    /// at least step 11 but does not update the door combination steps.
    /// </summary>
    public IEnumerator TeethDone()
    {
        boneDone = true;
        hints[0].GetComponent<SpriteRenderer>().sprite = completedHintsIcon[0];
        step1001Texts[0].GetComponentInChildren<SpriteRenderer>().sprite = completedHintsIconWhite[0];
        step1001Texts[0].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }

        foreach (var sureText in sureTexts)
        {
            sureText.enabled = false;
        }

        hatchSpriteRenderer.gameObject.SetActive(false);

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }

        if (CurrentPuzzleStep < 11)
        {
            CurrentPuzzleStep = 11;
        }

        titleText.text = "Chapter 5: enable sound";

        backgroundHint.enabled = false;
        letterHint.enabled = false;

        codeTexts[0].transform.parent.parent.gameObject.SetActive(false);

        hintShowing = false;
        hatchShowing = false;
        screenText.text = "";
        hints[0].gameObject.SetActive(false);

        StartCoroutine(ShowText(localisedMessages[13], false));

        currentProgress = 1001;
        if (blinkGreen != null)
            StopCoroutine(blinkGreen);

        step1001Texts[0].transform.parent.gameObject.SetActive(true);

        blinkGreen = StartCoroutine(BlinkGreen(step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>()));

        step1001Texts[doorIndex].fontStyle = FontStyles.Bold;
        step1001Texts[doorIndex].fontStyle = FontStyles.Underline;

        if (underLineRoutine != null)
            StopCoroutine(underLineRoutine);
        underLineRoutine = StartCoroutine(flashUnderline(step1001Texts[doorIndex]));
        yield return null;
    }

    /// <summary>
    /// Asks about the hatch of the selected door, using the text for door 0, 1 or 2. It preselects
    /// the second option, so a plain Enter does not confirm.
    /// </summary>
    IEnumerator ShowHatchQuestion(int index = 0)
    {
        isInteractable = false;

        started = true;
        sureIndex = 1;

        string textToShow = "";
        if (doorIndex == 0)
        {
            textToShow = collectedBoneString.ToString();
        }
        else if (doorIndex == 2)
        {
            textToShow = collectedBloodString.ToString();
        }
        else if (doorIndex == 1)
        {
            textToShow = collectedFleshString.ToString();
        }

        yield return StartCoroutine(ShowText(textToShow, false));

        foreach (var sureText in sureTexts)
        {
            sureText.enabled = true;
            sureText.fontStyle = FontStyles.Bold;
        }


        if (underLineRoutine != null)
        {
            StopCoroutine(underLineRoutine);
        }

        underLineRoutine = StartCoroutine(flashUnderline(sureTexts[1]));
    }

    /// <summary>
    /// State 1002 makes the arrows toggle the answer and Enter take the answer branch in
    /// InteractableCompleted.
    /// </summary>
    IEnumerator CheckHintDone()
    {
        currentProgress = 1002;
        isInteractable = false;

        yield return StartCoroutine(ShowHatchQuestion());
    }

    /// <summary>
    /// Returns to the selection list. With settingDone it first records the selected door as done
    /// and moves the saved combination step forward. Example: at step 12 (door 0 done), finishing
    /// door 2 saves 16; at step 11, finishing door 1 saves 11 + 1 + 1 = 13.
    /// </summary>
    public IEnumerator HintDone(bool settingDone = false)
    {
        isInteractable = false;
        yield return null;
        isInteractable = true;
        if (settingDone)
        {
            if (doorIndex == 0)
            {
                boneDone = true;
            }
            else if (doorIndex == 1)
            {
                fleshDone = true;
            }
            else if (doorIndex == 2)
            {
                bloodDone = true;
            }

            step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>().sprite =
                completedHintsIconWhite[doorIndex];
            step1001Texts[doorIndex].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = false;

            // Reveals the last row as soon as the third door is recorded.
            if (doorsDone == false && boneDone && bloodDone && fleshDone)
            {
                doorsDone = true;
                step1001Texts[3].gameObject.SetActive(true);
            }

            if (CurrentPuzzleStep == 11)
            {
                CurrentPuzzleStep += doorIndex + 1;
            }
            else if (CurrentPuzzleStep == 12 && doorIndex == 1)
            {
                CurrentPuzzleStep = 15;
            }
            else if (CurrentPuzzleStep == 12 && doorIndex == 2)
            {
                CurrentPuzzleStep = 16;
            }
            else if (CurrentPuzzleStep == 13 && doorIndex == 0)
            {
                CurrentPuzzleStep = 15;
            }
            else if (CurrentPuzzleStep == 13 && doorIndex == 2)
            {
                CurrentPuzzleStep = 17;
            }
            else if (CurrentPuzzleStep == 14 && doorIndex == 0)
            {
                CurrentPuzzleStep = 16;
            }
            else if (CurrentPuzzleStep == 14 && doorIndex == 1)
            {
                CurrentPuzzleStep = 17;
            }
            else if (CurrentPuzzleStep == 15 && doorIndex == 2)
            {
                CurrentPuzzleStep = 18;
            }
            else if (CurrentPuzzleStep == 16 && doorIndex == 1)
            {
                CurrentPuzzleStep = 18;
            }
            else if (CurrentPuzzleStep == 17 && doorIndex == 0)
            {
                CurrentPuzzleStep = 18;
            }
        }

        foreach (var sureText in sureTexts)
        {
            sureText.enabled = false;
        }

        hatchSpriteRenderer.gameObject.SetActive(false);

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = false;
        }

        if (CurrentPuzzleStep < 11)
        {
            CurrentPuzzleStep = 11;
        }

        titleText.text = "Chapter 5: enable sound";

        backgroundHint.enabled = false;
        letterHint.enabled = false;

        codeTexts[0].transform.parent.parent.gameObject.SetActive(false);

        hintShowing = false;
        hatchShowing = false;
        screenText.text = "";
        hints[0].gameObject.SetActive(false);

        // Only the first return to the list types message 13. Later returns show it at once, so
        // coming back from a hint is immediate.
        if (firstHint)
        {
            isInteractable = false;
            yield return StartCoroutine(ShowText(localisedMessages[13], false));
            firstHint = false;
        }
        else
        {
            screenText.text = localisedMessages[13].ToString().Replace("\\n", "\n");
            screenText.ForceMeshUpdate();
            screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
            continueText.text = "";
        }

        currentProgress = 1001;
        if (blinkGreen != null)
            StopCoroutine(blinkGreen);

        step1001Texts[0].transform.parent.gameObject.SetActive(true);

        blinkGreen = StartCoroutine(BlinkGreen(step1001Texts[doorIndex].GetComponentInChildren<SpriteRenderer>()));

        step1001Texts[doorIndex].fontStyle = FontStyles.Bold;
        step1001Texts[doorIndex].fontStyle = FontStyles.Underline;

        if (underLineRoutine != null)
            StopCoroutine(underLineRoutine);
        underLineRoutine = StartCoroutine(flashUnderline(step1001Texts[doorIndex]));
    }

    /// <summary>
    /// Cleared by the first HintDone, so later returns skip the typing.
    /// </summary>
    bool firstHint = true;

    public void AudioDone()
    {
    }

    IEnumerator ShowChessPuzzle()
    {
        titleText.text = "Chapter 7: synchronise";

        yield return StartCoroutine(ShowText(localisedMessages[7]));
    }

    public void ChessDone()
    {
        StartCoroutine(ShowLastPuzzle());
    }

    /// <summary>
    /// Stops the tank preview and resets the year to 1900 with the cursor on the first digit. It
    /// types the chapter-8 prompt and then enters state 7.
    /// </summary>
    IEnumerator ShowLastPuzzle()
    {
        FindObjectOfType<TankEvent>().StopPreviewCS();
        year = 1900;
        sureTexts[0].fontStyle = FontStyles.Bold;
        sureTexts[1].fontStyle = FontStyles.Bold;
        UpdateYear();
        step1001Texts[0].transform.parent.gameObject.SetActive(false);

        foreach (var hint in hints)
        {
            hint.SetActive(false);
        }


        yield return StartCoroutine(ShowText(localisedMessages[9], true, XtoReturnAndEnter.ToString(), null, null, null,
            1, true));

        currentProgress = 7;

        foreach (var yearText in yearTexts)
        {
            yearText.enabled = true;
        }

        // The old digit loses its underline before currentYearIndex is reset.
        yearTexts[currentYearIndex].fontStyle = FontStyles.Bold;
        currentYearIndex = 0;
        yearTexts[currentYearIndex].fontStyle = FontStyles.Underline;

        if (underLineRoutine != null)
        {
            StopCoroutine(underLineRoutine);
        }

        underLineRoutine = StartCoroutine(flashUnderline(yearTexts[currentYearIndex]));

        titleText.text = "Chapter 8: unseal device";
    }

    /// <summary>
    /// Types a loading line, then shows each sprite of the chosen set behind a static transition,
    /// 1.3 s apart. It ends on a static transition to an empty image.
    /// </summary>
    public IEnumerator ShowHint(int index)
    {
        hintIndex = index;

        yield return StartCoroutine(ShowText("Loading images...", true, ""));
        yield return new WaitForSeconds(1f);
        screenText.text = "";

        var hintImagesSet = hintImagesAll[index];

        foreach (var hintImage in hintImagesSet)
        {
            StartCoroutine(ShowStatic(hintImage, hintRenderer));
            yield return new WaitForSeconds(1.3f);
        }

        yield return StartCoroutine(ShowStatic(null, hintRenderer));

        hintRenderer.sprite = null;
    }

    /// <summary>
    /// Plays every static frame for two end-of-frame waits, about two frames each, then shows the
    /// target sprite. Passing null clears the renderer.
    /// </summary>
    IEnumerator ShowStatic(Sprite sprite, SpriteRenderer painting)
    {
        for (int i = 0; i < staticImages.Count; i++)
        {
            painting.sprite = staticImages[i];
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        painting.sprite = sprite;
    }

    /// <summary>
    /// In the end question (state 3 with blockZoom), selecting the computer hides the back arrow,
    /// stops zoom-out and locks interaction. Any other selection change shows the arrow again.
    /// </summary>
    private void ComputerSelected(bool selected, CameraNode computerNode)
    {
        if (currentProgress == 3 && blockZoom && selected)
        {
            backArrow.GetComponent<CameraZoomArrow>().DisableArrowVisual();
            backArrow.GetComponent<Image>().enabled = false;
            CameraManager3D.instance.CanZoomOut = false;
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, true);
        }
        else
        {
            backArrow.GetComponent<CameraZoomArrow>().enabled = true;
            backArrow.GetComponent<Image>().enabled = true;
        }
    }

    /// <summary>
    /// Records the fuse and redraws the fuse list in full at once, keeping the fuses already
    /// reported.
    /// </summary>
    public void FirstFuseDone()
    {
        firstFuseDone = true;
        screenText.text = ComposeFuseText(firstFuseDone, secondFuseDone, thirdFuseDone).Replace("\\n", "\n");
        screenText.ForceMeshUpdate();
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }

    public void SecondFuseDone()
    {
        secondFuseDone = true;
        screenText.text = ComposeFuseText(firstFuseDone, secondFuseDone, thirdFuseDone).Replace("\\n", "\n");
        screenText.ForceMeshUpdate();
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }

    public void ThirdFuseDone()
    {
        thirdFuseDone = true;
        screenText.text = ComposeFuseText(firstFuseDone, secondFuseDone, thirdFuseDone).Replace("\\n", "\n");
        screenText.ForceMeshUpdate();
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }
}
