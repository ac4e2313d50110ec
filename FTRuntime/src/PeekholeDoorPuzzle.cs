/*
 * Drives a three-dial peekhole puzzle. Dial completions are checked against up to four ordered
 * combinations, and each one revealed switches the door hints to a new pattern. The fourth
 * combination opens the doors onto a rose that is pressed through two stages. A later mode,
 * entered by ActivatePreta, checks one more combination, then moves through two timed clicks to a
 * shock sequence that cracks the lens, extends the peekhole and reveals a fuse whose pickup sets
 * the final step. Progress lives in CurrentPuzzleStep, which the live handlers set and Initialize
 * replays through the seven LoadStep methods; the counters opened, openedPreta and roseIndex gate
 * which advance each event may make.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PeekholeDoorPuzzle : PuzzleBase {
    /// <summary>
    /// Hint sprites, addressed by their position in this list. Each solutionResult list names the
    /// indices that fade to transparent for its stage, while every other renderer fades to opaque
    /// white.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> doorRenderers;
    /// <summary>
    /// Target dial positions for each stage. Elements 0 to 2 are compared against the currentIndex
    /// of interactables[0] to [2], so each list needs at least three entries.
    /// </summary>
    [SerializeField] private List<int> solution1;
    [SerializeField] private List<int> solution2;
    [SerializeField] private List<int> solution3;
    [SerializeField] private List<int> solution4;
    /// <summary>
    /// Door-hint indices revealed when the matching stage is solved, used by SwitchHints, the
    /// LoadStep methods and CloseByFloppy.
    /// </summary>
    [SerializeField] private List<int> solutionResult1;
    [SerializeField] private List<int> solutionResult2;
    [SerializeField] private List<int> solutionResult3;
    [SerializeField] private List<int> solutionResult4;
    /// <summary>
    /// Alternate values that Start assigns over the regular list fields when idVersion is 1.
    /// </summary>
    [SerializeField] private List<int> solution1Alt;
    [SerializeField] private List<int> solution2Alt;
    [SerializeField] private List<int> solution3Alt;
    [SerializeField] private List<int> solution4Alt;
    [SerializeField] private List<int> solutionResult1Alt;
    [SerializeField] private List<int> solutionResult2Alt;
    [SerializeField] private List<int> solutionResult3Alt;
    [SerializeField] private List<int> solutionResult4Alt;
    [SerializeField] private SpriteRenderer lensRenderer;
    [SerializeField] private Transform doorLeft;
    [SerializeField] private Transform doorRight;
    [SerializeField] private SpriteRenderer backGround;
    [SerializeField] private LensAlpha lensAlpha;
    [SerializeField] private Transform rose;
    [SerializeField] private GameObject preta;
    [SerializeField] private GameObject mouse;
    /// <summary>
    /// Combination checked against the dials while pretaMode is set and openedPreta is 0.
    /// </summary>
    [SerializeField] private List<int> solutionPreta1;
    [SerializeField] private List<int> solutionPreta2;
    [SerializeField] private List<int> solutionPreta3;
    [SerializeField] private List<int> solutionPreta1Alt;
    [SerializeField] private List<int> solutionPreta2Alt;
    [SerializeField] private List<int> solutionPreta3Alt;

    /// <summary>
    /// Raised by one on dial stages 2 to 4, in LoadStep3 and in CloseByFloppy.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Highest dial stage reached, 0 to 4. The check for stage n in InteractableCompleted runs only
    /// when opened is at least n-1, so the combinations must be found in order.
    /// </summary>
    private int opened = 0;
    /// <summary>
    /// Later-mode progress: 0 waits for the combination, 1 follows it, 2 follows the first timed
    /// click and 3 the second.
    /// </summary>
    private int openedPreta = 0;
    
    /// <summary>
    /// Once set, the four dial-stage checks and CloseByFloppy are skipped.
    /// </summary>
    private bool done = false;
    /// <summary>
    /// While true, dial completions are compared only against solutionPreta1, and the normal stage
    /// checks are skipped.
    /// </summary>
    public bool pretaMode = false;
    [SerializeField] private Sprite crackedLens;
    [SerializeField] private GameObject bigRoomTank;

    [SerializeField] private CameraNode zoomedNode;

    [SerializeField] private GameObject preta1;
    [SerializeField] private GameObject preta2;
    [SerializeField] private GameObject preta3;
    
    /// <summary>
    /// Time.timeSinceLevelLoad of the last later-mode change. Clicked needs 2 s, then 1 s, to pass
    /// from this time before each advance.
    /// </summary>
    private float timeChanged;

    [SerializeField] private Transform fuseDoor;
    [SerializeField] private Transform peekholeTop;
    [SerializeField] private Transform peekholeBot;
    [SerializeField] private PickUpInteractable fuse;
    [SerializeField] private Animator doorAnimator;
    
    [SerializeField] private AudioEvent corruptedSoul1;
    [SerializeField] private AudioEvent corruptedSoul2;
    [SerializeField] private AudioEvent corruptedSoul3;
    [SerializeField] private AudioEvent glassBreak;
    [SerializeField] private AudioEvent zoomIn;
    [SerializeField] private AudioEvent zoomOut;    
    [SerializeField] private AudioEvent fuseReveal;
    private AudioSource myAudio;
    [SerializeField] private Sprite roseZoomedSprite;
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Rose button presses: 0 starts FadeAndUpdateRose, 1 starts FadeAndFinishRose, and 2 makes the
    /// button branch do nothing.
    /// </summary>
    private int roseIndex = 0;
    [SerializeField] private Sprite originalRose;
    [SerializeField] private SimpleAudioEvent cutsceneRoseA;
    [SerializeField] private SimpleAudioEvent cutsceneRoseB;
    [SerializeField] private SimpleAudioEvent cutsceneSoulA;
    [SerializeField] private SimpleAudioEvent cutsceneSoulB;
    private Vector3 startPosBot;
    private Vector3 startPosTop;
    /// <summary>
    /// Rose resting position. It is captured in Start and again in FadeAndUpdateRose, and restored
    /// by both rose coroutines, LoadStep5 and ActivatePreta.
    /// </summary>
    private Vector3 rosePosition;
    
    [SerializeField] private SpriteRenderer background;
    
    [SerializeField] private Sprite backgroundNew;
    /// <summary>
    /// Builds the seven step loaders in order, so index i of puzzleStepMethods restores step i+1
    /// and Initialize can replay them by count. The alternate solution lists are swapped in before
    /// base.Start() runs. The zoom node is disabled here and is enabled again only when a dial
    /// stage matches.
    /// </summary>
    protected override void Start() {
        zoomedNode.onNodeSelected += SoundZoom;
        rosePosition = rose.localPosition;
        startPosBot = peekholeBot.localPosition;
        startPosTop = peekholeTop.localPosition;
        
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);

        // Without a GameTokenManager instance, idVersion keeps its default of 0 and the regular
        // lists are used.
        if (GameTokenManager.instance != null) idVersion = GameTokenManager.instance.id;
        if (idVersion == 1) {
            solution1 = solution1Alt;
            solution2 = solution2Alt;
            solution3 = solution3Alt;
            solution4 = solution4Alt;
            solutionResult1 = solutionResult1Alt;
            solutionResult2 = solutionResult2Alt;
            solutionResult3 = solutionResult3Alt;
            solutionResult4 = solutionResult4Alt;
            solutionPreta1 = solutionPreta1Alt;
            solutionPreta2 = solutionPreta2Alt;
            solutionPreta3 = solutionPreta3Alt;
        }

        base.Start();
        
        zoomedNode.enabled = false;
        
        // Starts the self-restarting background flicker loop, which ActivatePreta's
        // StopAllCoroutines ends.
        StartCoroutine(FlickerBackground());
        
        myAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Replays the first CurrentPuzzleStep loaders in order. For example, CurrentPuzzleStep 3 runs
    /// LoadStep1, LoadStep2 and LoadStep3. The guards inside the loaders let only the latest dial
    /// stage set the dials and door hints.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        
        for (int i = 0; i < CurrentPuzzleStep; i++) {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1() {
        StartCoroutine(transitionColor(lensRenderer, new Color(.2f, .2f, .2f, .2f)));
        lensAlpha.enabled = true;
        interactables[0].enabled = true;
        interactables[1].enabled = true;
        interactables[2].enabled = true;
        // True only when this is the last loader replayed (CurrentPuzzleStep 1), so stage 1 dials
        // and hints are applied only if no later loader will overwrite them. With
        // CurrentPuzzleStep 3, this block is skipped.
        if (CurrentPuzzleStep < 2) {
            ((PeekholeComputerRotateInteractable)interactables[0]).SetIndex(solution1[0]);
            ((PeekholeComputerRotateInteractable)interactables[1]).SetIndex(solution1[1]);
            ((PeekholeComputerRotateInteractable)interactables[2]).SetIndex(solution1[2]);

            opened = 1;
            // Two passes: every renderer outside solutionResult1 fades to opaque white, then each
            // listed index fades to transparent, which leaves only this stage's hint openings
            // clear.
            foreach (SpriteRenderer renderer in doorRenderers) {
                if (!solutionResult1.Contains(doorRenderers.IndexOf(renderer))) {
                    StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
                }
            }

            foreach (int index in solutionResult1) {
                StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
            }
        }
    }
    
    private void LoadStep2() {
        // Runs only when step 2 is the last step replayed, following the same guard pattern as
        // LoadStep1.
        if (CurrentPuzzleStep < 3) {
            opened = 2;
            
            ((PeekholeComputerRotateInteractable)interactables[0]).SetIndex(solution2[0]);
            ((PeekholeComputerRotateInteractable)interactables[1]).SetIndex(solution2[1]);
            ((PeekholeComputerRotateInteractable)interactables[2]).SetIndex(solution2[2]);
            foreach (SpriteRenderer renderer in doorRenderers) {
                if (!solutionResult2.Contains(doorRenderers.IndexOf(renderer))) {
                    StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
                }
            }

            foreach (int index in solutionResult2) {
                StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
            }
            // Sets the flag on the FlickSwitchPuzzle singleton, as the live stage 2 branch does.
            FlickSwitchPuzzle.instance.canOpenFloppy = true;
        }
    }

    private void LoadStep3() {
        // Runs only when step 3 is the last step replayed. It also raises currentIndex and sets
        // canOpenFloppy.
        if (CurrentPuzzleStep < 4) {
            ((PeekholeComputerRotateInteractable)interactables[0]).SetIndex(solution3[0]);
            ((PeekholeComputerRotateInteractable)interactables[1]).SetIndex(solution3[1]);
            ((PeekholeComputerRotateInteractable)interactables[2]).SetIndex(solution3[2]);
            
            opened = 3;
            foreach (SpriteRenderer renderer in doorRenderers) {
                if (!solutionResult3.Contains(doorRenderers.IndexOf(renderer))) {
                    StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
                }
            }

            foreach (int index in solutionResult3) {
                StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
            }
            currentIndex++;
            FlickSwitchPuzzle.instance.canOpenFloppy = true;
        }
    }

    /// <summary>
    /// Has no guard. It shows the final hint pattern and nudges each door 0.025 units (1/40)
    /// outward instead of animating it. It then shows the rose in white, fades the lens to black
    /// after 0.25 s and sets done.
    /// </summary>
    private void LoadStep4() {
        opened = 4;
        foreach (SpriteRenderer renderer in doorRenderers) {
            if (!solutionResult4.Contains(doorRenderers.IndexOf(renderer))) {
                StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
            }
        }

        foreach (int index in solutionResult4) {
            StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
        }

        doorLeft.localPosition += Vector3.left / 40;
        doorRight.localPosition += Vector3.right / 40;

        ((SpriteRenderer)rose.GetComponent(typeof(SpriteRenderer))).color = Color.white;

        StartCoroutine(ClosePeekhole());
        
        done = true;
    }
    
    /// <summary>
    /// Restores the later-mode scene as ActivatePreta does, but without stopping coroutines or
    /// changing CurrentPuzzleStep. The rose gets its scale set explicitly and its sprite set to
    /// originalRose.
    /// </summary>
    private void LoadStep5() {
        rose.localPosition = rosePosition;
        rose.transform.localScale = new Vector3(-.0059f, .0059f, .0021002121f);
        ((SpriteRenderer)rose.GetComponent(typeof(SpriteRenderer))).sprite = originalRose;
        preta1.SetActive(true);
        pretaMode = true;
        background.sprite = backgroundNew;
    }

    /// <summary>
    /// Restores the state left by the shock and EndSequence: a cracked black lens, an emissive tank
    /// and the later mode off. The fuse door sits at the -150 degree angle EndSequence rotates to,
    /// and the fuse is enabled and listening for its pickup.
    /// </summary>
    private void LoadStep6() {
        lensRenderer.sprite = crackedLens;
        lensRenderer.color = Color.black;
        bigRoomTank.GetComponent<Renderer>().material.EnableKeyword("_EMISSION");
        pretaMode = false;
        preta1.SetActive(false);
        fuseDoor.localEulerAngles = new Vector3(-150, 0, 0);
        fuse.enabled = true;
        fuse.onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// Hides the fuse and its first child's mesh after pickup. GetChild(0) requires that child to
    /// exist.
    /// </summary>
    private void LoadStep7() {
        fuse.enabled = false;
        fuse.GetComponent<MeshRenderer>().enabled = false;
        fuse.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    /// <summary>
    /// Enables the three dials and subscribes InteractableCompleted to each one. The activated flag
    /// stops repeat calls from subscribing twice. The zoom node's object becomes active, but its
    /// component and collider stay off until a stage is solved.
    /// </summary>
    public void Activate() {
        if (activated) return;
        activated = true;
        zoomedNode.gameObject.SetActive(true);
        zoomedNode.enabled = false;
        zoomedNode.GetComponent<Collider>().enabled = false;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }

    private bool activated;

    private int idVersion;

    /// <summary>
    /// Yields one frame and does no other work.
    /// </summary>
    IEnumerator MovePreta() {
        yield return null;
    }

    /// <summary>
    /// Handles clicks while subscribed, which begins when the later combination matches. The first
    /// click counts only 2 s after the combination and moves openedPreta from 1 to 2. The next
    /// click counts 1 s after that, moves openedPreta to 3 and unsubscribes this handler. Clicks
    /// inside a wait are dropped, not queued.
    /// </summary>
    private void Clicked(Vector2 position) {
        if (openedPreta == 1 && Time.timeSinceLevelLoad - timeChanged > 2) {
            if (openedPreta == 1) openedPreta = 2;
            preta1.transform.DOLocalMove(preta1.transform.localPosition + Vector3.right * 0.01013f, 0.5f).SetEase(Ease.OutCirc);
            // Index 2 requires at least three AudioSource components on this object; the same
            // holds wherever a cutscene clip plays.
            cutsceneSoulA.Play(GetComponents<AudioSource>()[2]);
            StartCoroutine(BlackFlicker());
            timeChanged = Time.timeSinceLevelLoad;
            corruptedSoul2.Play(myAudio);
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
            return;
        }
        
        if (openedPreta == 2 && Time.timeSinceLevelLoad - timeChanged > 1) {
            if (openedPreta == 2) openedPreta = 3;
            else return;
            cutsceneSoulB.Play(GetComponents<AudioSource>()[2]);
            InputProcessor.instance.onProcessClick -= Clicked;
            FindObjectOfType<PeekholeOpenPuzzle>().PeekholeDone();
            // Step 6 is recorded before the shock runs, so a replay from this point uses
            // LoadStep6's restored cracked state.
            CurrentPuzzleStep = 6;
            // This finishes a peekhole
            ComputerPuzzle.instance.FusePeekholeDone();
            preta1.SetActive(false);

            preta2.SetActive(true);
            // preta2 starts 0.1 units lower and tweens back to its placed position in 0.2 s.
            Vector3 original = preta2.transform.localPosition;
            preta2.transform.localPosition -= Vector3.up * 0.1f;
            preta2.transform.DOLocalMove(original, 0.2f).SetEase(Ease.OutCirc);
            StartCoroutine(BlackFlicker());
            
            corruptedSoul3.Play(myAudio);
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            // PretaShock runs the remainder: it cracks the lens and attaches CameraZoomedOut.
            StartCoroutine(PretaShock());
            pretaMode = false;
        }
    }
    
    /// <summary>
    /// Receives completions from the dials, the rose button (interactables[3]) and the fuse. The
    /// button branch unsubscribes the button before starting its animation, and only
    /// FadeAndUpdateRose subscribes it again, after its 2 s pause.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is ButtonInteractable) {
            interactables[3].enabled = false;
            interactables[3].onInteractableComplete -= InteractableCompleted;
            if (roseIndex == 0) StartCoroutine(FadeAndUpdateRose());
            else if (roseIndex == 1) StartCoroutine(FadeAndFinishRose());
            return;
        }
        // A fuse pickup records step 7 and then continues into the checks below.
        if (interactable is PickUpInteractable) CurrentPuzzleStep = 7;

        // In the later mode, only the combination check runs and the method returns here. Once
        // openedPreta leaves 0, further dial changes have no effect.
        if (pretaMode) {
            if (openedPreta == 0 && ((PeekholeComputerRotateInteractable)interactables[0]).currentIndex == solutionPreta1[0] && ((PeekholeComputerRotateInteractable)interactables[1]).currentIndex == solutionPreta1[1] && ((PeekholeComputerRotateInteractable)interactables[2]).currentIndex == solutionPreta1[2]) {
                timeChanged = Time.timeSinceLevelLoad;
                openedPreta = 1;
                CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
                StartCoroutine(transitionColor(lensRenderer, new Color(0f,0f,0f,0f)));
                preta1.SetActive(true);
                // Clicks now go to Clicked, which drives the next two advances.
                InputProcessor.instance.onProcessClick += Clicked;
                InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
                corruptedSoul1.Play(myAudio);
            }
            return;
        }

        if (done) return;
        
        // The zoom node is disabled on every dial completion that reaches here, and only a
        // matching stage below enables it again.
        zoomedNode.enabled = false;
        // The four checks run in sequence within one call. Each is gated by the opened value left
        // by the checks before it, so a stage that raises opened lets the next check run
        // immediately.
        if (((PeekholeComputerRotateInteractable)interactables[0]).currentIndex == solution1[0] && ((PeekholeComputerRotateInteractable)interactables[1]).currentIndex == solution1[1] && ((PeekholeComputerRotateInteractable)interactables[2]).currentIndex == solution1[2]) {
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            opened = 1;
            CurrentPuzzleStep = 1;
            StartCoroutine(transitionColor(lensRenderer, new Color(.2f, .2f, .2f, .2f)));
            lensAlpha.enabled = true;
            FindObjectOfType<FanRotateInteractable>().ReduceFan();
            StartCoroutine(SwitchHints(solutionResult1));
            StartCoroutine(BlackFlicker());
            zoomedNode.enabled = true;
        }

        if (opened > 0 && ((PeekholeComputerRotateInteractable)interactables[0]).currentIndex == solution2[0] && ((PeekholeComputerRotateInteractable)interactables[1]).currentIndex == solution2[1] && ((PeekholeComputerRotateInteractable)interactables[2]).currentIndex == solution2[2]) {
            // opened rises only from the value just below, so rematching an earlier stage leaves a
            // higher opened as it is. For example, with opened at 3, setting the dials to
            // solution2 keeps opened at 3.
            if(opened == 1) opened++;
            CurrentPuzzleStep = 2;
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            StartCoroutine(SwitchHints(solutionResult2));
            currentIndex++;
            StartCoroutine(BlackFlicker());
            zoomedNode.enabled = true;
            FlickSwitchPuzzle.instance.canOpenFloppy = true;
        }

        if (opened > 1 && ((PeekholeComputerRotateInteractable)interactables[0]).currentIndex == solution3[0] && ((PeekholeComputerRotateInteractable)interactables[1]).currentIndex == solution3[1] && ((PeekholeComputerRotateInteractable)interactables[2]).currentIndex == solution3[2]) {
            if(opened == 2) opened++;
            CurrentPuzzleStep = 3;
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            StartCoroutine(SwitchHints(solutionResult3));
            currentIndex++;
            StartCoroutine(BlackFlicker());
            // This finishes the first peekhole
            ComputerPuzzle.instance.PeekholeDone();
            zoomedNode.enabled = true;
        }
        
        if (opened > 2 && ((PeekholeComputerRotateInteractable)interactables[0]).currentIndex == solution4[0] && ((PeekholeComputerRotateInteractable)interactables[1]).currentIndex == solution4[1] && ((PeekholeComputerRotateInteractable)interactables[2]).currentIndex == solution4[2]) {
            if(opened == 3) opened++;
            CurrentPuzzleStep = 4;
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            StartCoroutine(SwitchHints(solutionResult4));
            currentIndex++;
            // Stage 4 locks zoom and opens the doors through MoveDoors, which then arms the rose
            // button. It also sets done, so later dial changes are ignored.
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
            StartCoroutine(MoveDoors());
            done = true;
            zoomedNode.enabled = true;
        }
    }

    /// <summary>
    /// Completes stage 4 without the dials. It applies the final hint pattern and tweens the doors
    /// open. It does nothing once done is set, and unlike MoveDoors it does not enable the rose
    /// button.
    /// </summary>
    public void CloseByFloppy() {
        if (done) return;
        if(opened == 3) opened++;
        CurrentPuzzleStep = 4;
        foreach (SpriteRenderer renderer in doorRenderers) {
            if (!solutionResult4.Contains(doorRenderers.IndexOf(renderer))) {
                StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
            }
        }

        foreach (int index in solutionResult4) {
            StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
        }

        currentIndex++;
        MoveDoorsFloppy();
        done = true;
    }

    /// <summary>
    /// Tweens each door 0.0326 units outward over 4.5 s with linear easing, the same distance and
    /// duration as MoveDoors. It also disables the zoom node and its box collider.
    /// </summary>
    void MoveDoorsFloppy() {
        float timer = 0;
        Vector3 original = doorLeft.localPosition;
        Vector3 original2 = doorRight.localPosition;
        zoomedNode.GetComponent<BoxCollider>().enabled = false;
        zoomedNode.enabled = false;
        // original - Vector3.left * -0.0326 equals original moved 0.0326 units to the left.
        doorLeft.DOLocalMove(original - Vector3.left * -.0326f, 4.5f).SetEase(Ease.Linear);
        doorRight.DOLocalMove(original2 + Vector3.right * .0326f, 4.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Runs after the second later-mode click. CameraZoomedOut is attached first. After 1 s, preta
    /// jitters for 0.5 s, then the lens cracks, the tank gains emission, the peekhole meshes hide
    /// and control returns to the base camera node.
    /// </summary>
    private System.Collections.IEnumerator PretaShock() {
        float timer = 0;
        zoomedNode.onNodeSelected += CameraZoomedOut;
        yield return new WaitForSeconds(1f);
        Vector3 startPosition = preta.transform.localPosition;
        while (timer < .5f) {
            // PingPong keeps the offset within 0 to 0.001 units to the right. With timer/12, the
            // input rises by 0.002 (one full swing) every 0.024 s, giving about 20 swings in 0.5
            // s.
            preta.transform.localPosition = startPosition + (Mathf.PingPong(timer/12f, 0.001f) * Vector3.right);
            timer += Time.deltaTime;
            yield return null;
        }
        glassBreak.Play(myAudio);
        lensRenderer.sprite = crackedLens;
        
        lensRenderer.color = Color.white;
        CameraShake.instance.TraumaOverTime(.2f, .5f, .3f);
        ComputerPuzzle.instance.ThirdFuseDone();
        bigRoomTank.GetComponent<Renderer>().material.EnableKeyword("_EMISSION");
        peekholeTop.GetComponent<MeshRenderer>().enabled = false;
        peekholeBot.GetComponent<MeshRenderer>().enabled = false;
        StartCoroutine(ClosePeekhole(.05f));
        yield return new WaitForSeconds(0.05f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
        CameraManager.instance.MoveToBaseNode(false);
    }

    /// <summary>
    /// Lerps the sprite color from its value at the start to the target over 0.3 s, then assigns
    /// the target exactly so a partial last frame cannot leave it short. Several of these can run
    /// on one renderer at once, and each writes every frame.
    /// </summary>
    private System.Collections.IEnumerator transitionColor(SpriteRenderer renderer, Color targetColor) {
        float timer = 0;
        Color startColor = renderer.color;

        while (timer < 0.3f) {
            renderer.color = Color.Lerp(startColor, targetColor, timer / 0.3f);
            yield return null;
            timer += Time.deltaTime;
        }

        renderer.color = targetColor;
    }

    /// <summary>
    /// Waits 1 s, then fades every renderer not in newSolutions to opaque white. After 0.3 s, one
    /// transitionColor length, it fades the listed indices to transparent. An index outside
    /// doorRenderers throws in that second pass.
    /// </summary>
    private System.Collections.IEnumerator SwitchHints(List<int> newSolutions){
        yield return new WaitForSeconds(1);
        foreach (SpriteRenderer renderer in doorRenderers) {
            if (!newSolutions.Contains(doorRenderers.IndexOf(renderer))) {
                StartCoroutine(transitionColor(renderer, new Color(1, 1, 1, 1)));   
            }
        }
        
        yield return new WaitForSeconds(0.3f);

        foreach (int index in newSolutions) {
            StartCoroutine(transitionColor(doorRenderers[index], new Color(1, 1, 1, 0)));
        }
    }

    /// <summary>
    /// Plays the rose cutscene clip, waits 1 s, then slides each door 0.0326 units outward as timer
    /// goes from 0 to 1 in steps of deltaTime/4.5, so the slide takes about 4.5 s. At timer 0.5,
    /// each door is 0.0163 units out. After a 0.4 s pause, it enables and subscribes the rose
    /// button.
    /// </summary>
    private System.Collections.IEnumerator MoveDoors() {
        float timer = 0;
        cutsceneRoseA.Play(GetComponents<AudioSource>()[2]);
        Vector3 original = doorLeft.localPosition;
        Vector3 original2 = doorRight.localPosition;
        
        yield return new WaitForSeconds(1f);
        while(timer < 1) {
            doorLeft.localPosition = original - Vector3.left * timer * -.0326f;
            doorRight.localPosition = original2 + Vector3.right * timer * .0326f;
            
            yield return null;
            timer += Time.deltaTime / 4.5f;
        }
        
        yield return new WaitForSeconds(0.4f);
        
        // Activate Rose
        interactables[3].enabled = true;
        interactables[3].onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// First rose press. roseIndex is raised at once, so the next press takes FadeAndFinishRose.
    /// The current sprite is saved to originalRose and the zoomed sprite shown. The rose is then
    /// offset 0.01457 units down, scaled by 1 - curve.Evaluate(timer) as timer runs from 0 to 1,
    /// and finally snapped to rosePosition.
    /// </summary>
    private System.Collections.IEnumerator FadeAndUpdateRose() {
        StartCoroutine(BlackFlicker());
        roseIndex++;
        yield return new WaitForSeconds(0.1f);
        cutsceneRoseB.Play(GetComponents<AudioSource>()[2]);
        rosePosition = rose.localPosition;
        rose.localPosition += Vector3.up * -.01457f;
        originalRose = rose.GetComponent<SpriteRenderer>().sprite;
        ((SpriteRenderer)rose.GetComponent(typeof(SpriteRenderer))).sprite = roseZoomedSprite;
        
        float timer = 0;
        while (timer < 1) {
            rose.localPosition = rosePosition + Vector3.up * -.01457f * (1f - curve.Evaluate(timer));
            timer += Time.deltaTime;
            yield return null;
        }
        rose.localPosition = rosePosition;
        yield return new WaitForSeconds(2);
        interactables[3].enabled = true;
        interactables[3].onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// Second rose press. Setting roseIndex to 2 makes later presses do nothing. The peekhole then
    /// fades to black and the achievement is granted when its manager exists. Finally the zoom node
    /// is disabled and the camera returns to the base node.
    /// </summary>
    private System.Collections.IEnumerator FadeAndFinishRose() {
        roseIndex = 2;
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(ClosePeekhole(.05f));
        yield return new WaitForSeconds(1f);
        if (AchievementManager.instance != null) {
            AchievementManager.instance.Level13DAchievement1();
        }
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, false);
        zoomedNode.GetComponent<BoxCollider>().enabled = false;
        zoomedNode.enabled = false;
        CameraManager.instance.MoveToBaseNode(false);
        rose.localPosition = rosePosition;
        MouseAnimations.instance.ClickNewMouse(false);
    }

    /// <summary>
    /// Flickers the background twice between opaque and 0.7 alpha, rests for a random 0.5 to 1.5 s
    /// and starts a new copy of itself, so it loops until stopped.
    /// </summary>
    private System.Collections.IEnumerator FlickerBackground() {
        backGround.color = Color.white;
        yield return new WaitForSeconds(0.1f);
        backGround.color = new Color(1, 1, 1, .7f);
        yield return new WaitForSeconds(0.08f);
        backGround.color = Color.white;
        yield return new WaitForSeconds(0.1f);
        backGround.color = new Color(1, 1, 1, .7f);
        yield return new WaitForSeconds(0.08f);
        backGround.color = Color.white;

        yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
        StartCoroutine(FlickerBackground());
    }

    /// <summary>
    /// Waits duration seconds, 0.25 by default, then fades the lens to opaque black over 0.3 s.
    /// </summary>
    private System.Collections.IEnumerator ClosePeekhole(float duration = .25f) {
        yield return new WaitForSeconds(duration);
        StartCoroutine(transitionColor(lensRenderer, new Color(0,0,0,1)));
    }

    /// <summary>
    /// Fades the lens to black in 0.1 s, then to fully transparent in 0.1 s, so it ends clear
    /// whatever color it started from.
    /// </summary>
    private IEnumerator BlackFlicker() {
        float timer = 0;
        Color startColor = lensRenderer.color;

        while (timer < 0.1f) {
            lensRenderer.color = Color.Lerp(startColor, Color.black, timer / 0.1f);
            yield return null;
            timer += Time.deltaTime;
        }

        timer = 0;
        startColor = lensRenderer.color;
        
        while (timer < 0.1f) {
            lensRenderer.color = Color.Lerp(startColor, new Color(0, 0,0,0), timer / 0.1f);
            yield return null;
            timer += Time.deltaTime;
        }

        lensRenderer.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Subscribed by PretaShock. It runs once, on the next zoom node selection event whatever its
    /// selected flag, then detaches itself and keeps the node's collider off.
    /// </summary>
    private void CameraZoomedOut(bool selected, CameraNode node) {
        StartCoroutine(EndSequence());
        zoomedNode.onNodeSelected -= CameraZoomedOut;
        zoomedNode.ReactivateCollider = false;
        zoomedNode.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Subscribed in Start. It plays the zoom-in clip on selection and the zoom-out clip otherwise.
    /// </summary>
    private void SoundZoom(bool selected, CameraNode node) {
        if (selected) zoomIn.Play(myAudio);
        else zoomOut.Play(myAudio);
    }

    /// <summary>
    /// Fades preta2 out and plays ExtendPeekhole with the animator's Speed float set to -1. After
    /// 0.5 s it arms the fuse and swings the fuse door open, lowering the angle by 300 degrees per
    /// second until it passes -150, which takes about 0.5 s; the last frame can go slightly past
    /// -150.
    /// </summary>
    private IEnumerator EndSequence() {
        float timer = 0;
        preta2.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
        doorAnimator.enabled = true;
        doorAnimator.SetFloat("Speed", -1);
        doorAnimator.Play("ExtendPeekhole");
        yield return new WaitForSeconds(0.5f);
        fuse.enabled = true;
        fuse.onInteractableComplete += InteractableCompleted;
        fuseReveal.Play(myAudio);
        while (timer > -150) {
            timer -= 300f * Time.deltaTime;
            fuseDoor.localEulerAngles = new Vector3(timer, 0, 0);
            yield return null;
        }
    }

    /// <summary>
    /// Enters the later mode and records step 5. StopAllCoroutines also halts any running fades,
    /// door moves and the background flicker loop, and that loop is not restarted here.
    /// </summary>
    public void ActivatePreta() {
        CurrentPuzzleStep = 5;
        StopAllCoroutines();
        rose.localPosition = rosePosition;
        rose.transform.localScale = new Vector3(-.0059f, .0059f, .0021002121f);
        ((SpriteRenderer)rose.GetComponent(typeof(SpriteRenderer))).sprite = originalRose;
        preta1.SetActive(true);
        pretaMode = true;
        background.sprite = backgroundNew;
    }

    /// <summary>
    /// Returns the three dials to fixed starting indices. It leaves opened, done and
    /// CurrentPuzzleStep unchanged.
    /// </summary>
    public void Reset() {
        ((PeekholeComputerRotateInteractable)interactables[0]).SetIndex(3);
        ((PeekholeComputerRotateInteractable)interactables[1]).SetIndex(9);
        ((PeekholeComputerRotateInteractable)interactables[2]).SetIndex(0);
    }
}
