/*
 * Runs a lab puzzle in two phases. First the player places three ingredients through interactables
 * 0 to 2 and lights a burner through interactables 3 then 4. CurrentPuzzleStep records which
 * combination is in place, so Initialize can replay the matching LoadStep methods on load. Once
 * all four conditions hold, AddLiquid collects three-liquid guesses and compares them with
 * targetSequence, while Progress and Wrong move currentStep up or down and ShowText types the
 * hint. After the last round, Complete starts a chain of button clicks that moves the meat into a
 * pipe and tells SoulMachinePuzzle it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FTRuntime;
using I2.Loc;
using TMPro;
using UnityEngine;

public class LiquidLabPuzzle : PuzzleBase
{
    [SerializeField]
    private GameObject smoke;

    [SerializeField]
    private GameObject fire;

    [SerializeField]
    private GameObject coffee;

    [SerializeField]
    private GameObject water;

    [SerializeField]
    private SpriteRenderer meat;

    /// <summary>
    /// Hint texts shown by CheckProgressionStart, one for each missing condition.
    /// </summary>
    [SerializeField]
    private LocalizedString noHeatText;

    [SerializeField]
    private LocalizedString noCoffeeText;

    [SerializeField]
    private LocalizedString noWaterText;

    [SerializeField]
    private LocalizedString noMeatText;

    [SerializeField]
    private LocalizedString CompletedText;

    /// <summary>
    /// Indexed by currentStep; Progress, Wrong and CheckProgressionStart read entries 0 to 3.
    /// </summary>
    [SerializeField]
    private List<LocalizedString> labTexts;

    /// <summary>
    /// Meat sprites matched by index to Sequences1, Sequences2 and Sequences3. Each list needs at
    /// least three entries, because the index is drawn from 0 to 2.
    /// </summary>
    [SerializeField]
    private List<Sprite> sprites1 = new List<Sprite>();

    [SerializeField]
    private List<Sprite> sprites2 = new List<Sprite>();

    [SerializeField]
    private List<Sprite> sprites3 = new List<Sprite>();

    /// <summary>
    /// Replaces sprites3 in Start when idVersion is 1.
    /// </summary>
    [SerializeField]
    private List<Sprite> sprites3Alt = new List<Sprite>();

    [SerializeField]
    private List<string> texts = new List<string>();

    /// <summary>
    /// AddLiquid lights entry 0 after the first liquid and entry 1 after the second, and turns all
    /// of them off once three are in.
    /// </summary>
    [SerializeField]
    private List<GameObject> indicators;

    [SerializeField]
    private Sprite spriteStart;

    [SerializeField]
    private GameObject meatDone;

    [SerializeField]
    private GameObject meatDoneMoving;

    [SerializeField]
    private GameObject smallMeat1;

    [SerializeField]
    private GameObject smallMeat2;

    [SerializeField]
    private GameObject smallMeat3;

    [SerializeField]
    private GameObject suckMeat;

    [SerializeField]
    private ChangeCameraView2D meatView;

    [SerializeField]
    private TMP_Text labText;

    /// <summary>
    /// Stage of the final meat clicks: 0 before smallMeat1 is pressed, and 2 once the suck button
    /// is shown.
    /// </summary>
    private int meatIndex;

    [SerializeField]
    private SwfClipController pipe;

    [SerializeField]
    private GameObject wrongFlame;

    /// <summary>
    /// Set when the fire is lit through interactable 4 or restored by LoadStep8; it is one of the
    /// four conditions that AddLiquid and CheckProgressionStart test.
    /// </summary>
    public bool fireOn;

    private bool waterReady;

    private bool coffeeReady;

    private bool meatReady;

    /// <summary>
    /// Once true, AddLiquid ignores all input.
    /// </summary>
    private bool completed;

    /// <summary>
    /// Turned on by the moving-meat button; from then on every ButtonInteractable completion is
    /// routed to the meatIndex branch first.
    /// </summary>
    private bool meatSequence;

    /// <summary>
    /// Round of the liquid game, 0 to 3 while playing. Progress raises it, Wrong lowers it, and
    /// reaching 4 calls Complete.
    /// </summary>
    private int currentStep;

    /// <summary>
    /// Target for round 0. Every sequence list is compared on its first three entries only, so each
    /// needs at least three.
    /// </summary>
    [SerializeField]
    private List<int> startSequence = new List<int>();

    [SerializeField]
    private List<int> Sequence1a = new List<int>();

    [SerializeField]
    private List<int> Sequence1b = new List<int>();

    [SerializeField]
    private List<int> Sequence1c = new List<int>();

    [SerializeField]
    private List<int> Sequence2a = new List<int>();

    [SerializeField]
    private List<int> Sequence2b = new List<int>();

    [SerializeField]
    private List<int> Sequence2c = new List<int>();

    [SerializeField]
    private List<int> Sequence3a = new List<int>();

    [SerializeField]
    private List<int> Sequence3b = new List<int>();

    [SerializeField]
    private List<int> Sequence3c = new List<int>();

    /// <summary>
    /// Filled in Start with the a, b and c lists of each round, so one random index picks both the
    /// target and the sprite.
    /// </summary>
    private List<List<int>> Sequences1 = new List<List<int>>();

    private List<List<int>> Sequences2 = new List<List<int>>();

    private List<List<int>> Sequences3 = new List<List<int>>();

    /// <summary>
    /// Liquids added in the current guess; cleared after every third entry.
    /// </summary>
    private List<int> currentSequence = new List<int>();

    /// <summary>
    /// Refers to one of the serialized lists rather than holding a copy of it.
    /// </summary>
    private List<int> targetSequence = new List<int>();

    /// <summary>
    /// Cleared by any wrong guess and never set again in this class; Complete grants the
    /// achievement only while it is still true.
    /// </summary>
    private bool noMistakes = true;

    /// <summary>
    /// The running typewriter coroutine, kept so each new text can stop the old one before both
    /// write maxVisibleCharacters.
    /// </summary>
    private Coroutine showingText;

    [SerializeField]
    private SimpleAudioEvent burnerEvent;

    [SerializeField]
    private SimpleAudioEvent fireBurnerEvent;

    [SerializeField]
    private AudioSource burner;

    [SerializeField]
    private SimpleAudioEvent acidAdded;

    [SerializeField]
    private SimpleAudioEvent cookedAdded;

    [SerializeField]
    private SimpleAudioEvent flameEvent;

    [SerializeField]
    private SimpleAudioEvent pimpleFlesh;

    [SerializeField]
    private SimpleAudioEvent slitherEvent;

    [SerializeField]
    private SimpleAudioEvent slitherEnterTubeEvent;

    [SerializeField]
    private SimpleAudioEvent slitherThroughTubeEvent;

    [SerializeField]
    private SimpleAudioEvent pimpleBrick;

    [SerializeField]
    private SimpleAudioEvent pimplePimple;

    /// <summary>
    /// First and second AudioSource on the first child, set in Start. Acid, flame, flesh and brick
    /// sounds use the first; cooked and progress sounds use the second.
    /// </summary>
    private AudioSource myAudio;

    private AudioSource myOtherAudio;

    /// <summary>
    /// Copied from GameTokenManager in Start; stays 0 when no manager exists.
    /// </summary>
    private int idVersion;

    /// <summary>
    /// Replays saved progress by running the LoadStep methods for indices below CurrentPuzzleStep,
    /// so step 5 calls LoadStep1 to LoadStep5. LoadStep1 to LoadStep6 act only on an exact match
    /// and restore just that ingredient combination. LoadStep7 and LoadStep8 have no such check, so
    /// they run for every step above them. This needs puzzleStepMethods, which Start builds.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    /// <summary>
    /// Step 1 means only water is placed: marks it ready, disables its interactable, shows the
    /// placed renderers and refreshes the hint.
    /// </summary>
    private void LoadStep1()
    {
        if (CurrentPuzzleStep == 1)
        {
            waterReady = true;
            interactables[0].enabled = false;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            water.SetActive(value: true);
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Step 2, meat only; the meat interactable also needs its own SpriteRenderer turned on.
    /// </summary>
    private void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            meatReady = true;
            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Step 3, coffee only.
    /// </summary>
    private void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            coffeeReady = true;
            interactables[2].enabled = false;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            coffee.SetActive(value: true);
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Step 4, water and meat; coffee stays unset, so the hint asks for it.
    /// </summary>
    private void LoadStep4()
    {
        if (CurrentPuzzleStep == 4)
        {
            waterReady = true;
            meatReady = true;
            interactables[0].enabled = false;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            water.SetActive(value: true);
            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer renderer2 in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                renderer2.enabled = true;
            }

            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Step 5, meat and coffee.
    /// </summary>
    private void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
        {
            meatReady = true;
            coffeeReady = true;
            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            interactables[2].enabled = false;
            foreach (Renderer renderer2 in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                renderer2.enabled = true;
            }

            coffee.SetActive(value: true);
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Step 6, water and coffee.
    /// </summary>
    private void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
        {
            waterReady = true;
            coffeeReady = true;
            interactables[0].enabled = false;
            foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                renderer.enabled = true;
            }

            water.SetActive(value: true);
            interactables[2].enabled = false;
            foreach (Renderer renderer2 in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                renderer2.enabled = true;
            }

            coffee.SetActive(value: true);
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// All three ingredients. Runs for step 7 and every later step, but skips the hint from step 9
    /// on because LoadStep9 writes the completed text instead.
    /// </summary>
    private void LoadStep7()
    {
        waterReady = true;
        meatReady = true;
        coffeeReady = true;
        interactables[0].enabled = false;
        water.SetActive(value: true);
        foreach (Renderer renderer in ((PlaceInteractable)interactables[0]).RenderersToEnable)
        {
            renderer.enabled = true;
        }

        interactables[1].enabled = false;
        interactables[1].GetComponent<SpriteRenderer>().enabled = true;
        foreach (Renderer renderer2 in ((PlaceInteractable)interactables[1]).RenderersToEnable)
        {
            renderer2.enabled = true;
        }

        interactables[2].enabled = false;
        foreach (Renderer renderer3 in ((PlaceInteractable)interactables[2]).RenderersToEnable)
        {
            renderer3.enabled = true;
        }

        coffee.SetActive(value: true);
        if (CurrentPuzzleStep < 9)
        {
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Lit fire, restored for step 8 and beyond: the fire animation runs at triple speed,
    /// interactable 3 is moved to x 11.526, and interactables 3 and 4 are disabled.
    /// </summary>
    private void LoadStep8()
    {
        fire.SetActive(value: true);
        fire.GetComponent<Animator>().speed = 3f;
        fireOn = true;
        interactables[3].enabled = false;
        interactables[3].transform.DOLocalMoveX(11.526f, 0.1f);
        interactables[4].enabled = false;
        if (CurrentPuzzleStep < 9)
        {
            CheckProgressionStart();
        }
    }

    /// <summary>
    /// Puzzle solved: the completed text is shown in full at once rather than typed, and completed
    /// blocks AddLiquid. Below step 10 the meatDone button is reactivated, so the final click chain
    /// starts again from its first button; at step 10 it stays hidden.
    /// </summary>
    private void LoadStep9()
    {
        meat.gameObject.SetActive(value: false);
        if (showingText != null)
        {
            StopCoroutine(showingText);
        }

        labText.text = CompletedText.ToString();
        labText.maxVisibleCharacters = labText.text.Length;
        completed = true;
        if (CurrentPuzzleStep < 10)
        {
            meatDone.gameObject.SetActive(value: true);
            meatDone.GetComponent<ButtonInteractable>().enabled = true;
            meatDone.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        }
    }

    /// <summary>
    /// Empty entry that fills index 9 of puzzleStepMethods.
    /// </summary>
    private void LoadStep10()
    {
    }

    /// <summary>
    /// Builds the step table first, because Initialize indexes it. The first child needs at least
    /// two AudioSources, since the GetComponents result is indexed at 1. Sequences1 to Sequences3
    /// are filled after base.Start, each with its a, b and c list in that order, so index k matches
    /// sprite k.
    /// </summary>
    protected override void Start()
    {
        puzzleStepMethods = new List<Action> { LoadStep1, LoadStep2, LoadStep3, LoadStep4, LoadStep5, LoadStep6, LoadStep7, LoadStep8, LoadStep9, LoadStep10 };
        myAudio = base.transform.GetChild(0).GetComponent<AudioSource>();
        myOtherAudio = base.transform.GetChild(0).GetComponents<AudioSource>()[1];
        CheckProgressionStart();
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // An id of 1 swaps in the alternate round-3 sprites; the Sequence3 lists themselves are
        // not swapped.
        if (idVersion == 1)
        {
            sprites3 = sprites3Alt;
        }

        base.Start();
        // Starts the guessing game at round 0 with the fixed start sequence.
        targetSequence = startSequence;
        Sequences1.Add(Sequence1a);
        Sequences1.Add(Sequence1b);
        Sequences1.Add(Sequence1c);
        Sequences2.Add(Sequence2a);
        Sequences2.Add(Sequence2b);
        Sequences2.Add(Sequence2c);
        Sequences3.Add(Sequence3a);
        Sequences3.Add(Sequence3b);
        Sequences3.Add(Sequence3c);
    }

    /// <summary>
    /// One-shot camera handler: removes itself on the first view change, then hides smallMeat1.
    /// </summary>
    private void CheckViewMeat1(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= CheckViewMeat1;
        smallMeat1.SetActive(value: false);
    }

    /// <summary>
    /// Same one-shot pattern; hides both small meats after the camera next changes view.
    /// </summary>
    private void CheckViewMeat2(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= CheckViewMeat2;
        smallMeat2.SetActive(value: false);
        smallMeat1.SetActive(value: false);
    }

    /// <summary>
    /// Routes each finished interaction by its position in interactables. Interactable 3 shows
    /// smoke and enables 4, interactable 4 lights the fire, and 0 to 2 place water, meat and
    /// coffee. CurrentPuzzleStep then encodes the placed set: for example, meat first gives 2, then
    /// water gives 4, then coffee gives 7, and fire gives 8. The meatSequence check comes first, so
    /// later button clicks never fall through to the index tests.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is ButtonInteractable && meatSequence)
        {
            // First click on smallMeat1: it drifts to (1, -7.8) over 15 s, the next view change
            // hides it, and the suck button appears with this method as its handler.
            if (meatIndex == 0)
            {
                interactable.enabled = false;
                UnityEngine.Object.FindObjectOfType<MouseManager>().ClickedMouse(clicked: true);
                slitherEvent.Play(interactable.GetComponent<AudioSource>());
                CameraManager2D.instance.onViewChanged += CheckViewMeat2;
                smallMeat1.transform.DOLocalMove(new Vector3(1f, -7.8f), 15f);
                smallMeat3.SetActive(value: true);
                suckMeat.SetActive(value: true);
                suckMeat.GetComponent<ButtonInteractable>().enabled = true;
                suckMeat.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
                // Jumps straight to 2, so the next button click is read as the suck button.
                meatIndex = 2;
            }
            else if (meatIndex == 1)
            {
                interactable.enabled = false;
                slitherEvent.Play(interactable.GetComponent<AudioSource>());
                smallMeat2.transform.DOLocalMoveX(-29f, 7f);
                CameraManager2D.instance.onViewChanged += CheckViewMeat2;
                smallMeat3.SetActive(value: true);
                suckMeat.SetActive(value: true);
                suckMeat.GetComponent<ButtonInteractable>().enabled = true;
                suckMeat.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
                meatIndex = 2;
            }
            else if (meatIndex == 2)
            {
                CurrentPuzzleStep = 10;
                slitherEnterTubeEvent.Play(interactable.GetComponent<AudioSource>());
                UnityEngine.Object.FindObjectOfType<SoulMachinePuzzle>().FleshDone();
                interactable.GetComponent<Animator>().enabled = true;
                interactable.enabled = false;
                smallMeat3.SetActive(value: false);
                CameraManager2D.instance.onViewChanged += ZoomedOutDone;
            }

            interactable.enabled = false;
        }
        else if (interactables.IndexOf(interactable) == 3)
        {
            burnerEvent.Play(burner);
            interactables[4].enabled = true;
            interactables[4].onInteractableComplete += InteractableCompleted;
            smoke.SetActive(value: true);
            interactable.transform.DOLocalMoveX(11.526f, 0.1f);
            interactable.enabled = false;
            CheckProgressionStart();
        }
        else if (interactables.IndexOf(interactable) == 4)
        {
            fireBurnerEvent.Play(burner);
            smoke.SetActive(value: false);
            fire.SetActive(value: true);
            fire.GetComponent<Animator>().speed = 3f;
            fireOn = true;
            if (CurrentPuzzleStep == 7)
            {
                CurrentPuzzleStep = 8;
            }

            CheckProgressionStart();
        }
        else if (interactables.IndexOf(interactable) == 0)
        {
            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 1;
            }
            else if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 4;
            }
            else if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 6;
            }
            else if (CurrentPuzzleStep == 5)
            {
                CurrentPuzzleStep = 7;
            }

            // Completing the set while the fire already burns goes straight to 8, which LoadStep8
            // restores.
            if (CurrentPuzzleStep == 7 && fireOn)
            {
                CurrentPuzzleStep = 8;
            }

            water.SetActive(value: true);
            waterReady = true;
            CheckProgressionStart();
        }
        else if (interactables.IndexOf(interactable) == 1)
        {
            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 2;
            }
            else if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 4;
            }
            else if (CurrentPuzzleStep == 3)
            {
                CurrentPuzzleStep = 5;
            }
            else if (CurrentPuzzleStep == 6)
            {
                CurrentPuzzleStep = 7;
            }

            if (CurrentPuzzleStep == 7 && fireOn)
            {
                CurrentPuzzleStep = 8;
            }

            meatReady = true;
            CheckProgressionStart();
        }
        else if (interactables.IndexOf(interactable) == 2)
        {
            if (CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 3;
            }
            else if (CurrentPuzzleStep == 1)
            {
                CurrentPuzzleStep = 6;
            }
            else if (CurrentPuzzleStep == 2)
            {
                CurrentPuzzleStep = 5;
            }
            else if (CurrentPuzzleStep == 4)
            {
                CurrentPuzzleStep = 7;
            }

            if (CurrentPuzzleStep == 7 && fireOn)
            {
                CurrentPuzzleStep = 8;
            }

            coffee.SetActive(value: true);
            coffeeReady = true;
            CheckProgressionStart();
        }
        else if (interactable is ButtonInteractable && !interactable.name.Contains("Move"))
        {
            interactable.enabled = false;
            meatDone.gameObject.SetActive(value: false);
            meatDoneMoving.gameObject.SetActive(value: true);
            slitherEvent.Play(meatDoneMoving.GetComponent<AudioSource>());
            meatDoneMoving.GetComponent<AudioSource>().volume = 0.2f;
            // Stores the resting position before the upward offset, so the tween returns to it.
            Vector3 localPosition = meatDoneMoving.transform.localPosition;
            meatDoneMoving.transform.localPosition += Vector3.up;
            meatDoneMoving.transform.DOLocalMove(localPosition, 0.75f).SetEase(Ease.OutBounce);
            meatDoneMoving.GetComponent<ButtonInteractable>().enabled = true;
            meatDoneMoving.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        }
        else if (interactable is ButtonInteractable && interactable.name.Contains("Move"))
        {
            interactable.enabled = false;
            slitherEvent.Play(interactable.GetComponent<AudioSource>());
            meatDoneMoving.transform.DOLocalMoveX(4f, 5f).onComplete += TurnOffMeat;
            smallMeat1.SetActive(value: true);
            smallMeat1.GetComponent<ButtonInteractable>().enabled = true;
            smallMeat1.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
            meatSequence = true;
        }
    }

    private void TurnOffMeat()
    {
        meatDoneMoving.SetActive(value: false);
    }

    /// <summary>
    /// Takes one liquid id per call. The meat squash plays even when conditions are missing, but
    /// the id is recorded only once fire, coffee, water and meat are all ready. Ids 0 to 2 and 3 to
    /// 5 play different sounds; other ids are still recorded, silently. Every third id closes a
    /// guess, which is compared in order with targetSequence: target 2, 0, 4 accepts only 2, then
    /// 0, then 4.
    /// </summary>
    public void AddLiquid(int liquid)
    {
        if (completed)
        {
            return;
        }

        // Sets Y scale to -0.75 and tweens it back to -0.5 over 0.3 s with a bounce; the negative
        // Y keeps the sprite flipped vertically.
        meat.transform.localScale = new Vector3(0.5f, -0.75f, 1f);
        meat.transform.DOScaleY(-0.5f, 0.3f).SetEase(Ease.OutBounce);
        if (!meatReady || !coffeeReady || !waterReady || !fireOn)
        {
            return;
        }

        currentSequence.Add(liquid);
        if (liquid == 0 || liquid == 1 || liquid == 2)
        {
            acidAdded.Play(myAudio);
        }
        else if (liquid == 3 || liquid == 4 || liquid == 5)
        {
            cookedAdded.Play(myOtherAudio);
        }

        if (currentSequence.Count == 3)
        {
            foreach (GameObject indicator in indicators)
            {
                indicator.SetActive(value: false);
            }

            // Only the first three entries of targetSequence count.
            if (currentSequence[0] == targetSequence[0] && currentSequence[1] == targetSequence[1] && currentSequence[2] == targetSequence[2])
            {
                Progress();
            }
            else
            {
                Wrong();
            }

            // Cleared after either outcome, so the next guess starts empty.
            currentSequence.Clear();
        }
        else
        {
            // After one or two liquids, lights indicator 0 or 1 to show progress.
            indicators[currentSequence.Count - 1].SetActive(value: true);
        }
    }

    /// <summary>
    /// Falls back one round, never below 0, and draws a new random target for that round. For
    /// example, a miss at round 2 returns to round 1 with one of Sequences1 and its sprite. At
    /// round 0 the fixed start sequence and start sprite come back. Any miss also clears noMistakes
    /// for the rest of this instance's life.
    /// </summary>
    private void Wrong()
    {
        noMistakes = false;
        StartCoroutine(WrongFlameAnimation());
        flameEvent.Play(myAudio);
        if (currentStep > 0)
        {
            currentStep--;
        }

        if (showingText != null)
        {
            StopCoroutine(showingText);
        }

        if (currentStep == 0)
        {
            showingText = StartCoroutine(ShowText(labTexts[0].ToString() + " (3X2Z1Y)"));
            meat.sprite = spriteStart;
            targetSequence = startSequence;
        }
        else
        {
            if (currentStep == 1)
            {
                showingText = StartCoroutine(ShowText(labTexts[1].ToString() + " (1Y3X2Z)"));
                int randomInt = UnityEngine.Random.Range(0, 3);
                targetSequence = Sequences1[randomInt];
                meat.sprite = sprites1[randomInt];
                return;
            }

            if (currentStep == 2)
            {
                showingText = StartCoroutine(ShowText(labTexts[2].ToString() + " (2Z1X3Y)"));
                int randomInt2 = UnityEngine.Random.Range(0, 3);
                targetSequence = Sequences2[randomInt2];
                meat.sprite = sprites2[randomInt2];
            }
        }
    }

    /// <summary>
    /// Grows the flame from zero to (1.08, -1.2825, 0) in 0.3 s, waits that long, then shrinks it
    /// back to zero over another 0.3 s.
    /// </summary>
    private IEnumerator WrongFlameAnimation()
    {
        wrongFlame.transform.localScale = Vector3.zero;
        wrongFlame.transform.DOScale(new Vector3(0.8f, -0.95f, 0f) * 1.35f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        wrongFlame.transform.DOScale(Vector3.zero, 0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Advances one round and draws a random index from 0 to 2, because Random.Range with int
    /// bounds excludes 3. That index picks both the target list and the meat sprite of the round. A
    /// correct guess at round 3 raises currentStep to 4 and calls Complete, and none of the
    /// branches below match 4.
    /// </summary>
    private void Progress()
    {
        pimplePimple.Play(myOtherAudio);
        Debug.Log(currentStep);
        // Below round 3 the old text is stopped here; at round 3, Complete stops it itself.
        if (currentStep < 3)
        {
            currentStep++;
            if (showingText != null)
            {
                StopCoroutine(showingText);
            }
        }
        else
        {
            currentStep++;
            Complete();
        }

        if (currentStep == 1)
        {
            showingText = StartCoroutine(ShowText(labTexts[1].ToString() + " (1Y3X2Z)"));
            int randomInt = UnityEngine.Random.Range(0, 3);
            targetSequence = Sequences1[randomInt];
            meat.sprite = sprites1[randomInt];
        }
        else if (currentStep == 2)
        {
            showingText = StartCoroutine(ShowText(labTexts[2].ToString() + " (2Z1X3Y)"));
            int randomInt2 = UnityEngine.Random.Range(0, 3);
            targetSequence = Sequences2[randomInt2];
            meat.sprite = sprites2[randomInt2];
        }
        else if (currentStep == 3)
        {
            showingText = StartCoroutine(ShowText(labTexts[3].ToString() + " (1Y2X3Z)"));
            pimpleFlesh.Play(myAudio);
            int randomInt3 = UnityEngine.Random.Range(0, 3);
            targetSequence = Sequences3[randomInt3];
            meat.sprite = sprites3[randomInt3];
        }
    }

    /// <summary>
    /// Grants the achievement only for a run with no wrong guesses. It then saves step 9, types the
    /// completed text, hides the meat and activates meatDone with this class as its listener, which
    /// starts the final click chain.
    /// </summary>
    private void Complete()
    {
        if (noMistakes && AchievementManager.instance != null)
        {
            AchievementManager.instance.Level22DAchievement4();
        }

        CurrentPuzzleStep = 9;
        if (showingText != null)
        {
            StopCoroutine(showingText);
        }

        showingText = StartCoroutine(ShowText(CompletedText.ToString()));
        completed = true;
        meat.gameObject.SetActive(value: false);
        meatDone.gameObject.SetActive(value: true);
        meatDone.GetComponent<ButtonInteractable>().enabled = true;
        meatDone.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        pimpleBrick.Play(myAudio);
    }

    /// <summary>
    /// Reports the first missing condition in the fixed order fire, coffee, water, meat, so with
    /// nothing done the player sees only the heat text. When all conditions are met, it types
    /// labTexts for the current round.
    /// </summary>
    private void CheckProgressionStart()
    {
        if (showingText != null)
        {
            StopCoroutine(showingText);
        }

        labText.text = "";
        if (!fireOn)
        {
            showingText = StartCoroutine(ShowText(noHeatText.ToString()));
            return;
        }

        if (!coffeeReady)
        {
            showingText = StartCoroutine(ShowText(noCoffeeText.ToString()));
            return;
        }

        if (!waterReady)
        {
            showingText = StartCoroutine(ShowText(noWaterText.ToString()));
            return;
        }

        if (!meatReady)
        {
            showingText = StartCoroutine(ShowText(noMeatText.ToString()));
            return;
        }

        showingText = StartCoroutine(ShowText(labTexts[currentStep].ToString() + " (3X2Z1Y)"));
    }

    /// <summary>
    /// Typewriter effect: sets the full text but reveals one more character every 0.1 s through
    /// maxVisibleCharacters, so a 30-character line takes about 3 s. An empty string reveals
    /// nothing and ends at once.
    /// </summary>
    private IEnumerator ShowText(string text)
    {
        labText.text = text;
        int currentVisibleCount = 0;
        labText.maxVisibleCharacters = 0;
        while (currentVisibleCount < labText.text.Length)
        {
            int num = currentVisibleCount;
            currentVisibleCount = num + 1;
            labText.maxVisibleCharacters = currentVisibleCount;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// One-shot view handler added by the suck button; starts the pipe after the next camera
    /// change.
    /// </summary>
    private void ZoomedOutDone(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= ZoomedOutDone;
        StartCoroutine(DelayPipe());
    }

    /// <summary>
    /// Waits 0.2 s, plays the tube sound and enables the pipe clip controller; SetToFirstFrame runs
    /// when the clip stops playing.
    /// </summary>
    private IEnumerator DelayPipe()
    {
        yield return new WaitForSeconds(0.2f);
        slitherThroughTubeEvent.Play(pipe.GetComponent<AudioSource>());
        pipe.enabled = true;
        pipe.OnStopPlayingEvent += SetToFirstFrame;
        yield return null;
    }

    /// <summary>
    /// Rewinds the pipe clip and disables the controller, so it rests on its first frame.
    /// </summary>
    private void SetToFirstFrame(SwfClipController controller)
    {
        pipe.clip.ToBeginFrame();
        pipe.enabled = false;
    }
}
