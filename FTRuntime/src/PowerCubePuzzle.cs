/*
 * Runs a multi-stage switch puzzle built on PuzzleBase's numbered steps (CurrentPuzzleStep 1 to
 * 8). interactables[0] is the slot that takes the cube, and interactables[1] to [9] are
 * SpriteToggle switches whose on/off states are compared against fixed patterns.
 * InteractableCompleted is the single place where switch input moves the puzzle forward, while
 * Reactivate and UberReactivated are called from outside to open the later phases. The
 * reactivated, uberReactivated, started, placedCube and index fields decide which pattern is
 * checked. Camera view-change callbacks drive the tutorial hints, the rumble volume and the
 * cabinet scene. Each LoadStepN method rebuilds the scene state for step N when saved progress is
 * restored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FTRuntime;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PowerCubePuzzle : PuzzleBase
{
    [SerializeField]
    private Transform otherCubeHolder;
    [SerializeField]
    private Transform cubeHolder;
    [SerializeField]
    private Camera2DView bigView;
    /// <summary>
    /// Set once the first switch pattern is solved; from then on the opening-pattern check in
    /// InteractableCompleted is skipped.
    /// </summary>
    private bool started;

    [SerializeField]
    private SpriteRenderer whiteHaze;
    [SerializeField]
    private GameObject candle;
    [SerializeField]
    private GameObject chess;
    [SerializeField]
    private GameObject clock;
    [SerializeField]
    private GameObject rose;
    [SerializeField]
    private GameObject corruptedShaduw;
    [SerializeField]
    private GameObject soulSmall;
    [SerializeField]
    private GameObject soulBig;
    /// <summary>
    /// Set by Reactivate or LoadStep3; while true, switch input goes to the four-stage sequence
    /// that index walks through.
    /// </summary>
    private bool reactivated;
    /// <summary>
    /// Stage counter for the reactivated phase: 0 until the blinking haze is clicked, 1 to 4 while
    /// the candle, chess, clock and rose patterns are solved, then 5 once the tank appears.
    /// </summary>
    private int index;
    /// <summary>
    /// Checked before reactivated in InteractableCompleted, so once it is set the four-stage
    /// sequence no longer responds.
    /// </summary>
    private bool uberReactivated;
    [SerializeField]
    private PickUpInteractable cube;
    [SerializeField]
    private GameObject albertAlive;
    [SerializeField]
    private ButtonInteractable tank;
    [SerializeField]
    private GameObject tankCrack;
    [SerializeField]
    private GameObject tankCracked;
    [SerializeField]
    private ButtonInteractable albertCrawling;
    [SerializeField]
    private GameObject door;
    [SerializeField]
    private GameObject cabinet;
    [SerializeField]
    private GameObject albertStanding;
    [SerializeField]
    private GameObject clothing;
    [SerializeField]
    private GameObject openDoor;
    [SerializeField]
    private SpriteRenderer whiteFlash;
    [SerializeField]
    private SpriteRenderer staticImage;
    [SerializeField]
    private GameObject glassLayer;
    private bool shaking;

    [SerializeField]
    private GameObject armFrontOld;
    [SerializeField]
    private GameObject armBackOld;
    [SerializeField]
    private GameObject legFrontOld;
    [SerializeField]
    private GameObject legBackOld;
    [SerializeField]
    private GameObject armFrontNew;
    [SerializeField]
    private GameObject armBackNew;
    [SerializeField]
    private GameObject legFrontNew;
    [SerializeField]
    private GameObject legBackNew;
    [SerializeField]
    private ChangeCameraView2D albert;
    [SerializeField]
    private Camera2DView endView;
    [SerializeField]
    private ChangeCameraView2D switchesView;

    [SerializeField]
    private SimpleAudioEvent pressEvent;
    [SerializeField]
    private SimpleAudioEvent unPressEvent;
    [SerializeField]
    private SimpleAudioEvent glassCrackEvent;
    [SerializeField]
    private SimpleAudioEvent glassBreakEvent;
    [SerializeField]
    private SimpleAudioEvent albertCrawl;
    [SerializeField]
    private SimpleAudioEvent shakeCabinetEvent;
    [SerializeField]
    private SimpleAudioEvent cabinetOpen;
    [SerializeField]
    private SimpleAudioEvent cubeBlinking;
    [SerializeField]
    private SimpleAudioEvent flashes;
    [SerializeField]
    private AudioMixerSnapshot musicMute;
    [SerializeField]
    private AudioMixerSnapshot musicInit;
    [SerializeField]
    private List<AudioClip> CreepySounds;
    [SerializeField]
    private Camera2DView myView;
    [SerializeField]
    private Image pulseInventory;
    [SerializeField]
    private PickUpInteractable pickUp;
    [SerializeField]
    private AudioClip normalMusic;
    [SerializeField]
    private AudioSource rumbleSource;
    [SerializeField]
    private SimpleAudioEvent rumbleAudio;
    [SerializeField]
    private List<Camera2DView> rumbleViews;

    [SerializeField]
    private SpriteRenderer cabinetDoor;

    /// <summary>
    /// Glass pieces that TankClicked drops back into place when the tank breaks.
    /// </summary>
    [SerializeField]
    private List<Transform> shards;

    [SerializeField]
    private SwfClipController smallStream;
    [SerializeField]
    private SwfClipController biggerStream;
    [SerializeField]
    private GameObject bubblesSmall;
    [SerializeField]
    private GameObject bubblesBig;

    [SerializeField]
    private SimpleAudioEvent blackCubeImage;

    [SerializeField]
    private SpriteRenderer whiteFlashHuge;

    /// <summary>
    /// Taken from GameTokenManager.instance.id in Start and left at 0 if there is no manager;
    /// values 0 and 1 each choose their own set of switch patterns for the later phases.
    /// </summary>
    private int idVersion;
    /// <summary>
    /// Guards the opening pattern check so switches count only after the cube has been placed.
    /// </summary>
    private bool placedCube;
    /// <summary>
    /// Keeps BlinkLight looping; StartSequence clears it.
    /// </summary>
    private bool blinking;

    /// <summary>
    /// Replays the load methods for every step already reached, in order. For example, with
    /// CurrentPuzzleStep 5 it calls LoadStep1 through LoadStep5 and not LoadStep6.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        // puzzleStepMethods[i] restores step i + 1, so this loop depends on the order the list is
        // filled in Start.
        for (var i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    /// <summary>
    /// Restores the placed-cube state: the switches are enabled and wired to InteractableCompleted,
    /// and the cube drops into the slot with a bounce.
    /// </summary>
    private void LoadStep1()
    {
        foreach (var toggle in interactables.Where(i => i is SpriteToggle))
        {
            toggle.enabled = true;
            toggle.onInteractableComplete += InteractableCompleted;
        }

        placedCube = true;
        TutorialManager.instance.DeactivateHint("PlaceCube");
        CameraManager2D.instance.onViewChanged -= CheckMyView;
        TutorialManager.instance.RemoveIdentifier("CubeHolder");
        TutorialManager.instance.ActivateHint("CubeHolder", 20f);
        // Here the bigView hint callback is subscribed again; LoadStep2 removes it if the restore
        // goes further.
        CameraManager2D.instance.onViewChanged += CheckMyViewSecond;

        // The slot is lifted 0.3 units and eased back to its saved position, which gives the same
        // drop the live placement plays.
        var localPositions = interactables[0].transform.localPosition;
        interactables[0].transform.localPosition += Vector3.up * 0.3f;
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;
        interactables[0].transform.DOLocalMove(localPositions, 0.5f)
            .SetEase(Ease.OutBounce);
        foreach (var go in ((PlaceInteractable) interactables[0]).RenderersToEnable)
        {
            go.enabled = true;
        }
    }

    /// <summary>
    /// Restores the solved-opening state; the holders move over 0.1 seconds instead of the 1 second
    /// used live, so they are already in place on load.
    /// </summary>
    private void LoadStep2()
    {
        started = true;
        otherCubeHolder.DOLocalMoveY(-5.3323f, 0.1f).SetEase(Ease.OutQuad);
        cubeHolder.DOLocalMoveY(-5.637f, 0.1f).SetEase(Ease.OutQuad);
        soulSmall.SetActive(true);
        soulBig.SetActive(true);
        CameraManager2D.instance.onViewChanged -= CheckMyViewSecond;

        TutorialManager.instance.DeactivateHint("CubeHolder");
    }

    /// <summary>
    /// The blinking haze is restored only when the saved step is exactly 3. At steps 4 and above
    /// the haze was already clicked, so it is skipped.
    /// </summary>
    private void LoadStep3()
    {
        if (CurrentPuzzleStep < 4)
        {
            blinking = true;
            reactivated = true;
            whiteHaze.gameObject.SetActive(true);
            whiteHaze.GetComponent<ButtonInteractable>().enabled = true;
            whiteHaze.GetComponent<ButtonInteractable>().onInteractableComplete += StartSequence;
            StartCoroutine(BlinkLight());
        }
    }

    /// <summary>
    /// Restores the state after the four-stage sequence, with the tank clickable, but without the
    /// camera move, sound or music change of the live path.
    /// </summary>
    private void LoadStep4()
    {
        switchesView.enabled = false;
        soulSmall.SetActive(false);
        soulBig.SetActive(false);
        albertAlive.SetActive(true);
        tank.enabled = true;
        tank.onInteractableComplete += TankClicked;
        index = 5;
    }

    /// <summary>
    /// Restores the state after the cabinet scene. The door ends hidden and openDoor ends shown,
    /// the tank is shown already cracked, and the streams, bubbles and crawling figure are hidden.
    /// </summary>
    private void LoadStep5()
    {
        FindObjectOfType<RadioInteractable>().DisableMixer();
        tank.enabled = false;
        tankCrack.SetActive(false);
        tankCracked.SetActive(true);
        switchesView.enabled = true;
        albertAlive.SetActive(false);
        cabinet.SetActive(true);
        clothing.SetActive(false);
        albertStanding.SetActive(true);
        door.GetComponent<ChangeCameraView2D>().enabled = false;
        door.SetActive(true);
        openDoor.SetActive(false);
        smallStream.gameObject.SetActive(false);
        biggerStream.gameObject.SetActive(false);
        bubblesBig.gameObject.SetActive(false);
        bubblesSmall.gameObject.SetActive(false);
        albertCrawling.gameObject.SetActive(false);
        shaking = false;
        door.SetActive(false);
        openDoor.SetActive(true);
        cabinet.GetComponent<ButtonInteractable>().enabled = false;
    }

    private void LoadStep6()
    {
        uberReactivated = true;
    }

    /// <summary>
    /// Same holder positions and cube activation as the live step-7 branch in
    /// InteractableCompleted, but without resetting the switches or playing sound.
    /// </summary>
    private void LoadStep7()
    {
        otherCubeHolder.DOLocalMoveY(-5.289738f, 1f).SetEase(Ease.OutQuad);
        cubeHolder.DOLocalMoveY(-5.318399f, 1f).SetEase(Ease.OutQuad);
        cube.enabled = true;
        cube.onInteractableComplete += PickedUpCube;
    }

    /// <summary>
    /// Restores the state after the cube is taken: the cube can no longer be used and its child 0
    /// and listed renderers are hidden.
    /// </summary>
    private void LoadStep8()
    {
        cube.enabled = false;
        cube.transform.GetChild(0).gameObject.SetActive(false);
        foreach (var renderer in cube.RenderersToDisable)
        {
            renderer.enabled = false;
        }
        cube.onInteractableComplete -= PickedUpCube;
    }

    /// <summary>
    /// Fills puzzleStepMethods before base.Start() runs. Subscribes ResetCode for the whole life of
    /// the component, so the switches clear each time myView is entered.
    /// </summary>
    protected override void Start()
    {
        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        base.Start();

        CameraManager2D.instance.onViewChanged += ResetCode;
    }

    /// <summary>
    /// Hooks both tutorial hint callbacks, so hints follow the camera until the cube is placed.
    /// </summary>
    public void ActivateTutorial()
    {
        CameraManager2D.instance.onViewChanged += CheckMyViewSecond;
        CameraManager2D.instance.onViewChanged += CheckMyView;
    }

    /// <summary>
    /// Entering myView sets every enabled switch to off, so a partly entered pattern does not carry
    /// over between visits.
    /// </summary>
    private void ResetCode(Camera2DView view)
    {
        if (view == myView)
        {
            foreach (var toggle in interactables.Where(i => i is SpriteToggle))
            {
                if (toggle.enabled)
                {
                    ((SpriteToggle) toggle).SetCurrentState(false);
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.2 seconds so the last switch press is seen before all enabled switches are turned
    /// off. With turnoff true they also stop accepting input.
    /// </summary>
    private IEnumerator ResetWithDelay(bool turnoff = false)
    {
        yield return new WaitForSeconds(0.2f);
        foreach (var toggle in interactables.Where(i => i is SpriteToggle))
        {
            if (toggle.enabled)
            {
                ((SpriteToggle) toggle).SetCurrentState(false);
            }
        }

        if (turnoff)
        {
            foreach (var toggle in interactables.Where(i => i is SpriteToggle))
            {
                if (toggle.enabled)
                {
                    ((SpriteToggle) toggle).canBeInteractedWith = false;
                }
            }
        }
    }

    /// <summary>
    /// In myView it moves pulseInventory onto the inventory slot that holds pickUp, if there is
    /// one, and restarts the PlaceCube hint. In any other view it hides that hint.
    /// </summary>
    private void CheckMyView(Camera2DView view)
    {
        if (view == myView)
        {
            TutorialManager.instance.DeactivateHint("CubeHolder");
            var uIInteractable = InventorySystem.instance.GetVisualiser().GetUIInteractableFromPickup(pickUp);
            if (uIInteractable != null)
            {
                pulseInventory.rectTransform.position = uIInteractable.GetComponent<RectTransform>().position;
            }
            TutorialManager.instance.RemoveIdentifier("PlaceCube");
            TutorialManager.instance.ActivateHint("PlaceCube", 20f);
        }
        else
        {
            TutorialManager.instance.DeactivateHint("PlaceCube");
        }
    }

    /// <summary>
    /// Shows the CubeHolder hint in bigView and hides it everywhere else.
    /// </summary>
    private void CheckMyViewSecond(Camera2DView view)
    {
        if (view == bigView)
        {
            TutorialManager.instance.RemoveIdentifier("CubeHolder");
            TutorialManager.instance.ActivateHint("CubeHolder", 5f);
        }
        else
        {
            TutorialManager.instance.DeactivateHint("CubeHolder");
        }
    }

    /// <summary>
    /// Fades whiteFlash in over 0.1 seconds, swaps previousObject for animationObject behind it,
    /// starts the new object's Animator, then fades the flash out.
    /// </summary>
    private IEnumerator coolAnimation(GameObject animationObject, GameObject previousObject)
    {
        whiteFlash.DOFade(1f, 0.1f);
        yield return new WaitForSeconds(0.1f);
        previousObject.SetActive(false);
        animationObject.SetActive(true);
        animationObject.GetComponent<Animator>().enabled = true;
        whiteFlash.DOFade(0f, 0.1f);
    }

    /// <summary>
    /// The base handler runs first. The checks below are ordered: the uber phase, then the
    /// reactivated phase, then placement and the opening pattern. Each of the first two returns, so
    /// later checks run only before Reactivate.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (uberReactivated)
        {
            // Once step 7 is reached the cube is already available, so any further switch input is
            // ignored.
            if (CurrentPuzzleStep >= 7)
            {
                return;
            }
            // && binds tighter than ||, so this matches the idVersion 0 pattern or the idVersion 1
            // pattern over switches 1 to 9; any other idVersion never matches.
            if (idVersion == 0 && ((SpriteToggle)interactables[1]).GetCurrentState() && !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                ((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                !((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState() ||
               idVersion == 1 && !((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && !((SpriteToggle)interactables[3]).GetCurrentState() &&
                !((SpriteToggle)interactables[4]).GetCurrentState() && !((SpriteToggle)interactables[5]).GetCurrentState() && !((SpriteToggle)interactables[6]).GetCurrentState() &&
                ((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState())
            {
                // The switches are cleared and locked, the holders rise to the same positions
                // LoadStep7 uses, and the cube becomes pickable.
                StartCoroutine(ResetWithDelay(true));
                unPressEvent.Play(GetComponent<AudioSource>(), 0f);
                otherCubeHolder.DOLocalMoveY(-5.289738f, 1f).SetEase(Ease.OutQuad);
                cubeHolder.DOLocalMoveY(-5.318399f, 1f).SetEase(Ease.OutQuad);
                cube.enabled = true;
                cube.onInteractableComplete += PickedUpCube;
                CurrentPuzzleStep = 7;
            }
            return;
        }

        // Before the haze is clicked, index is 0 and none of these blocks match. Each stage that
        // succeeds returns, so one switch press can advance at most one stage.
        if (reactivated)
        {
            if (index == 1)
            {
                // Stage 1 pattern: success swaps the candle for the chess object under a flash.
                if (idVersion == 0 && ((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && !((SpriteToggle)interactables[3]).GetCurrentState() &&
                ((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                ((SpriteToggle)interactables[7]).GetCurrentState() && !((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState() ||
                idVersion == 1 && ((SpriteToggle)interactables[1]).GetCurrentState() && !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                ((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && !((SpriteToggle)interactables[6]).GetCurrentState() &&
                ((SpriteToggle)interactables[7]).GetCurrentState() && !((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState())
                {
                    StartCoroutine(ResetWithDelay(false)); 
                    StartCoroutine(coolAnimation(chess, candle));
                    index = 2;
                    return;
                }
            }

            if (index == 2)
            {
                // Stage 2 pattern: success swaps chess for the clock.
                if (idVersion == 0 && !((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    !((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && !((SpriteToggle)interactables[6]).GetCurrentState() &&
                    ((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState() ||
                    idVersion == 1 && ((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    !((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                    ((SpriteToggle)interactables[7]).GetCurrentState() && !((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState())
                {
                    StartCoroutine(ResetWithDelay(false));
                    StartCoroutine(coolAnimation(clock, chess));
                    index = 3;
                    return;
                }
            }

            if (index == 3)
            {
                // Stage 3 pattern: success swaps the clock for the rose.
                if (idVersion == 0 && !((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    ((SpriteToggle)interactables[4]).GetCurrentState() && !((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                    ((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState() ||
                    idVersion == 1 && !((SpriteToggle)interactables[1]).GetCurrentState() && !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    ((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                    ((SpriteToggle)interactables[7]).GetCurrentState() && !((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState())
                {
                    StartCoroutine(ResetWithDelay(false));
                    StartCoroutine(coolAnimation(rose, clock));
                    index = 4;
                    return;
                }
            }

            if (index == 4)
            {
                // Stage 4 pattern: success saves step 4, zooms out to bigView, shows the tank
                // figure and mutes the music.
                if (idVersion == 0 && ((SpriteToggle)interactables[1]).GetCurrentState() && !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    !((SpriteToggle)interactables[4]).GetCurrentState() && !((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                    ((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState() ||
                    idVersion == 1 && !((SpriteToggle)interactables[1]).GetCurrentState() && !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                    ((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && ((SpriteToggle)interactables[6]).GetCurrentState() &&
                    !((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState())
                {
                    StartCoroutine(ResetWithDelay(false));
                    CurrentPuzzleStep = 4; 
                    CameraManager2D.instance.SetCameraNode(bigView, E_ViewDirection.Back, true);
                    switchesView.enabled = false;
                    soulSmall.SetActive(false);
                    soulBig.SetActive(false);
                    albertAlive.SetActive(true);
                    flashes.Play(albertAlive.GetComponent<AudioSource>(), 0f);
                    tank.enabled = true;
                    tank.onInteractableComplete += TankClicked;
                    index = 5;
                    musicMute.TransitionTo(0.5f);
                }
            }
            return;
        }

        // Cube placement: hint callbacks are dropped, the slot bounces in from 0.3 units above,
        // and the switches are enabled and subscribed for the first time.
        if (interactable is PlaceInteractable)
        {
            TutorialManager.instance.DeactivateHint("PlaceCube");
            TutorialManager.instance.DeactivateHint("CubeHolder");
            CameraManager2D.instance.onViewChanged -= CheckMyView;
            CameraManager2D.instance.onViewChanged -= CheckMyViewSecond;

            var localPositions = interactable.transform.localPosition;
            interactable.transform.localPosition += Vector3.up * 0.3f;
            interactable.transform.DOLocalMove(localPositions, 0.5f).SetEase(Ease.OutBounce);

            placedCube = true;

            CurrentPuzzleStep = 1;
            foreach (var toggle in interactables.Where(i => i is SpriteToggle))
            {
                toggle.enabled = true;
                toggle.onInteractableComplete += InteractableCompleted;
            }
        }
        // Opening pattern, the same for every idVersion. It is accepted only once (started) and
        // only after placement.
        if (interactable is SpriteToggle && !started && placedCube && !((SpriteToggle)interactables[1]).GetCurrentState() && ((SpriteToggle)interactables[2]).GetCurrentState() && !((SpriteToggle)interactables[3]).GetCurrentState() &&
                !((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() && !((SpriteToggle)interactables[6]).GetCurrentState() &&
                !((SpriteToggle)interactables[7]).GetCurrentState() && ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState())
        {
            StartCoroutine(ResetWithDelay(false));
            CurrentPuzzleStep = 2;
            started = true;
            // Stops the alarm blink, switches to normalMusic and starts ActivateSequence for the
            // machine animation and zoom-out.
            FindObjectOfType<AlarmEffect>().StopBlink();
            StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(normalMusic, 0.5f, true, true));
            pressEvent.Play(GetComponent<AudioSource>(), 0f);
            otherCubeHolder.DOLocalMoveY(-5.3323f, 1f).SetEase(Ease.OutQuad);
            cubeHolder.DOLocalMoveY(-5.637f, 1f).SetEase(Ease.OutQuad);
            StartCoroutine(ActivateSequence());
            soulSmall.SetActive(true);
            soulBig.SetActive(true);
            CameraManager2D.instance.onViewChanged -= CheckMyViewSecond;
        }
    }

    /// <summary>
    /// Saves step 8 and unsubscribes through the sender argument, so the handler runs once.
    /// </summary>
    private void PickedUpCube(bool pickedup, InteractableBase cube)
    {
        CurrentPuzzleStep = 8;
        FindObjectOfType<AlbertMaskPuzzle>().Deactivate();
        cube.onInteractableComplete -= PickedUpCube;
    }

    /// <summary>
    /// Timeline from the solve: the machine is activated at 0 seconds, the slot Animator starts at
    /// 1 second, the camera zooms out at 4 seconds, and the Animator is turned off at 5 seconds
    /// through DelayTurningOffAnimator.
    /// </summary>
    private IEnumerator ActivateSequence()
    {
        FindObjectOfType<SoulMachinePuzzle>().Activate();
        yield return new WaitForSeconds(1f);
        interactables[0].GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(3f);
        StartCoroutine(DelayTurningOffAnimator());

        ZoomOut();
    }

    /// <summary>
    /// Moves the camera to bigView facing back; also called by the stage-4 success branch with the
    /// same arguments.
    /// </summary>
    public void ZoomOut()
    {
        CameraManager2D.instance.SetCameraNode(bigView, E_ViewDirection.Back, true);
    }

    private IEnumerator DelayTurningOffAnimator()
    {
        yield return new WaitForSeconds(1f);
        interactables[0].GetComponent<Animator>().enabled = false;
    }

    /// <summary>
    /// Opens the four-stage phase: saves step 3, starts the haze blinking with sound, and waits for
    /// the haze click in StartSequence.
    /// </summary>
    public void Reactivate()
    {
        CurrentPuzzleStep = 3;
        blinking = true;
        reactivated = true;
        whiteHaze.gameObject.SetActive(true);
        cubeBlinking.Play(whiteHaze.GetComponent<AudioSource>(), 0f);
        whiteHaze.GetComponent<ButtonInteractable>().enabled = true;
        whiteHaze.GetComponent<ButtonInteractable>().onInteractableComplete += StartSequence;
        StartCoroutine(BlinkLight());
    }

    /// <summary>
    /// One cycle takes 1 second: the haze rises to 0.25 alpha while its child 0 rises to full, then
    /// both fade to 0. Clearing blinking ends the loop after the current half cycle.
    /// </summary>
    IEnumerator BlinkLight()
    {
        while(blinking)
        {
            whiteHaze.DOFade(.25f, .5f).SetEase(Ease.InOutSine);
            whiteHaze.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1f, .5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.5f);
            whiteHaze.DOFade(0f, .5f).SetEase(Ease.InOutSine);
            whiteHaze.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, .5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(.5f);
        }
    }

    /// <summary>
    /// Runs once, since it unsubscribes itself. It stops the blink and its audio, fades the haze
    /// out over 0.4 seconds, shows the static image and starts stage 1 with the candle.
    /// </summary>
    private void StartSequence(bool done, InteractableBase cube)
    {
        whiteHaze.GetComponent<ButtonInteractable>().onInteractableComplete -= StartSequence;

        whiteHaze.GetComponent<AudioSource>().Stop();

        blinking = false;
        staticImage.enabled = true;
        // Here cube is the clicked haze button passed in, not the cube field, so the haze stops
        // taking clicks.
        cube.enabled = false;
        whiteHaze.DOFade(0f, .4f);
        whiteHaze.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, .4f);
        index = 1;
        candle.SetActive(true);
        candle.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Saves step 6 and switches InteractableCompleted to checking the final pattern.
    /// </summary>
    public void UberReactivated()
    {
        CurrentPuzzleStep = 6;
        uberReactivated = true;
    }

    /// <summary>
    /// Handles two clicks, using whether tankCrack is active to tell them apart. The first click
    /// (else branch) shows the crack and restores music. The second click breaks the glass and
    /// readies the crawling figure. The rose is hidden on each click.
    /// </summary>
    private void TankClicked(bool done, InteractableBase tank)
    {
        rose.SetActive(false);
        if (tankCrack.activeSelf)
        {
            glassLayer.SetActive(false);
            FindObjectOfType<SchoolboardPuzzle>().ActivateKey();
            FindObjectOfType<AlarmEffect>().RestartAlarm();
            tank.onInteractableComplete -= TankClicked;
            tank.enabled = false;
            tankCrack.SetActive(false);
            tankCracked.SetActive(true);
            // Kills the fade still running from the first click so the reset to full white is not
            // overwritten.
            whiteFlashHuge.DOKill();
            whiteFlashHuge.color = Color.white;
            whiteFlashHuge.DOFade(0f, 2f);
            foreach (var shard in shards)
            {
                var localShardPostion = shard.localPosition;
                // Each shard starts 3.5 to 5 units below its rest position and bounces back over
                // 0.5 to 1 second.
                shard.localPosition -= (Vector3.up * UnityEngine.Random.Range(3.5f, 5f));
                shard.DOLocalMove(localShardPostion, UnityEngine.Random.Range(0.5f, 1f)).SetEase(Ease.OutBounce);
            }
            smallStream.OnStopPlayingEvent += SetToFirstFrameSmall;
            biggerStream.OnStopPlayingEvent += SetToFirstFrameBigger;
            albertCrawling.onInteractableComplete += MoveAlbert;
            switchesView.enabled = true;
            // Resizes the switches view collider to 40 by 60 around its center once the tank is
            // broken.
            switchesView.GetComponent<BoxCollider>().center = Vector3.zero;
            switchesView.GetComponent<BoxCollider>().size = new Vector3(40f, 60f, 0f);
            glassBreakEvent.Play(tank.GetComponent<AudioSource>(), 0f);
            bubblesSmall.SetActive(false);
            bubblesBig.SetActive(false);
            if(AchievementManager.instance!=null)
            {
                AchievementManager.instance.Level22DAchievement2();
            }
            FindObjectOfType<RadioInteractable>().DisableMixer();

        }
        else
        {
            whiteFlashHuge.enabled = true;
            whiteFlashHuge.DOFade(0f, 2f);
            musicInit.TransitionTo(0.5f);
            tankCrack.SetActive(true);
            albertAlive.SetActive(false);
            glassCrackEvent.Play(tank.GetComponent<AudioSource>(), 0f);
        }
    }

    /// <summary>
    /// When the stream clip stops, it is rewound to its first frame and its controller is disabled,
    /// so that frame stays shown.
    /// </summary>
    private void SetToFirstFrameSmall(SwfClipController controller)
    {
        smallStream.clip.ToBeginFrame();
        smallStream.enabled = false;
    }

    private void SetToFirstFrameBigger(SwfClipController controller)
    {
        biggerStream.clip.ToBeginFrame();
        biggerStream.enabled = false;
    }

    /// <summary>
    /// Starts the back arm and front leg 0.2 seconds after the other pair, so the limbs move out of
    /// step.
    /// </summary>
    private IEnumerator delaySecondPart()
    {
        yield return new WaitForSeconds(0.2f);
        armBackNew.GetComponent<SwfClipController>().enabled = true;
        legFrontNew.GetComponent<SwfClipController>().enabled = true;
    }

    /// <summary>
    /// Runs once. It swaps the static limbs for animated ones and slides the figure to (-40, 13, 0)
    /// over 10 seconds. The next camera view change triggers LookedAway.
    /// </summary>
    private void MoveAlbert(bool done, InteractableBase albert)
    {
        albertCrawling.onInteractableComplete -= MoveAlbert;
        albertCrawl.Play(albert.GetComponent<AudioSource>(), 0f);
        armBackOld.SetActive(false);
        armFrontOld.SetActive(false);
        legBackOld.SetActive(false);
        legFrontOld.SetActive(false);
        armBackNew.SetActive(true);
        armFrontNew.SetActive(true);
        legBackNew.SetActive(true);
        legFrontNew.SetActive(true);
        armFrontNew.GetComponent<SwfClipController>().enabled = true;
        legBackNew.GetComponent<SwfClipController>().enabled = true;
        StartCoroutine(delaySecondPart());

        albert.transform.DOLocalMove(new Vector3(-40f, 13f, 0f), 10f);
        CameraManager2D.instance.onViewChanged += LookedAway;
    }

    /// <summary>
    /// The first view in rumbleViews plays the rumble at full volume and every other listed view at
    /// 0.2. Views that are not listed leave the volume as it was.
    /// </summary>
    private void CheckRumbleView(Camera2DView view)
    {
        if (rumbleViews.Contains(view))
        {
            if (rumbleViews.IndexOf(view) == 0)
            {
                rumbleSource.volume = 1f;
            }
            else
            {
                rumbleSource.volume = 0.2f;
            }
        }
    }

    /// <summary>
    /// Runs on the first view change after MoveAlbert and then unsubscribes. The rumble starts at
    /// volume 0 and gets its real level from CheckRumbleView on the next view change.
    /// </summary>
    private void LookedAway(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= LookedAway;
        CameraManager2D.instance.onViewChanged += CheckRumbleView;

        rumbleAudio.Play(rumbleSource, 0f);
        rumbleSource.volume = 0f;
        cabinetDoor.enabled = true;
        cabinet.SetActive(true);
        clothing.SetActive(false);
        albertStanding.SetActive(true);
        shaking = true;
        cabinet.GetComponent<AudioSource>().loop = true;
        shakeCabinetEvent.Play(cabinet.GetComponent<AudioSource>(), 0f);
        StartCoroutine(ShakeCabinet());
        door.GetComponent<ChangeCameraView2D>().enabled = false;
        door.SetActive(true);
        openDoor.SetActive(false);
        // The crawling figure is hidden 0.2 seconds later instead of at once.
        StartCoroutine(WaitALittle());
        cabinet.GetComponent<ButtonInteractable>().enabled = true;
        cabinet.GetComponent<ButtonInteractable>().onInteractableComplete += DoorOpened;
    }

    /// <summary>
    /// Rocks the cabinet between +0.8 and -0.8 degrees about z, each swing taking 0.125 seconds.
    /// When shaking is cleared it snaps back to zero rotation.
    /// </summary>
    private IEnumerator ShakeCabinet()
    {
        while(shaking)
        {
            cabinet.transform.DOLocalRotate(new Vector3(0f, 0f, 0.8f), 0.125f);
            yield return new WaitForSeconds(0.125f);
            cabinet.transform.DOLocalRotate(new Vector3(0f, 0f, -0.8f), 0.125f);
            yield return new WaitForSeconds(0.125f);
        }
        cabinet.transform.localEulerAngles = Vector3.zero;
    }

    private IEnumerator WaitALittle()
    {
        yield return new WaitForSeconds(0.2f);
        albertCrawling.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the cabinet scene: saves step 5, stops the rumble and shaking, shows the open door, and
    /// plays the open sound once without looping.
    /// </summary>
    private void DoorOpened(bool done, InteractableBase albert)
    {
        FindObjectOfType<OpenLeftDoorPuzzle>().BlockedDoor();
        FindObjectOfType<AlarmEffect>().RestopAlarm();
        CameraManager2D.instance.onViewChanged -= CheckRumbleView;
        rumbleSource.Stop();
        CurrentPuzzleStep = 5;
        shaking = false;
        door.SetActive(false);
        openDoor.SetActive(true);
        cabinet.GetComponent<AudioSource>().loop = false;
        cabinetOpen.Play(cabinet.GetComponent<AudioSource>(), 0f);
        cabinet.GetComponent<ButtonInteractable>().onInteractableComplete -= DoorOpened;
        cabinet.GetComponent<ButtonInteractable>().enabled = false;
    }

    /// <summary>
    /// These four play CreepySounds entries 0 to 3, so the list needs at least four clips before
    /// any of them is called.
    /// </summary>
    public void PlayCandleSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[0]);
    }

    public void PlayChessSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[1]);
    }

    public void PlayClockSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[2]);
    }

    public void PlayRoseSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[3]);
    }
}
