/*
 * Runs a staged mask puzzle. Placing one of three mask interactables (indices 0–2) switches the
 * scene into a themed mode, and the button interactable at index 3 takes the mask back and
 * restores the normal look. While a mode is active, camera view changes and CodeUpdated record
 * which of three sides (radio, blood, code) were inspected. CheckRadioView, CheckBloodView and
 * CodeUpdated move CurrentPuzzleStep through steps 3–9 to encode which sides have been seen, and
 * they call PowerCubePuzzle.UberReactivated when all three are set. Deactivate moves to step 10,
 * and CubePlaced or PrepareLastTexts to step 11, after which click releases play the ending lines.
 * Initialize replays one LoadStep method per step already reached, which rebuilds the flags and
 * subscriptions after a load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AlbertMaskPuzzle : PuzzleBase {
    /// <summary>
    /// Index in interactables of the mask last placed (0, 1 or 2). The button branch of
    /// InteractableCompleted uses it to return masks[currentIndex] to the inventory.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Filled in Start in the order deer, music, snow, so masks[i] is the item belonging to
    /// interactables[i]. Index 0 drives the blood theme, 1 the golden one and 2 the white one.
    /// </summary>
    private List<PickUpInteractable> masks = new List<PickUpInteractable>();
    [SerializeField] private PickUpInteractable deerMask;
    [SerializeField] private PickUpInteractable musicMask;
    [SerializeField] private PickUpInteractable snowMask;
    [SerializeField] private SpriteRenderer deerMaskSmall;
    [SerializeField] private SpriteRenderer musicMaskSmall;
    [SerializeField] private SpriteRenderer snowMaskSmall;
    /// <summary>
    /// The placed interactable while a mask is on the slot, otherwise null. Deactivate reads its
    /// index to pick which pickup to restore.
    /// </summary>
    private InteractableBase placed;
    [SerializeField] private PlaceInteractable cubePlace;
    [SerializeField] private ButtonHoldInteractable cubeHold;
    [SerializeField] private GameObject oldBody;
    [SerializeField] private GameObject newBody;
    [SerializeField] private GameObject indicator;
    private float timer;
    private bool holding;
    private bool inside;
    private bool done;
    [SerializeField] private CanvasGroup snow;
    [SerializeField] private GameObject music;
    [SerializeField] private GameObject blood;
    [SerializeField] private GameObject bloodDrip;
    private Vector3 startPosDrip;
    [SerializeField] private TMPro.TMP_Text text;
    private Coroutine textRoutine;
    private AsyncOperation loadLevel;
    private bool isLoadingTransition = false;
    [SerializeField] private AnimationCurve cameraEndCurve;
    [SerializeField] private SpriteRenderer CSTransitionPortal;
    [SerializeField] private SpriteRenderer albertHands;
    [SerializeField] private AudioSource windSource;
    [SerializeField] private SimpleAudioEvent windAudio;
    [SerializeField] private LocalizedString albertCube;
    [SerializeField] private LocalizedString albertLook;
    /// <summary>
    /// Counts placements until hasLookedAround is set. The albertLook line plays on the third
    /// placement made before any view change.
    /// </summary>
    private int placedCount;
    private bool hasLookedAround;
    [SerializeField] private AudioClip normalMusic;
    [SerializeField] private AudioClip totalDarkness;
    [SerializeField] private AudioClip maskMusic;
    [SerializeField] private AudioClip snowMusic;
    [SerializeField] private List<Animator> bloodDripAnimators;
    [SerializeField] private LocalizedString endText1;
    [SerializeField] private LocalizedString endText2;
    [SerializeField] private LocalizedString endText3;
    [SerializeField] private LocalizedString endText4;
    [SerializeField] private LocalizedString endText5;
    [SerializeField] private LocalizedString endText6;
    [SerializeField] private LocalizedString giveMask;
    private bool bloodActive;
    [SerializeField] private Camera2DView myView;
    [SerializeField] private ButtonInteractable albertButton;
    [SerializeField] private GameObject normalStanding;
    [SerializeField] private GameObject dancingStanding;
    [SerializeField] private GameObject openStanding;
    [SerializeField] private GameObject cubeStanding;
    [SerializeField] private GameObject codeSchool;
    [SerializeField] private Transform holder;
    [SerializeField] private Animator mouthAnimator;
    /// <summary>
    /// The three inspection flags. Step numbers 3–9 encode their combinations: 3 is music, 4 blood,
    /// 5 code, 6 music and blood, 7 blood and code, 8 code and music, 9 all three.
    /// </summary>
    private bool bloodsideChecked;
    private bool musicChecked;
    private bool codeChecked;
    [SerializeField] private Camera2DView bloodView;
    [SerializeField] private Camera2DView radioView;
    [SerializeField] private List<Transform> danceObjects;
    [SerializeField] private ChangeCameraView2D cubeZoom;
    [SerializeField] private PickUpInteractable snowMaskPickup;
    [SerializeField] private PickUpInteractable musicMaskPickup;
    [SerializeField] private PickUpInteractable bloodMaskPickup;
    private Vector3 startPosSnowMaskPickup;
    private Vector3 startPosMusicMaskPickup;
    private Vector3 startPosBloodMaskPickup;
    /// <summary>
    /// Stays 0 when GameTokenManager.instance is null. A value of 1 swaps both code renderers to
    /// altCode in Start.
    /// </summary>
    private int idVersion;
    [SerializeField] private SpriteRenderer codeRenderer;
    [SerializeField] private SpriteRenderer codeRendererOther;
    [SerializeField] private Sprite altCode;
    [SerializeField] private AudioClip VoiceOver1;
    [SerializeField] private AudioClip VoiceOver2;
    [SerializeField] private AudioClip VoiceOver3;
    [SerializeField] private AudioClip VoiceOver4;
    [SerializeField] private AudioClip VoiceOver5;
    [SerializeField] private AudioClip VoiceOver6;
    [SerializeField] private AudioClip VoiceOver7;
    [SerializeField] private AudioClip VoiceOver8;
    [SerializeField] private AudioClip VoiceOver9;
    [SerializeField] private Sprite eyeOpen;
    [SerializeField] private Sprite eyeClosed;
    [SerializeField] private SpriteRenderer eyeRenderer;
    private Vector3 startPosOldBody;
    /// <summary>
    /// While true, DanceAlbert and each DanceObject keep looping. Clearing it ends each loop after
    /// its current half-swing.
    /// </summary>
    private bool dancing;
    /// <summary>
    /// Non-null while DanceAlbert runs. SetGoldenColor uses it to avoid starting a second set of
    /// dance coroutines.
    /// </summary>
    private Coroutine dancingRoutine;
    private bool indicatorAnimating;
    private bool cubePlaced;
    /// <summary>
    /// Position in the ending dialogue sequence, advanced by PlayText on each accepted click.
    /// </summary>
    private int count;
    /// <summary>
    /// The CheckAnimationTiming coroutine currently animating the mouth. Each new line stops it
    /// first, so only one drives the animator.
    /// </summary>
    private Coroutine talkRoutine;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// The first pickup only counts before step 2. It sets step 1 and starts listening for the
    /// player viewing myView, so the giveMask line can play.
    /// </summary>
    public void MasksPickedUp() {
        if (CurrentPuzzleStep < 2) {
            CameraManager2D.instance.onViewChanged += CheckAlbertMaskView;
            CurrentPuzzleStep = 1;
        }
    }

    /// <summary>
    /// Replay for saved step 1 and above. It only resubscribes while the save is still below step
    /// 2, because the first placement unsubscribes this handler.
    /// </summary>
    private void LoadStep1() {
        if (CurrentPuzzleStep < 2) {
             CameraManager2D.instance.onViewChanged += CheckAlbertMaskView;
        }
    }
    /// <summary>
    /// For saved steps 2–9 the masks were in play, so they are put back into the inventory.
    /// </summary>
    private void LoadStep2() {
        if (CurrentPuzzleStep < 10) {
            StartCoroutine(DelayMaskCheck());
        }
    }

    /// <summary>
    /// LoadStep3 to LoadStep8 each act only when the saved step equals their own number, since a
    /// later step sets its own full set of flags. For example, at saved step 6 the check in
    /// LoadStep3 fails and LoadStep6 sets both music and blood.
    /// </summary>
    private void LoadStep3() {
        if (CurrentPuzzleStep == 3) {
            musicChecked = true;
        }
    }

    private void LoadStep4() {
        if (CurrentPuzzleStep == 4) {
            bloodsideChecked = true;
        }
    }

    private void LoadStep5() {
        if (CurrentPuzzleStep == 5) {
            codeChecked = true;
        }
    }

    private void LoadStep6() {
        if (CurrentPuzzleStep == 6) {
            musicChecked = true;
            bloodsideChecked = true;
        }
    }

    private void LoadStep7() {
        if (CurrentPuzzleStep == 7) {
            bloodsideChecked = true;
            codeChecked = true;
        }
    }

    private void LoadStep8() {
        if (CurrentPuzzleStep == 8) {
            codeChecked = true;
            musicChecked = true;
        }
    }
    
    /// <summary>
    /// This check is unconditional, so it sets all three flags for any saved step of 9 or more,
    /// including 10 and 11.
    /// </summary>
    private void LoadStep9() {
        codeChecked = true;
        musicChecked = true;
        bloodsideChecked = true;
    }

    /// <summary>
    /// Step 10 means the cube phase: the masks stay locked and the theme is cleared. The open pose
    /// and the CheckAlbertView listener are only restored when the save is exactly at step 10.
    /// </summary>
    private void LoadStep10() {
        cubePlaced = true;
        
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        interactables[2].enabled = false;
        deerMaskSmall.enabled = false;
        musicMaskSmall.enabled = false;
        snowMaskSmall.enabled = false;

        ResetColorAndVignette();
        
        if (CurrentPuzzleStep < 11) {
            CameraManager2D.instance.onViewChanged += CheckAlbertView;
            openStanding.SetActive(true);
            dancingStanding.SetActive(false);
            normalStanding.SetActive(false);
            cubeStanding.SetActive(false);
        }
    }

    /// <summary>
    /// Same setup as PrepareLastTexts without writing the step. It moves holder up to its
    /// grandparent, as CubePlaced does.
    /// </summary>
    private void LoadStep11() {
        holder.SetParent(holder.parent.parent);
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        interactables[2].enabled = false;
        albertButton.enabled = true;

        albertButton.onInteractableComplete += CheckText;
        
        openStanding.SetActive(false);
        cubeStanding.SetActive(true);
        normalStanding.SetActive(false);
    }

    /// <summary>
    /// Yields one frame before checking the inventory. For each of the three masks, it adds the
    /// mask only if no item with the same Name is already there, so replaying does not duplicate
    /// it.
    /// </summary>
    private IEnumerator DelayMaskCheck() {
        yield return null;
        for (int i = 0; i < 3; i++) {
            Debug.Log(InventorySystem.instance.interactables.FirstOrDefault(item => item.Name == masks[i].Name));

            if (InventorySystem.instance.interactables.FirstOrDefault(item => item.Name == masks[i].Name) == null) {
                InventorySystem.instance.AddInteractable(masks[i]);
            }
        }
    }

    /// <summary>
    /// Runs loaders 0 to CurrentPuzzleStep − 1. At step 6 that is LoadStep1 to LoadStep6. It relies
    /// on puzzleStepMethods having been built in Start, and the list holds eleven entries.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++) {
            puzzleStepMethods[i].Invoke();
        }
    }

    /// <summary>
    /// masks and the loader list are filled before base.Start, so both exist for anything
    /// base.Start triggers.
    /// </summary>
    protected override void Start() {
        masks.Add(deerMask);
        masks.Add(musicMask);
        masks.Add(snowMask);
        // Pickup positions are captured so Deactivate can put the returned mask's pickup back
        // where it began.
        startPosSnowMaskPickup = snowMaskPickup.transform.localPosition;
        startPosMusicMaskPickup = musicMaskPickup.transform.localPosition;
        startPosBloodMaskPickup = bloodMaskPickup.transform.localPosition;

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
        puzzleStepMethods.Add(LoadStep11);
        
        startPosDrip = bloodDrip.transform.localPosition;
        base.Start();
        
        if (GameTokenManager.instance != null) {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1) {
            codeRenderer.sprite = altCode;
            codeRendererOther.sprite = altCode;
        }
        
        StartCoroutine(BlinkEyes());

        cubePlace.onInteractableComplete += CubePlaced;
        startPosOldBody = oldBody.transform.localPosition;
    }

    /// <summary>
    /// Handles two kinds of completion. A PlaceInteractable means a mask was placed and a theme is
    /// applied. A ButtonInteractable means the mask is taken back and the scene is reset.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable) {
            // First-placement block. It raises the step to 2 if below it, notifies
            // AlbertBoxPuzzle, and swaps the mask-view listener for ChangedView. ChangedView
            // resets placedCount to 0, so this block runs again on the next placement after any
            // view change.
            if (placedCount == 0) {
                if (CurrentPuzzleStep < 2) {
                    CurrentPuzzleStep = 2;
                }
                
                FindObjectOfType<AlbertBoxPuzzle>().PickedUp();
                CameraManager2D.instance.onViewChanged -= CheckAlbertMaskView;
                CameraManager2D.instance.onViewChanged += ChangedView;
            }

            if (!hasLookedAround) {
                placedCount++;
                // placedCount goes 1, 2, 3 over three placements. At 3 the look line plays once,
                // and hasLookedAround stops further counting.
                if (placedCount > 2) {
                    hasLookedAround = true;
                    if (UISpaceText.instance.textShowing == null) {
                        if (talkRoutine != null) {
                            StopCoroutine(talkRoutine);
                        }
                        
                        mouthAnimator.enabled = true;
                        mouthAnimator.Play("AlbertMouthAnim", 0, 0);
                        UISpaceText.instance.ShowText(albertLook.ToString());
                        GetComponent<AudioSource>().PlayOneShot(VoiceOver9);
                        talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver9));
                    }
                }
            }
            
            placed = interactable;
            currentIndex = interactables.IndexOf(interactable);
            
            // Drops the object 0.5 units below its resting point and bounces it back over 0.5 s.
            // The original position is captured first so the tween ends where it started.
            var originalPos = placed.transform.localPosition;
            placed.transform.localPosition -= 0.5f * Vector3.up;
            placed.transform.DOLocalMove(originalPos, 0.5f, false).SetEase(Ease.OutBounce);
            // Locks all three masks while one is placed and arms the button at index 3. The button
            // branch below removes this subscription again.
            interactables[0].enabled = false;
            interactables[1].enabled = false;
            interactables[2].enabled = false;
            interactables[3].enabled = true;
            interactables[3].onInteractableComplete += InteractableCompleted;

            if (currentIndex == 0) {
                SetBloodColor();
            } else if (currentIndex == 1) {
                SetGoldenColor();
            } else if (currentIndex == 2) {
                SetWhiteColor();
            }

            // Shows the small icon matching the placed mask. The index-to-mask mapping follows the
            // order of masks.
            if (currentIndex == 0) {
                deerMaskSmall.enabled = true;
            } else if (currentIndex == 1) {
                musicMaskSmall.enabled = true;
            } else if (currentIndex == 2) {
                snowMaskSmall.enabled = true;
            }
        }

        if (interactable is ButtonInteractable) {
            // After the cube phase begins, the button no longer returns masks.
            if (cubePlaced) {
                return;
            }
            bloodActive = false;

            if (FindObjectOfType<MusicManager>().GetMusic() != normalMusic) {
                StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(normalMusic, 0.2f, true));
            }
            FindObjectOfType<RadioInteractable>().OnlyFamilyTune(false);
            // The wind fades over 0.5 s and the source is stopped only when that fade completes.
            windSource.DOFade(0f, 0.5f).onComplete += StopWindSound;

            deerMaskSmall.enabled = false;
            musicMaskSmall.enabled = false;
            snowMaskSmall.enabled = false;

            // Hides the placed mask and marks it unfinished.
            if (placed != null) {
                placed.GetComponent<SpriteRenderer>().enabled = false;
                placed.SetIsFinished(false);
            }

            placed = null;
            
            // Masks become clickable again one frame later through DelayActivated.
            StartCoroutine(DelayActivated());
            interactables[3].enabled = false;
            interactables[3].onInteractableComplete -= InteractableCompleted;

            // Returns the mask that was on the slot, chosen by the index saved at placement.
            InventorySystem.instance.AddInteractable(masks[currentIndex]);
            ResetColorAndVignette();
        }
    }

    private void StopWindSound() {
        windSource.Stop();
    }
    
    /// <summary>
    /// One-shot handler: it removes itself on the first view change after a placement. Resetting
    /// placedCount there makes the first-placement block in InteractableCompleted run again on the
    /// next placement.
    /// </summary>
    private void ChangedView(Camera2DView view) {
        CameraManager2D.instance.onViewChanged -= ChangedView;

        placedCount = 0;
        hasLookedAround = true;
    }

    /// <summary>
    /// Plays the giveMask line each time the view switches to myView, but only if no other text is
    /// currently showing.
    /// </summary>
    private void CheckAlbertMaskView(Camera2DView view) {
        if (view == myView) {
            if (UISpaceText.instance.textShowing == null) {
                if (talkRoutine != null) {
                    StopCoroutine(talkRoutine);
                }
                mouthAnimator.enabled = true;
                mouthAnimator.Play("AlbertMouthAnim", 0, 0);
                UISpaceText.instance.ShowText(giveMask.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver1);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver1));
            }
        }
    }

    /// <summary>
    /// Subscribed only while the golden theme is on and music is unchecked, and it removes itself
    /// after firing. Example: at step 4 (blood only) it moves to 6; at step 7 (blood and code) it
    /// moves to 9.
    /// </summary>
    private void CheckRadioView(Camera2DView view) {
        if (view == radioView) {
            musicChecked = true;
            if (bloodsideChecked && musicChecked && codeChecked) {
                FindObjectOfType<PowerCubePuzzle>().UberReactivated();
            }
            CameraManager2D.instance.onViewChanged -= CheckRadioView;
            if (CurrentPuzzleStep == 2) {
                CurrentPuzzleStep = 3;
            } else if (CurrentPuzzleStep == 4) {
                CurrentPuzzleStep = 6;
            } else if (CurrentPuzzleStep == 5) {
                CurrentPuzzleStep = 8;
            } else if (CurrentPuzzleStep == 7) {
                CurrentPuzzleStep = 9;
            }
        }
    }
    /// <summary>
    /// Counterpart for the blood side, subscribed by SetBloodColor. Example: at step 3 (music only)
    /// it moves to 6; at step 8 (code and music) it moves to 9.
    /// </summary>
    private void CheckBloodView(Camera2DView view) {
        if (view == bloodView) {
            bloodsideChecked = true;
            if (bloodsideChecked && musicChecked && codeChecked) {
                FindObjectOfType<PowerCubePuzzle>().UberReactivated();
            }
            CameraManager2D.instance.onViewChanged -= CheckBloodView;
            // Leaves the step unchanged when the current step is not one of 2, 3, 5 or 8, though
            // the flag is still set.
            Debug.Log("ADWD");
            if (CurrentPuzzleStep == 2) {
                CurrentPuzzleStep = 4;
            } else if (CurrentPuzzleStep == 3) {
                CurrentPuzzleStep = 6;
            } else if (CurrentPuzzleStep == 5) {
                CurrentPuzzleStep = 7;
            } else if (CurrentPuzzleStep == 8) {
                CurrentPuzzleStep = 9;
            }
        }
    }

    /// <summary>
    /// Called externally rather than from a view change. Example: at step 4 (blood only) it moves
    /// to 7. Steps other than 2, 3, 4 and 6 keep their number while the flag is set.
    /// </summary>
    public void CodeUpdated() {
        codeChecked = true;
        if (bloodsideChecked && musicChecked && codeChecked) {
            FindObjectOfType<PowerCubePuzzle>().UberReactivated();
        }
        if (CurrentPuzzleStep == 2) {
            CurrentPuzzleStep = 5;
        } else if (CurrentPuzzleStep == 3) {
            CurrentPuzzleStep = 8;
        } else if (CurrentPuzzleStep == 4) {
            CurrentPuzzleStep = 7;
        } else if (CurrentPuzzleStep == 6) {
            CurrentPuzzleStep = 9;
        }
    }

    /// <summary>
    /// Every visit to myView switches from the open pose to the normal one. The albertCube line
    /// only plays when no text is showing.
    /// </summary>
    private void CheckAlbertView(Camera2DView view) {
        if (view == myView) {
            openStanding.SetActive(false);
            normalStanding.SetActive(true);
            if (UISpaceText.instance.textShowing == null) {
                if (talkRoutine != null) {
                    StopCoroutine(talkRoutine);
                }
                mouthAnimator.enabled = true;
                mouthAnimator.Play("AlbertMouthAnim", 0, 0);
                UISpaceText.instance.ShowText(albertCube.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver2);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver2));
            }
        }
    }

    /// <summary>
    /// Starts the cube phase at step 10. IndexOf returns −1 when placed is null, in which case no
    /// pickup is restored.
    /// </summary>
    public void Deactivate() {
        if (textRoutine != null) {
            StopCoroutine(textRoutine);
        }
        
        CameraManager2D.instance.onViewChanged += CheckAlbertView;
        cubePlaced = true;
        CurrentPuzzleStep = 10;
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        interactables[2].enabled = false;

        var index = interactables.IndexOf(placed);
        // The pickup for the mask on the slot is shown and moved back to its start position. Its
        // component is then disabled, so it can be seen but not picked up.
        if (index == 0) {
            bloodMaskPickup.gameObject.SetActive(true);
            bloodMaskPickup.GetComponent<SpriteRenderer>().enabled = true;
            bloodMaskPickup.transform.localPosition = startPosBloodMaskPickup;
            foreach (var VARIABLE in bloodMaskPickup.RenderersToDisable) {
                ((SpriteRenderer) VARIABLE).enabled = true;
            }
            bloodMaskPickup.enabled = false;
        } else if (index == 1) {
            musicMaskPickup.GetComponent<SpriteRenderer>().enabled = true;
            musicMaskPickup.gameObject.SetActive(true);
            musicMaskPickup.transform.localPosition = startPosMusicMaskPickup;
            foreach (var VARIABLE in musicMaskPickup.RenderersToDisable) {
                ((SpriteRenderer) VARIABLE).enabled = true;
            }
            musicMaskPickup.enabled = false;
        } else if (index == 2) {
            snowMaskPickup.gameObject.SetActive(true);
            snowMaskPickup.GetComponent<SpriteRenderer>().enabled = true;
            snowMaskPickup.transform.localPosition = startPosSnowMaskPickup;
            foreach (var VARIABLE in snowMaskPickup.RenderersToDisable) {
                ((SpriteRenderer) VARIABLE).enabled = true;
            }
            snowMaskPickup.enabled = false;
        }
        
        if (placed != null) {
            placed.GetComponent<SpriteRenderer>().enabled = false;
            placed = null;
        }

        deerMaskSmall.enabled = false;
        musicMaskSmall.enabled = false;
        snowMaskSmall.enabled = false;
        ResetColorAndVignette();
        openStanding.SetActive(true);
        dancingStanding.SetActive(false);
        normalStanding.SetActive(false);
    }
    
    /// <summary>
    /// Waits one frame before re-enabling. Index 0 always comes back with its collider. Indices 1
    /// and 2 only come back while the cube is not placed.
    /// </summary>
    private IEnumerator DelayActivated() {
        yield return null;
        interactables[0].enabled = true;
        interactables[0].GetComponent<Collider>().enabled = true;

        if (!cubePlaced) {
            interactables[1].enabled = true;
            interactables[1].GetComponent<Collider>().enabled = true;
            
            interactables[2].enabled = true;
            interactables[2].GetComponent<Collider>().enabled = true;
        }
    }
    
    /// <summary>
    /// Sways oldBody between +1.5° and −1.5° around z and 0.05 units either side of its start x,
    /// taking 1.3 s per half. dancing is rechecked between halves, so a stop takes effect within
    /// one half-swing.
    /// </summary>
    private IEnumerator DanceAlbert() {
        while (dancing) {
            oldBody.transform.DORotate(new Vector3(0f,0f,1.5f), 1.3f).SetEase(Ease.InOutSine);
            oldBody.transform.DOLocalMoveX(startPosOldBody.x - 0.05f, 1.3f).SetEase(Ease.InOutSine);
            
            yield return new WaitForSeconds(1.3f);

            if (dancing) {
                oldBody.transform.DORotate(new Vector3(0f, 0f, -1.5f), 1.3f).SetEase(Ease.InOutSine);

                oldBody.transform.DOLocalMoveX(startPosOldBody.x + 0.05f, 1.3f).SetEase(Ease.InOutSine);
            
                yield return new WaitForSeconds(1.3f);
            }
        }

        // Settles back to the start x and zero rotation over 0.7 s. Clearing the handle lets
        // SetGoldenColor start a new dance later.
        oldBody.transform.DOLocalMoveX(startPosOldBody.x, 0.7f).SetEase(Ease.InOutSine);
        oldBody.transform.DORotate(new Vector3(0f, 0f, 0f), 0.7f).SetEase(Ease.OutCirc);

        dancingRoutine = null;
    }
    
    /// <summary>
    /// Like DanceAlbert but with 1.55 s halves. Objects whose name contains "Albert" swing in the
    /// opposite phase to the others.
    /// </summary>
    private IEnumerator DanceObject(Transform objectToDance) {
        while (dancing) {
            if (objectToDance.name.Contains("Albert")) {
                objectToDance.DORotate(new Vector3(0f, 0f, -1.5f), 1.55f).SetEase(Ease.InOutSine);
            } else {
                objectToDance.DORotate(new Vector3(0f, 0f, 1.5f), 1.55f).SetEase(Ease.InOutSine);
            }
            
            yield return new WaitForSeconds(1.55f);

            if (dancing) {
                if (objectToDance.name.Contains("Albert")) {
                    objectToDance.DORotate(new Vector3(0f, 0f, 1.5f), 1.55f).SetEase(Ease.InOutSine);
                } else {
                    objectToDance.DORotate(new Vector3(0f, 0f, -1.5f), 1.55f).SetEase(Ease.InOutSine);
                }
            
                yield return new WaitForSeconds(1.55f);
            }
        }
        objectToDance.DORotate(new Vector3(0f, 0f, 0f), 0.7f).SetEase(Ease.OutCirc);
    }
    
    /// <summary>
    /// The radio check is only armed while music is unchecked. If dancing is switched back on
    /// before the old loop exits, the handle is still set and the running loops simply continue.
    /// </summary>
    private void SetGoldenColor() {
        if (!musicChecked) {
            CameraManager2D.instance.onViewChanged += CheckRadioView;
        }
        dancing = true;
        if (dancingRoutine == null) {
            dancingRoutine = StartCoroutine(DanceAlbert());
            foreach (var VARIABLE in danceObjects) {
                StartCoroutine(DanceObject(VARIABLE));
            }
        }
        normalStanding.SetActive(false);
        dancingStanding.SetActive(true);
        
        FindObjectOfType<RadioInteractable>().OnlyFamilyTune(true);
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(maskMusic, 0f, true, true, 0.7f));
        
        music.SetActive(true);
        MoodEnhancer2D.instance.LerpSceneColor(new Color(1f, 0.68f, 0.43f), 2f);
        MoodEnhancer2D.instance.LerpVignette(new Color(1f, 0.58f, 0f, 0.47f), 2f);
    }
    
    /// <summary>
    /// bloodActive must be set before RandomBloodDrip starts, because that loop exits as soon as
    /// the flag is false.
    /// </summary>
    private void SetBloodColor() {
        if (!bloodsideChecked) {
            CameraManager2D.instance.onViewChanged += CheckBloodView;   
        }
        FindObjectOfType<SchoolboardPuzzle>().HideAllSprites();
        bloodActive = true;
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(totalDarkness, 0.2f, true));
        
        blood.SetActive(true);
        blood.GetComponent<AudioSource>().Play();
        StartCoroutine(RandomBloodDrip());
        
        codeSchool.SetActive(true);
        MoodEnhancer2D.instance.LerpSceneColor(new Color(1f, 0.58f, 0.58f), 2f);
        MoodEnhancer2D.instance.LerpVignette(new Color(0.48f, 0f, 0.03f, 0.45f), 2f);
    }
    
    /// <summary>
    /// indicatorAnimating is set only here and never cleared, so the ShapeIndicator loops for the
    /// indicator's children are started once.
    /// </summary>
    private void SetWhiteColor() {
        FindObjectOfType<SoulMachinePuzzle>().SetFinal();
        snow.DOFade(1f, 0.5f);
        indicator.SetActive(true);
        if (!indicatorAnimating) {
            indicatorAnimating = true;
            foreach (Transform VARIABLE in indicator.transform) {
                StartCoroutine(ShapeIndicator(VARIABLE, VARIABLE.localScale));
            }    
        }
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(snowMusic, 0.2f, true));
        MoodEnhancer2D.instance.LerpSceneColor(Color.white, 2f);
        MoodEnhancer2D.instance.LerpVignette(new Color(0.85f, 0.85f, 0.85f), 2f);
    }

    /// <summary>
    /// Undoes every theme. Removing a CheckBloodView or CheckRadioView handler that is not
    /// subscribed does nothing, so this is fine to call in any state.
    /// </summary>
    private void ResetColorAndVignette() {
        indicator.SetActive(false);
        FindObjectOfType<SoulMachinePuzzle>().ResetFinal();
        CameraManager2D.instance.onViewChanged -= CheckBloodView; 
        CameraManager2D.instance.onViewChanged -= CheckRadioView; 
        dancing = false;
        // Only changes the music when the track differs from normalMusic.
        if (FindObjectOfType<MusicManager>().GetMusic() != normalMusic) {
            StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(normalMusic, 0.2f, true));
        }
        FindObjectOfType<RadioInteractable>().OnlyFamilyTune(false);
        normalStanding.SetActive(true);
        dancingStanding.SetActive(false);
        music.SetActive(false);
        bloodActive = false;
        blood.GetComponent<AudioSource>().Stop();
        codeSchool.SetActive(false);

        bloodDrip.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        indicator.SetActive(false);
        snow.DOFade(0f, 0.5f);
        MoodEnhancer2D.instance.DisableColor();
        MoodEnhancer2D.instance.DisableVignette();
    }

    /// <summary>
    /// Open for a random 2–6 s, closed for 0.1 s, repeating for the component's lifetime.
    /// </summary>
    private IEnumerator BlinkEyes() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(2f, 6f));
            eyeRenderer.sprite = eyeClosed;
            yield return new WaitForSeconds(0.1f);
            eyeRenderer.sprite = eyeOpen;
        }
    }

    /// <summary>
    /// Pulses using the x scale. With x of 0.4, it shrinks to 0.28 over 0.6 s, then returns to 0.4
    /// over 1.4 s.
    /// </summary>
    private IEnumerator ShapeIndicator(Transform t, Vector3 startScale) {
        while (true) {
            t.DOScale(startScale.x * 0.7f, 1f - startScale.x);
            yield return new WaitForSeconds(1f - startScale.x);
            t.DOScale(startScale.x, 1f + startScale.x);
            yield return new WaitForSeconds(1f + startScale.x);
        }
    }

    /// <summary>
    /// Fires when cubePlace completes. It moves to step 11 and stops the CheckAlbertView listener
    /// that Deactivate added.
    /// </summary>
    private void CubePlaced(bool isFinished, InteractableBase interactable) {
        CurrentPuzzleStep = 11;
        FindObjectOfType<RadioInteractable>().OnlyFamilyTune(true);
        codeSchool.SetActive(true);
        CameraManager2D.instance.onViewChanged -= CheckAlbertView;
        holder.SetParent(holder.parent.parent);
    }

    /// <summary>
    /// Enters the ending dialogue at step 11. Completing albertButton then arms PlayText through
    /// CheckText.
    /// </summary>
    public void PrepareLastTexts() {
        CurrentPuzzleStep = 11;
        Debug.Log("2");
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        interactables[2].enabled = false;
        albertButton.enabled = true;

        albertButton.onInteractableComplete += CheckText;
        
        openStanding.SetActive(false);
        cubeStanding.SetActive(true);
        normalStanding.SetActive(false);
    }

    /// <summary>
    /// One-shot: on the first view change after a line starts, it stops the audio, rewinds the
    /// mouth to its first frame, applies it with Update(0) and freezes the animator.
    /// </summary>
    private void StopVoiceOver(Camera2DView view) {
        CameraManager2D.instance.onViewChanged -= StopVoiceOver;
        GetComponent<AudioSource>().Stop();
        if (talkRoutine != null) {
            StopCoroutine(talkRoutine);
            mouthAnimator.Play("AlbertMouthAnim", 0, 0);
            mouthAnimator.Update(0f);
            mouthAnimator.enabled = false;
            talkRoutine = null;
        }
    }

    /// <summary>
    /// Removes itself on each call, so every line needs a new albertButton completion through
    /// CheckText. If text is already showing, the click only clears it and count does not advance.
    /// </summary>
    private void PlayText(Vector2 screenPoint, float duration, float distance) {
        InputProcessor.instance.onClickRelease -= PlayText;

        if (UISpaceText.instance.textShowing == null) {
            CameraManager2D.instance.onViewChanged += StopVoiceOver;
            if (talkRoutine != null) {
                StopCoroutine(talkRoutine);
            }
            count++;
            mouthAnimator.enabled = true;
            mouthAnimator.Play("AlbertMouthAnim", 0, 0);
            if (count == 1) {
                UISpaceText.instance.ShowText(endText1.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver3);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver3));
            }
            if (count == 2) {
                UISpaceText.instance.ShowText(endText2.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver4);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver4));
            }
            if (count == 3) {
                UISpaceText.instance.ShowText(endText3.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver5);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver5));
            }
            if (count == 4) {
                UISpaceText.instance.ShowText(endText4.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver6);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver6));
            }
            if (count == 5) {
                UISpaceText.instance.ShowText(endText5.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver7);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver7));
            }
            if (count == 6) {
                StartCoroutine(DelayZoomABit());
                UISpaceText.instance.ShowText(endText6.ToString());
                GetComponent<AudioSource>().PlayOneShot(VoiceOver8);
                talkRoutine = StartCoroutine(CheckAnimationTiming(VoiceOver8));
                
                count = 4;
                FindObjectOfType<AlbertEnd2DPuzzle>().LoadTransition();
                
            }
        } else {
            UISpaceText.instance.ShowText("");
        }
       

    }
    
    /// <summary>
    /// Enables cubeZoom 1 s after the last line starts.
    /// </summary>
    private IEnumerator DelayZoomABit() {
        yield return new WaitForSeconds(1f);
        cubeZoom.enabled = true;
    }

    /// <summary>
    /// Arms PlayText for the next click release.
    /// </summary>
    private void CheckText(bool done, InteractableBase albert) {
        InputProcessor.instance.onClickRelease += PlayText;

    }

    
    /// <summary>
    /// Calls SwitchView after a 2 s delay.
    /// </summary>
    private IEnumerator ChangeView() {
        yield return new WaitForSeconds(2f);
        FindObjectOfType<AlbertEnd2DPuzzle>().SwitchView();
    }
    
    /// <summary>
    /// Every 0.2 s it picks a random animator from bloodDripAnimators (the integer Random.Range
    /// excludes the upper bound). It triggers Drip unless that animator is already in
    /// BloodDripAnimation. The list must not be empty.
    /// </summary>
    private IEnumerator RandomBloodDrip() {
        while (bloodActive) {
            var anim = bloodDripAnimators[Random.Range(0, bloodDripAnimators.Count)];
            if (!anim.GetCurrentAnimatorStateInfo(0).IsName("BloodDripAnimation")) {
                anim.SetTrigger("Drip");
            }
            
            yield return new WaitForSeconds(0.2f);
        }
    }
    
    /// <summary>
    /// Records whether the cube is being held.
    /// </summary>
    private void CubeHeld(bool isFinished, InteractableBase interactable) {
        holding = isFinished;
    }
    
    /// <summary>
    /// timer accumulates while holding or inside is true and is never reset. Once it reaches 10 s,
    /// done latches true and holding is cleared once.
    /// </summary>
    private void Update() {
        if (holding || inside) {
            timer += Time.deltaTime;
        }

        if (timer >= 10f && !done) {
            done = true;
            holding = false;
        }
    }

    /// <summary>
    /// Keeps the mouth animation looping for the clip's length, measured with timeSinceLevelLoad.
    /// It restarts the state when normalizedTime passes 1. At the end it rewinds, applies the first
    /// frame with Update(0), disables the animator and clears talkRoutine.
    /// </summary>
    private IEnumerator CheckAnimationTiming(AudioClip clip) {
        var totalTime = clip.length;
        var timeStartTime = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad - timeStartTime < totalTime) {
            if (mouthAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1) {
                mouthAnimator.Play("AlbertMouthAnim", 0, 0);
            }

            yield return null;
        }
        
        mouthAnimator.Play("AlbertMouthAnim", 0, 0);
        mouthAnimator.Update(0f);
        mouthAnimator.enabled = false;
        talkRoutine = null;
    }
}
