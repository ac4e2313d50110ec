/*
 * Drives a six-button printer whose codes unlock printouts and advance a multistage puzzle. Each
 * press reaches InteractableCompleted as the button's index in interactables and is appended to
 * currentCode. A repeated button or a sixth entry starts ClearCode, and a full entry is compared
 * with each of the nine codes in turn. A match prints its content through printBehaviour, plays a
 * print sound and raises CurrentPuzzleStep without ever lowering it. Initialize replays the
 * LoadStep methods to restore a saved step, while TurnOffTutorial and DelayTutorial manage hints
 * until code 0 is first entered.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class PrinterCodeBehaviour : PuzzleBase
{
    [SerializeField] private List<int> code0;
    [SerializeField] private List<int> code1;
    [SerializeField] private List<int> code2;
    [SerializeField] private List<int> codeLab1;
    [SerializeField] private List<int> codeLab2;
    [SerializeField] private List<int> codeLab3;
    [SerializeField] private List<int> codeLab4;
    [SerializeField] private List<int> codeLab5;
    [SerializeField] private List<int> codeEnd;
    /// <summary>
    /// Filled in Start in a fixed order, so a code's position selects its branch in
    /// InteractableCompleted: 0 intro, 1 whiteboard text, 2 maze, 3 to 7 lab pages, 8 ending. Each
    /// code needs at least six entries, because six positions are read.
    /// </summary>
    private List<List<int>> codes = new List<List<int>>();
    /// <summary>
    /// Button indices entered so far, in order. It never exceeds six, because reaching six triggers
    /// the comparison and ClearCode.
    /// </summary>
    private List<int> currentCode = new List<int>();
    [SerializeField] private Sprite introSprite;

    [SerializeField] private AudioEvent printerAudio;
    private AudioSource myAudio;

    public List<Sprite> labSprites = new List<Sprite>();

    [SerializeField] private GameObject lensNode;

    [SerializeField] private PrinterBehaviour printBehaviour;
    public Sprite mazeSprite;
    public Sprite mazeSpriteAlt;
    public LocalizedString whiteboardText;
    public LocalizedString endText;

    /// <summary>
    /// Makes sure NodeChanged is subscribed only on the first entry of code 1.
    /// </summary>
    private bool showedBee;
    
    [SerializeField] private GameObject bee;

    [SerializeField] private LocalizedString introText1;
    [SerializeField] private LocalizedString introText2;
    [SerializeField] private LocalizedString introText3;
    [SerializeField] private LocalizedString introText4;
    [SerializeField] private List<LocalizedString> lab1Texts;
    
    [SerializeField] private List<LocalizedString> lab2Texts;
    [SerializeField] private List<LocalizedString> lab3Texts;
    [SerializeField] private List<LocalizedString> lab3TextsAlt;

    [SerializeField] private CameraNode zoomedNode;
    [SerializeField] private CameraNode telescopeNode;
    [SerializeField] private SimpleAudioEvent initialPrint;

    /// <summary>
    /// Set by the first entry of code 0 or by LoadStep1. While it is false, TurnOffTutorial swaps
    /// hints and each button press hides the button hint.
    /// </summary>
    private bool tutCompleted;
    /// <summary>
    /// Set by BeeLanded and cleared by BeeDeparted. A full entry while it is true clicks the bee
    /// and clears the flag.
    /// </summary>
    private bool hasBee;
    /// <summary>
    /// Set once the climb has played, so later entries of code 6 stop subscribing
    /// ZoomOutAfterLastLabHint.
    /// </summary>
    private bool labCSTriggered;

    public void BeeLanded()
    {
        hasBee = true;
    }

    public void BeeDeparted()
    {
        hasBee = false;
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Calls LoadStep1 through LoadStepN for saved step N. Most loaders print only when their
    /// number equals the current step, so a reload reissues the latest printout. LoadStep1 and
    /// LoadStep9 print whenever they run.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    protected override void Start()
    {
        base.Start();

        // idVersion chooses between the main and alternate maze image and third lab texts. It
        // stays 0 without a token manager.
        if (GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        // Index i restores step i+1, thirteen steps in all.
        puzzleStepMethods = new List<System.Action>();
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
        puzzleStepMethods.Add(LoadStep11);
        puzzleStepMethods.Add(LoadStep12);
        puzzleStepMethods.Add(LoadStep13);

        codes.Add(code0);
        codes.Add(code1);
        codes.Add(code2);
        codes.Add(codeLab1);
        codes.Add(codeLab2);
        codes.Add(codeLab3);
        codes.Add(codeLab4);
        codes.Add(codeLab5);
        codes.Add(codeEnd);


        // Hints follow this node's selection until LoadStep1 removes the handler. Entering code 0
        // during play leaves it subscribed, which lets its completed-tutorial branch run.
        zoomedNode.onNodeSelected += TurnOffTutorial;
        myAudio = GetComponent<AudioSource>();

        StartCoroutine(DelayTutorial());
    }

    /// <summary>
    /// Restores the finished tutorial: hints are removed, printCount of 1 makes later prints use
    /// the regular printer sound, and the intro is reprinted.
    /// </summary>
    void LoadStep1()
    {
        zoomedNode.onNodeSelected -= TurnOffTutorial;
        tutCompleted = true;
        printCount = 1;
        TutorialManager.instance.DeactivateHint("Printer");
        TutorialManager.instance.DeactivateHint("PrinterButton");
        TutorialManager.instance.DeactivateHint("BackArrow");
        StartCoroutine(printBehaviour.SetupIntro(null, introText1.ToString(), introText2.ToString(), introText3.ToString(),
            introText4.ToString()));
    }

    void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
            StartCoroutine(printBehaviour.SetupText(whiteboardText.ToString()));
    }

    void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            if (idVersion == 0)
            {
                StartCoroutine(printBehaviour.SetupImage(mazeSprite));
            }
            else
            {
                StartCoroutine(printBehaviour.SetupImage(mazeSpriteAlt));
            }
        }    }

    void LoadStep4()
    {
        if (CurrentPuzzleStep == 4)
            StartCoroutine(printBehaviour.SetupLabIntro(labSprites[0], ""));
    }

    void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
            StartCoroutine(printBehaviour.SetupLab(labSprites[1], lab1Texts[0], lab1Texts[1], lab1Texts[2], lab1Texts[3], 2));
    }

    void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
            StartCoroutine(printBehaviour.SetupLab(labSprites[2], lab2Texts[0], lab2Texts[1], lab2Texts[2], lab2Texts[3], 3));

    }

    void LoadStep7()
    {
        if (CurrentPuzzleStep == 7)
        {
            if (idVersion == 0)
            {
                StartCoroutine(printBehaviour.SetupLab(labSprites[3], lab3Texts[0], lab3Texts[1], lab3Texts[2], lab3Texts[3],
                    4));
            }
            else
            {
                StartCoroutine(printBehaviour.SetupLab(labSprites[3], lab3TextsAlt[0], lab3TextsAlt[1], lab3TextsAlt[2], lab3TextsAlt[3],
                    4));

            }

        }
    }

    void LoadStep8()
    {
        if (CurrentPuzzleStep == 8)
            StartCoroutine(printBehaviour.SetupImage(labSprites[4]));
    }

    void LoadStep9()
    {
        StartCoroutine(printBehaviour.SetupText(endText.ToString()));
    }

    void LoadStep10()
    {
        endReady = true;
    }

    /// <summary>
    /// Restores the ending's world changes. The lens door shakes only below step 12, because
    /// LoadStep12 blows it open at that point.
    /// </summary>
    void LoadStep11()
    {
        SearchLightPuzzle.instance.End();
        if (CurrentPuzzleStep < 12)
            FindObjectOfType<LensDoor>().StartShaking();
        EndPumpPuzzle.instance.Reactivate();
        FindObjectOfType<EarPanelPuzzle>().GemReady();
        CorruptedSoulAnims.instance.StopPeekGrabTable();
    }

    /// <summary>
    /// BlowOpenDoor receives false only when exactly step 12 was saved, and true when the save is
    /// further along.
    /// </summary>
    void LoadStep12()
    {
        if (CurrentPuzzleStep == 12)
            FindObjectOfType<LensDoor>().BlowOpenDoor(false);
        else
            FindObjectOfType<LensDoor>().BlowOpenDoor(true);
    }

    void LoadStep13()
    {
    }

    /// <summary>
    /// LoadStep13 does nothing, so reaching step 13 only makes Initialize run every earlier loader.
    /// </summary>
    public void BeeDone()
    {
        CurrentPuzzleStep = 13;
    }

    private bool endReady;
    private int idVersion;
    private int printCount;

    /// <summary>
    /// Until this runs, entering code 8 does nothing. It also raises the step to 10 unless progress
    /// is already past it.
    /// </summary>
    public void EndReady()
    {
        endReady = true;
        if (CurrentPuzzleStep < 10)
            CurrentPuzzleStep = 10;
    }

    /// <summary>
    /// Waits one frame, so the printer hint is activated after Start has returned.
    /// </summary>
    IEnumerator DelayTutorial()
    {
        yield return null;
        //Pulse print
        TutorialManager.instance.ActivateHint("Printer", 8);
    }

    /// <summary>
    /// Before the tutorial is done, zooming in moves the hint from the printer to its buttons, and
    /// zooming out moves it back. After the tutorial is done, zooming out clears the back-arrow
    /// hint and hints the peekhole unless its slider is finished.
    /// </summary>
    void TurnOffTutorial(bool isSelected, CameraNode zoomedNode)
    {
        if (isSelected && !tutCompleted)
        {
            TutorialManager.instance.DeactivateHint("Printer");
            TutorialManager.instance.RemoveIdentifier("PrinterButton");
            TutorialManager.instance.ActivateHint("PrinterButton", 20);
        }
        else if (!tutCompleted)
        {
            TutorialManager.instance.DeactivateHint("PrinterButton");
            TutorialManager.instance.RemoveIdentifier("Printer");
            TutorialManager.instance.RemoveIdentifier("PrinterButton");
            TutorialManager.instance.ActivateHint("Printer", 12);
        }

        if (!isSelected && tutCompleted)
        {
            TutorialManager.instance.DeactivateHint("BackArrow");
            if(!FindObjectOfType<PeekholeUnlockPuzzle>().sliderDone)
                TutorialManager.instance.ActivateHint("Peekhole", 30);
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (!tutCompleted)
        {
            TutorialManager.instance.DeactivateHint("PrinterButton");
        }

        //Condition if the code is already in there, then clear list
        if (currentCode.Contains(interactables.IndexOf(interactable)))
        {
            // A repeated button has just been toggled back up, so the whole entry is cancelled:
            // ClearCode resets every button and empties the list.
            StartCoroutine(ClearCode());
            return;
        }

        currentCode.Add(interactables.IndexOf(interactable));
        // The comparison is position by position, so the same buttons in another order fail. For
        // example, 2,5,1,0,3,4 against a code 2,5,1,0,4,3 scores 4 of 6.
        if (currentCode.Count == 6)
        {
            // Any full entry, matching or not, clicks away a landed bee.
            if (hasBee && FindObjectOfType<BeeAnimations>() != null)
            {
                hasBee = false;
                FindObjectOfType<BeeAnimations>().ClickBee();
            }

            // Every code is checked, so two codes with identical contents would both fire.
            foreach (var code in codes)
            {
                int correct = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (code[i] == currentCode[i])
                    {
                        correct++;
                    }
                }

                if (correct == 6)
                {
                    // IndexOf finds this list by reference, giving its position in codes. Code 0
                    // completes the tutorial once: it unlocks the first peekhole and moves step 0
                    // to 1. Later entries only reprint the intro.
                    if (codes.IndexOf(code) == 0)
                    {
                        if (!tutCompleted)
                        {
                            FindObjectOfType<PeekholeUnlockPuzzle>().activated = true;
                            FindObjectOfType<PeekholeUnlockPuzzle>().Peekhole1Unlocked();
                            //Don't do this if already done
                            tutCompleted = true;
                            TutorialManager.instance.ActivateHint("BackArrow", 35);
                            // Every branch uses this guard: it sets step N only when the current
                            // step is below N+1. Older codes therefore never move progress back,
                            // while later codes can jump ahead; for example, code 2 keeps step 5
                            // as 5 but raises step 1 to 3.
                            if (CurrentPuzzleStep < 2)
                            {
                                CurrentPuzzleStep = 1;
                            }
                        }

                        StartCoroutine(printBehaviour.SetupIntro(null, introText1.ToString(), introText2.ToString(),
                            introText3.ToString(), introText4.ToString()));
                        // The very first printout plays initialPrint and sets printCount; every
                        // later printout plays printerAudio. Each branch repeats this.
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 1)
                    {
                        // Subscribes to the camera's current node, so the bee appears on that
                        // node's next selection change.
                        if (!showedBee)
                            CameraManager3D.instance.currentNode.onNodeSelected += NodeChanged;
                        showedBee = true;
                        
                        if (CurrentPuzzleStep < 3)
                        {
                            CurrentPuzzleStep = 2;
                        }

                        StartCoroutine(printBehaviour.SetupText(whiteboardText.ToString()));
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 2)
                    {
                        if (CurrentPuzzleStep < 4)
                        {
                            CurrentPuzzleStep = 3;
                        }

                        if (idVersion == 0)
                        {
                            StartCoroutine(printBehaviour.SetupImage(mazeSprite));
                        }
                        else
                        {
                            StartCoroutine(printBehaviour.SetupImage(mazeSpriteAlt));
                        }

                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 3)
                    {
                        if (CurrentPuzzleStep < 5)
                        {
                            CurrentPuzzleStep = 4;
                        }

                        StartCoroutine(printBehaviour.SetupLabIntro(labSprites[0], ""));
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 4)
                    {
                        if (CurrentPuzzleStep < 6)
                        {
                            CurrentPuzzleStep = 5;
                        }

                        StartCoroutine(printBehaviour.SetupLab(labSprites[1], lab1Texts[0], lab1Texts[1], lab1Texts[2],
                            lab1Texts[3], 2));
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 5)
                    {
                        if (CurrentPuzzleStep < 7)
                        {
                            CurrentPuzzleStep = 6;
                        }
                        StartCoroutine(printBehaviour.SetupLab(labSprites[2], lab2Texts[0], lab2Texts[1], lab2Texts[2],
                            lab2Texts[3], 3));
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 6)
                    {
                        if (CurrentPuzzleStep < 8)
                        {
                            CurrentPuzzleStep = 7;
                        }

                        if (idVersion == 0)
                        {
                            StartCoroutine(printBehaviour.SetupLab(labSprites[3], lab3Texts[0], lab3Texts[1], lab3Texts[2],
                                lab3Texts[3], 4));
                        }
                        else
                        {
                            StartCoroutine(printBehaviour.SetupLab(labSprites[3], lab3TextsAlt[0], lab3TextsAlt[1], lab3TextsAlt[2],
                                lab3TextsAlt[3], 4));

                        }

                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }


                        // ZoomOutAfterLastLabHint fires on the current node's next selection
                        // change, until the climb has played.
                        if (!labCSTriggered)
                        {
                            CameraManager3D.instance.currentNode.onNodeSelected += ZoomOutAfterLastLabHint;
                        }

                    }

                    if (codes.IndexOf(code) == 7)
                    {
                        if (CurrentPuzzleStep < 9)
                        {
                            CurrentPuzzleStep = 8;
                        }
                        
                        StartCoroutine(printBehaviour.SetupImage(labSprites[4]));
                        if (printCount == 0)
                        {
                            printCount = 1;
                            initialPrint.Play(myAudio);
                        }
                        else
                        {
                            printerAudio.Play(myAudio);
                        }
                    }

                    if (codes.IndexOf(code) == 8)
                    {
                        // Code 8 is ignored until endReady is set by EndReady or LoadStep10.
                        if (endReady) //Completion here
                        {
                            // Step 9 is set and then left within this same call, because the check
                            // below raises anything under 12 to 11.
                            if (CurrentPuzzleStep < 10)
                            {
                                CurrentPuzzleStep = 9;
                            }
                            StartCoroutine(printBehaviour.SetupText(endText.ToString()));
                            if (printCount == 0)
                            {
                                printCount = 1;
                                initialPrint.Play(myAudio);
                            }
                            else
                            {
                                printerAudio.Play(myAudio);
                            }

                            if (CurrentPuzzleStep < 12)
                                CurrentPuzzleStep = 11;
                            SearchLightPuzzle.instance.End();

                            if (CurrentPuzzleStep < 12)
                            {
                                // Removing the handler before adding it keeps lastNodeChanged
                                // subscribed at most once, however often the code is entered.
                                CameraManager.instance.currentNode.onNodeSelected -= lastNodeChanged;
                                CameraManager.instance.currentNode.onNodeSelected += lastNodeChanged;
                            }
                            EndPumpPuzzle.instance.Reactivate();
                            FindObjectOfType<PeekholeUnlockPuzzle>().Peekhole5Unlocked();
                            FindObjectOfType<EarPanelPuzzle>().GemReady();
                            FindObjectOfType<MusicPuzzle>().GemReady();
                            CorruptedSoulAnims.instance.StopPeekGrabTable();
                            lensNode.SetActive(true);
                        }
                    }
                }
            }
            StartCoroutine(ClearCode());
        }
    }

    /// <summary>
    /// Runs once: it unsubscribes on the node's first selection change and starts the lens door
    /// shaking.
    /// </summary>
    void lastNodeChanged(bool selected, CameraNode node)
    {
        node.onNodeSelected -= lastNodeChanged;
        FindObjectOfType<LensDoor>().StartShaking();
    }

    /// <summary>
    /// Raises the step to 12 unless it is already 12 or 13.
    /// </summary>
    public void BeeEscaped()
    {
        if (CurrentPuzzleStep < 12)
            CurrentPuzzleStep = 12;
    }

    /// <summary>
    /// Runs once: it shows the bee and triggers its Move1 animation on the first selection change
    /// after code 1 was first entered.
    /// </summary>
    void NodeChanged(bool selected, CameraNode node)
    {
        node.onNodeSelected -= NodeChanged;
        bee.SetActive(true);
        FindObjectOfType<BeeAnimations>().GetComponent<Animator>().SetTrigger("Move1");

    }

    /// <summary>
    /// Unsubscribes on the first event either way, but plays the climb only on deselection. If the
    /// node was selected instead, labCSTriggered stays false and the next entry of code 6
    /// subscribes again.
    /// </summary>
    void ZoomOutAfterLastLabHint(bool selected, CameraNode node)
    {
        node.onNodeSelected -= ZoomOutAfterLastLabHint;
        if(!selected)
        {
            CorruptedSoulAnims.instance.ClimbWallInNiche();
            labCSTriggered = true;
        }
    }

    /// <summary>
    /// Locks all buttons, waits for any print to finish plus 0.1 s, pops each button up 0.03 s
    /// apart, then clears the entry and unlocks. Every interactable must be a
    /// PrinterPressButtonInteractable. Locked buttons ignore presses, so currentCode cannot change
    /// during the wait.
    /// </summary>
    IEnumerator ClearCode()
    {
        foreach (var interactable in interactables)
        {
            ((PrinterPressButtonInteractable)interactable).canInteract = false;
        }
        while (printBehaviour.isPrinting)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        foreach (var interactable in interactables)
        {
            ((PrinterPressButtonInteractable)interactable).DetermineButtonState();
            yield return new WaitForSeconds(0.03f);
        }

        currentCode.Clear();
        foreach (var interactable in interactables)
        {
            ((PrinterPressButtonInteractable)interactable).canInteract = true;
        }
    }
}
