/*
 * Runs a five-stage dial puzzle. After each completed interaction, the snapped angles of three
 * rotating dials (interactables 0–2) are compared with the target set for the current peekhole and
 * idVersion. When they match, the next peekhole opens, the camera zooms in and, after leaving that
 * view, the carousel turns to expose the next pickup. Progress is the inherited CurrentPuzzleStep:
 * unlocks set 1, 4, 7, 10 and 13, ShowSprite sets 2, 5, 8, 11 and 14, pickups set 3, 6, 9 and 12,
 * and the diamond sets 15. Initialize replays LoadStep1..N from the list Start builds, restoring
 * that state without the live sequence. Alongside, a soul interactable advances albertIndex
 * through bone, flesh, blood and appearance stages, each run by coroutines with tweens, particles
 * and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FTRuntime;
using UnityEngine;
using UnityEngine.Audio;

public class PeekholeUnlockPuzzle : PuzzleBase
{
    [SerializeField] private SpriteRenderer image1;
    [SerializeField] private SpriteRenderer image2;
    [SerializeField] private SpriteRenderer image3;
    [SerializeField] private SpriteRenderer image4;
    [SerializeField] private Transform carouselRing;
    [SerializeField] private Transform innerRing;
    [SerializeField] private Transform peekholeOuter;
    [SerializeField] private Transform peekholeInner;
    [SerializeField] private CameraNode peekholeNode;
    [SerializeField] private CameraNode peekholeZoomed;
    [SerializeField] private CameraNode rotatedNode;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private AlbertSoulInteractable soul;
    [SerializeField] private SpriteRenderer CSBody;
    [SerializeField] private SpriteRenderer CSHead;
    [SerializeField] private SpriteRenderer CSShadow;
    [SerializeField] private FlickerInteractable lens;
    [SerializeField] private BloodAnimationInteractable blood;
    [SerializeField] private GameObject bee;
    [SerializeField] private GameObject diamond;
    /// <summary>
    /// How many peekholes have opened, 0 to 5. Each solve check fires only when opened equals its
    /// peekhole number minus one. rotatePeekhole uses it to pick the turn size and interactables[3
    /// + opened], and the LoadSteps set it directly.
    /// </summary>
    private int opened;
    [SerializeField] private List<SpriteRenderer> bones;
    [SerializeField] private GameObject fleshAlbert;
    [SerializeField] private SpriteRenderer lastAlbert;
    [SerializeField] private Transform movingAlbert;
    /// <summary>
    /// Stage of the soul sequence: 0 bones, 1 flesh, 2 blood, 3 Albert appears, 4 Albert moves
    /// close. InteractableCompleted branches on it, and TurnFlesh and TurnOffFlesh advance it from
    /// inside coroutines.
    /// </summary>
    private int albertIndex = 0;
    
    /// <summary>
    /// Set on the first completed interaction; from then on NodeSelected switches both peekhole
    /// hints off and unsubscribes itself.
    /// </summary>
    public bool sliderDone = false;

    /// <summary>
    /// NodeSelected only swaps hints while this is true; nothing in this class sets it.
    /// </summary>
    public bool activated = false;
    
    /// <summary>
    /// These are the first, second and third AudioSource on this object, fetched in Start. The
    /// first plays zoom, lens and appearance sounds, the second the soul and body-stage sounds, and
    /// the third the bubble sounds.
    /// </summary>
    private AudioSource myAudio;
    private AudioSource myOtherAudio;
    private AudioSource myOtherOtherAudio;
    [SerializeField] private SimpleAudioEvent zoomSound;
    [SerializeField] private SimpleAudioEvent zoomOutSound;
    [SerializeField] private SimpleAudioEvent RotateSound;
    
    [SerializeField] private ParticleSystem bubblesBack;
    [SerializeField] private ParticleSystem bubblesFront;
    [SerializeField] private Transform roseInFront;
    [SerializeField] private Transform albert;

    [SerializeField] private SpriteRenderer overlayBlink;

    [SerializeField] private SimpleAudioEvent addSoulEvent;
    [SerializeField] private SimpleAudioEvent addBonesEvent;
    [SerializeField] private SimpleAudioEvent addSkinEvent;
    [SerializeField] private SimpleAudioEvent addBloodEvent;
    [SerializeField] private SimpleAudioEvent addBubbles;
    [SerializeField] private SimpleAudioEvent appearAlbert;
    [SerializeField] private SimpleAudioEvent appearAlbertAgain;
    [SerializeField] private SimpleAudioEvent lensCrackSound;

    [SerializeField] private CameraNode carouselNode;

    [SerializeField] private SpriteRenderer crackedLens;
    /// <summary>
    /// Copied from GameTokenManager.instance.id in Start and left at 0 when that manager is absent.
    /// 0 selects the first table of dial targets in InteractableCompleted; any other value selects
    /// the second.
    /// </summary>
    private int idVersion;
    
    [SerializeField] private AudioMixerSnapshot dimmed;
    [SerializeField] private AudioMixerSnapshot normal;
    [SerializeField] private GameObject closeAlbert;
    [SerializeField] private AnimationInteractable beeHatch;
    [SerializeField] private AudioMixer master;
    
    /// <summary>
    /// Each flag enables the dial check for one peekhole; it is set by the matching
    /// PeekholeNUnlocked call or by replaying LoadStep1, 4, 7, 10 or 13.
    /// </summary>
    private bool canOpenPeekhole1 = false;
    private bool canOpenPeekhole2 = false;
    private bool canOpenPeekhole3 = false;
    private bool canOpenPeekhole4 = false;
    private bool canOpenPeekhole5 = false;

    /// <summary>
    /// These flags make each soul stage run once; only lastDone has an initializer, and the others
    /// start false by default.
    /// </summary>
    private bool skeletonDone, fleshDone, bloodDone, lastDone = false;
    
    private int pickupCount = 0;

    /// <summary>
    /// Peekholes 1 to 5 unlock at steps 1, 4, 7, 10 and 13 (3n − 2). That is the count Initialize
    /// replays, so a reload runs LoadStep1 through LoadStep(3n − 2) and ends on the same canOpen
    /// flag.
    /// </summary>
    public void Peekhole1Unlocked()
    {
        CurrentPuzzleStep = 1;
        canOpenPeekhole1 = true;
    }
    
    public void Peekhole2Unlocked()
    {
        CurrentPuzzleStep = 4;
        canOpenPeekhole2 = true;
    }
    
    public void Peekhole3Unlocked()
    {
        CurrentPuzzleStep = 7;
        canOpenPeekhole3 = true;
    }
    
    public void Peekhole4Unlocked()
    {
        CurrentPuzzleStep = 10;
        canOpenPeekhole4 = true;
    }
    
    public void Peekhole5Unlocked()
    {
        CurrentPuzzleStep = 13;
        canOpenPeekhole5 = true;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Hooked to every processed click in Start; the position is ignored, and each click starts its
    /// own five-second FailSafe.
    /// </summary>
    private void ActivateFailSafe(Vector2 position)
    {
	    StartCoroutine(FailSafe());
    }

    private IEnumerator FailSafe()
    {
	    yield return new WaitForSeconds(5f);
	    
	    // Restores the SFX level that Start forced to 0. The saved linear volume (0.5 when the
	    // setting is absent) becomes 20·log10(v) + 5 dB, so 0.5 gives about −6.02 + 5 = −1.02 dB
	    // and 1.0 gives 5 dB.
	    float currentVol = 0.5f;
	    if (Serializer.instance.GetSetting("SFXVolume") != null)
	    {
		    currentVol = float.Parse(Serializer.instance.GetSetting("SFXVolume").ToString());
	    }
	    
	    master.SetFloat("SFXVolume", Mathf.Log10(currentVol) * 20 + 5f);
    }
    
    protected override void Start()
    {
        // Sets the exposed SFXVolume mixer parameter to 0 dB until a click's FailSafe replaces it
        // with the saved setting.
        master.SetFloat("SFXVolume", 0);
        
        if (InputProcessor.instance != null)
        {
	        InputProcessor.instance.onProcessClick += ActivateFailSafe;
        }
        
	    // The [1] and [2] lookups below need at least three AudioSource components on this object,
	    // or they throw.
	    myAudio = GetComponent<AudioSource>();
	    
	    myOtherAudio = GetComponents<AudioSource>()[1];
	    
	    myOtherOtherAudio = GetComponents<AudioSource>()[2];
	    
	    
        base.Start();
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }


        // Index i holds LoadStep(i + 1), and Initialize runs entries 0 to CurrentPuzzleStep − 1.
        // The list must therefore keep this order and cover the highest step, 15.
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
        puzzleStepMethods.Add(LoadStep12);
        puzzleStepMethods.Add(LoadStep13);
        puzzleStepMethods.Add(LoadStep14);
        puzzleStepMethods.Add(LoadStep15);
        
        // Slides the peekhole and dials out; the dials only get their completion handler once that
        // animation ends.
        StartCoroutine(ExtrudePeekhole());

        // Hints follow camera selection of the peekhole node; the carousel node stays unclickable
        // until rotatePeekhole turns its collider on.
        peekholeNode.onNodeSelected += NodeSelected;
        carouselNode.GetComponent<Collider>().enabled = false;
    }
    

    /// <summary>
    /// While activated is true and nothing has completed, selecting the peekhole node swaps the
    /// "Peekhole" hint for "PeekholeAnimated", and leaving it swaps back, each after clearing the
    /// other identifier. Once sliderDone is set neither branch runs, and the last block switches
    /// both hints off and removes this handler.
    /// </summary>
    private void NodeSelected(bool isSelected, CameraNode zoomedNode)
    {
        if (isSelected && !sliderDone && activated)
        {
	        
	        TutorialManager.instance.DeactivateHint("Peekhole");
	        TutorialManager.instance.RemoveIdentifier("PeekholeAnimated");
	        TutorialManager.instance.ActivateHint("PeekholeAnimated", 5);
        }
        else if (!sliderDone && activated)
        {
	        TutorialManager.instance.DeactivateHint("PeekholeAnimated");
	        TutorialManager.instance.RemoveIdentifier("Peekhole");
	        TutorialManager.instance.ActivateHint("Peekhole", 3);

        }
        if (sliderDone)
        {
	        TutorialManager.instance.DeactivateHint("PeekholeAnimated");
	        TutorialManager.instance.DeactivateHint("Peekhole");
	        peekholeNode.onNodeSelected -= NodeSelected;
        }
    }

    /// <summary>
    /// Replays the first CurrentPuzzleStep load methods in order after the base setup. At step 0
    /// nothing runs; at step 5, LoadStep1 to LoadStep5 rebuild the carousel angle, live pickups,
    /// opened and the bone reveal. Each method assumes the earlier ones ran; for example, LoadStep3
    /// hides the pickup LoadStep2 enabled.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        canOpenPeekhole1 = true;
    }
    
    /// <summary>
    /// Rebuilds the state after peekhole 1 opened: carousel at −45°, as rotatePeekhole leaves it
    /// after its first turn, the first pickup interactables[4] live, opened = 1, and the lens
    /// completed with its collider off.
    /// </summary>
    private void LoadStep2()
    {
        carouselRing.transform.localEulerAngles = new Vector3(0, -45f, 0);
        
        interactables[4].enabled = true;
        interactables[4].onInteractableComplete += InteractableCompleted;

        opened = 1;

        lens.Complete();
        lens.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// The pickup was taken, so it is disabled and its mesh and first child's mesh are hidden,
    /// while the object itself stays active.
    /// </summary>
    private void LoadStep3()
    {
        interactables[4].enabled = false;
        interactables[4].GetComponent<MeshRenderer>().enabled = false;
        interactables[4].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    private void LoadStep4()
    {
        canOpenPeekhole2 = true;
    }
    
    /// <summary>
    /// Rebuilds the state after peekhole 2: soul live and subscribed, bone stage done, carousel at
    /// −135° (−45 minus one 90° turn), second pickup interactables[5] live, opened = 2. The bone
    /// reveal only replays below step 8, because LoadStep8 hides the bones again.
    /// </summary>
    private void LoadStep5()
    {
        soul.enabled = true;
        soul.onInteractableComplete += InteractableCompleted;
        skeletonDone = true;
        if (CurrentPuzzleStep < 8)
        {
            StartCoroutine(AlbertBones());
           
        }

        albertIndex = 1;
        
        carouselRing.transform.localEulerAngles = new Vector3(0, -135f, 0);
     
        interactables[5].enabled = true;
        interactables[5].onInteractableComplete += InteractableCompleted;

        opened = 2;
        
        // Stays false until LoadStep7 replays the next unlock and re-arms the soul.
        soul.canBeInteractedWith = false;
    }

    private void LoadStep6()
    {
        interactables[5].enabled = false;
        interactables[5].GetComponent<MeshRenderer>().enabled = false;
        interactables[5].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    private void LoadStep7()
    {
        soul.canBeInteractedWith = true;
        canOpenPeekhole3 = true;
    }

    /// <summary>
    /// Rebuilds the state after peekhole 3 at −225°: flesh stage done and third pickup
    /// interactables[6] live. The flesh clip is shown only below step 11, since LoadStep11 hides it
    /// through TurnOffFlesh. Body and head fade out and the bones are hidden, matching what
    /// TurnFlesh and SetToFirstFrame leave.
    /// </summary>
    private void LoadStep8()
    {
        soul.canBeInteractedWith = false;
        carouselRing.transform.localEulerAngles = new Vector3(0, -225f, 0);
        
        
        interactables[6].enabled = true;
        interactables[6].onInteractableComplete += InteractableCompleted;

        opened = 3;
        fleshDone = true;
        if (CurrentPuzzleStep < 11)
        {
            fleshAlbert.gameObject.SetActive(true);
            fleshAlbert.gameObject.GetComponent<SwfClipController>().OnStopPlayingEvent += SetToFirstFrame;
        }
        
        
        CSBody.DOColor(new Color(1, 1, 1, 0), 1);
        CSHead.DOColor(new Color(1, 1, 1, 0), 1);

        foreach (SpriteRenderer item in bones)
        {
            item.enabled = false;
        }
        albertIndex = 2;
    }

    private void LoadStep9()
    {
     
        interactables[6].enabled = false;
        interactables[6].GetComponent<MeshRenderer>().enabled = false;
        interactables[6].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    private void LoadStep10()
    {
        soul.canBeInteractedWith = true;
        canOpenPeekhole4 = true;
    }

    /// <summary>
    /// Rebuilds the state after peekhole 4 at −315°: blood stage done, soul sprite transparent,
    /// fourth pickup interactables[7] live. The blood animation only restarts below step 14.
    /// TurnOffFlesh still runs, setting albertIndex to 3 at once and hiding the flesh 4.5 s later.
    /// </summary>
    private void LoadStep11()
    {
        soul.canBeInteractedWith = false;
        bloodDone = true;
        
        soul.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
        if (CurrentPuzzleStep < 14)
        {
            blood.gameObject.SetActive(true);

            blood.GetComponent<Animator>().enabled = true;
        }
        
        StartCoroutine(TurnOffFlesh());
        carouselRing.transform.localEulerAngles = new Vector3(0, -315f, 0);
        
        
        interactables[7].enabled = true;
        interactables[7].onInteractableComplete += InteractableCompleted;

        opened = 4;
    }

    private void LoadStep12()
    {
        interactables[7].enabled = false;
        interactables[7].GetComponent<MeshRenderer>().enabled = false;
        interactables[7].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        albertIndex = 3;
    }

    private void LoadStep13()
    {
        soul.canBeInteractedWith = true;
        canOpenPeekhole5 = true;
    }

    /// <summary>
    /// Rebuilds the state after peekhole 5 with the same Albert placement ShowSprite(5) does.
    /// albertIndex is 4 and lastDone is set, so the next soul click runs DoAlbertMove. −45° equals
    /// −405° modulo 360. The diamond is offered only below step 15, because DiamondPickedUp moves
    /// the step to 15.
    /// </summary>
    private void LoadStep14()
    {
        albertIndex = 4;
        movingAlbert.GetComponent<CorruptedSoulMovement>().enabled = false;

        movingAlbert.localPosition = new Vector3(0, 0, -0.0114f);
        movingAlbert.localEulerAngles = new Vector3(0, 0, 0);
        soul.canBeInteractedWith = true;
        
        lastAlbert.gameObject.SetActive(true);
        lastDone = true;
        
        carouselRing.transform.localEulerAngles = new Vector3(0, -45f, 0);

        
        if (CurrentPuzzleStep < 15)
        {
	        diamond.GetComponent<PickUpInteractable>().enabled = true;
	        diamond.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;
	        diamond.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
	        diamond.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = true;
        }

        opened = 5;
    }
    
    /// <summary>
    /// Step 15 has nothing to rebuild; this entry keeps index 14 valid when Initialize replays all
    /// fifteen.
    /// </summary>
    private void LoadStep15()
    {
        
    }

    /// <summary>
    /// Runs from Start and whenever a PlaceInteractable completes. After 0.6 s it eases
    /// peekholeOuter and peekholeInner along z toward 0.0219 and 0.0127 over one second of curve
    /// time. It then eases dials 0–2 to (0, 0, 0.01), and only after that subscribes them to
    /// InteractableCompleted.
    /// </summary>
    private IEnumerator ExtrudePeekhole()
    {
        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(0.5f);
        
        float timer = 0;
        Vector3 startPosOuter = peekholeOuter.transform.localPosition;
        Vector3 startPosInner = peekholeInner.transform.localPosition;
        
        
        WoodCreakSound.instance.StartWoodSound();
        while (timer < 1)
        {
            // At curve value c, z becomes start − (start − target)·c while x and y stay untouched.
            // Start z 0.05 with c 0.5 gives 0.05 − 0.0281·0.5 = 0.03595, and c = 1 lands exactly
            // on 0.0219.
            peekholeOuter.transform.localPosition = startPosOuter - (startPosOuter.z - 0.0219f) * curve.Evaluate(timer) *
                Vector3.forward;
            peekholeInner.transform.localPosition = startPosInner - (startPosInner.z - 0.0127f) * curve.Evaluate(timer) *
                Vector3.forward;
            yield return null;
            timer += Time.deltaTime;
        }
        // The loop exits once timer reaches 1, but the last drawn frame used a smaller value, so
        // the end pose is set explicitly at curve time 1.
        peekholeOuter.transform.localPosition = startPosOuter - (startPosOuter.z - 0.0219f) * curve.Evaluate(1) * Vector3.forward;
        peekholeInner.transform.localPosition = startPosInner - (startPosInner.z - 0.0127f) * curve.Evaluate(1) * Vector3.forward;

        yield return new WaitForSeconds(0.2f);
        
        timer = 0;
        // The start-position variables are reused, now holding the three dials' positions; all
        // three converge on the same local point.
        startPosOuter = interactables[0].transform.localPosition;
        startPosInner = interactables[1].transform.localPosition;
        Vector3 startPos2 = interactables[2].transform.localPosition;
        WoodCreakSound.instance.StartWoodSound();
        while (timer < 1)
        {
            interactables[0].transform.localPosition = Vector3.Lerp(startPosOuter, new Vector3(0, 0, 0.01f), curve.Evaluate(timer));
            interactables[1].transform.localPosition = Vector3.Lerp(startPosInner, new Vector3(0, 0, 0.01f), curve.Evaluate(timer));
            interactables[2].transform.localPosition = Vector3.Lerp(startPos2, new Vector3(0, 0, 0.01f), curve.Evaluate(timer));
            yield return null;
            timer += Time.deltaTime;
        }
        interactables[0].transform.localPosition = Vector3.Lerp(startPosOuter, new Vector3(0, 0, 0.01f), curve.Evaluate(1));
        interactables[1].transform.localPosition = Vector3.Lerp(startPosInner, new Vector3(0, 0, 0.01f), curve.Evaluate(1));
        interactables[2].transform.localPosition = Vector3.Lerp(startPos2, new Vector3(0, 0, 0.01f), curve.Evaluate(1));
        
        yield return new WaitForSeconds(0.2f);
        
        
        
        interactables[0].onInteractableComplete += InteractableCompleted;
        interactables[1].onInteractableComplete += InteractableCompleted;
        interactables[2].onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// Runs the final soul reaction at albertIndex 4. A 0.2 s fade to opaque and back masks
    /// swapping the far Albert sprite for closeAlbert, which slides to local y −0.34. After 1 s the
    /// cracked lens appears with shake and sound, and 0.5 s later the camera is freed and sent back
    /// to its base node.
    /// </summary>
    private IEnumerator DoAlbertMove()
    {
        overlayBlink.DOFade(1, 0.2f);
        yield return new WaitForSeconds(0.2f);
        overlayBlink.DOFade(0, 0.2f);
        appearAlbertAgain.Play(myAudio);
        
        albert.GetComponent<SpriteRenderer>().enabled = false;
        
        closeAlbert.SetActive(true);
        
        closeAlbert.transform.DOLocalMoveY(-0.34f, 0.5f);
        
        yield return new WaitForSeconds(1);

        crackedLens.gameObject.SetActive(true);
        CameraShake.instance.AddTrauma(0.5f);
        lensCrackSound.Play(myAudio);
        yield return new WaitForSeconds(0.5f);
        
        CameraManager3D.instance.CanZoomOut = true;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        CameraManager3D.instance.MoveToBaseNode();
        
        FindObjectOfType<CameraZoomArrow>().ActivateArrow();
    }
    
    /// <summary>
    /// After 2 s, gives back zoom-out, normal interaction and the zoom arrow: the same release as
    /// the end of DoAlbertMove, without moving the camera.
    /// </summary>
    private IEnumerator DelayInteraction()
    {
        yield return new WaitForSeconds(2);

        CameraManager3D.instance.CanZoomOut = true;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        
        FindObjectOfType<CameraZoomArrow>().ActivateArrow();
    }
    
    /// <summary>
    /// Re-arms the soul 1 s after Albert's one-second slide starts, so the click that triggers
    /// DoAlbertMove can't come during that slide.
    /// </summary>
    private IEnumerator DelayAlbert()
    {
        yield return new WaitForSeconds(1);

        soul.canBeInteractedWith = true;
    }

    /// <summary>
    /// One handler serves the dials, the pickups, the PlaceInteractable and the soul. It runs the
    /// type-specific reaction, marks sliderDone, calls the base handler, then re-reads all three
    /// dials for every unlocked peekhole.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
	    if (interactable is PlaceInteractable)
	    {
		    StartCoroutine(ExtrudePeekhole());
	    }

	    if (interactable is PickUpInteractable)
	    {
		    // With ReactivateCollider off, the node stays unclickable until rotatePeekhole turns
		    // both back on.
		    carouselNode.ReactivateCollider = false;
		    carouselNode.GetComponent<Collider>().enabled = false;
		    // Pickups sit at interactables 4 to 7, so (index − 3)·3 gives steps 3, 6, 9 and 12;
		    // for example, interactables[6] gives 9.
		    CurrentPuzzleStep = (interactables.IndexOf(interactable) - 3) * 3;
	    }

	    if (interactable is AlbertSoulInteractable)
	    {
		    Debug.Log("ADW");
		    // Stage checks run from 4 down to 0, so an index set by one stage isn't tested again
		    // in the same call. The bone stage sets 1 after the flesh check has passed, and stage
		    // 3 sets 4 after the DoAlbertMove check. Stages 0–2 also start DelayInteraction, while
		    // 3 and 4 keep interaction locked.
		    if (albertIndex != 3 && albertIndex != 4)
		    {
			    StartCoroutine(DelayInteraction());
		    }

		    if (albertIndex == 4)
		    {
			    StartCoroutine(DoAlbertMove());
		    }

		    if (albertIndex == 3 && lastDone == false)
		    {
			    StartCoroutine(DelayAlbert());
			    lastDone = true;
			    appearAlbert.Play(myAudio);
				albert.DOLocalMoveX(-1.8f, 1f);
				albertIndex = 4;
		    }

		    if (albertIndex == 2 && bloodDone == false)
		    {
			    bloodDone = true;
			    addBloodEvent.Play(myOtherAudio);
			    blood.gameObject.SetActive(true);
			    blood.enabled = true;
			    blood.GetComponent<Animator>().enabled = true;
			    soul.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			    // TurnOffFlesh sets albertIndex to 3 before its first yield, so this call can't
			    // fall into the flesh branch below.
			    StartCoroutine(TurnOffFlesh());
		    }

		    if (albertIndex == 1 && fleshDone == false)
		    {
			    fleshDone = true;
			    addSkinEvent.Play(myOtherAudio);
			    // TurnFlesh moves albertIndex to 2 only after 0.5 s of bone jitter; until then,
			    // fleshDone blocks a repeat.
			    StartCoroutine(TurnFlesh());
			    
		    }

		    if (albertIndex == 0 && skeletonDone == false)
		    {
			    skeletonDone = true;
			    addBonesEvent.Play(myOtherAudio);
			    StartCoroutine(AlbertBones());
				albertIndex = 1;
		    }
	    }

	    // Any completion counts as using the peekhole and ends NodeSelected's hint swapping.
	    TutorialManager.instance.DeactivateHint("PeekholeAnimated");
	    sliderDone = true;
	    TutorialManager.instance.DeactivateHint("Peekhole");
        base.InteractableCompleted(isFinished, interactable);

		// Each dial's z angle is snapped to the nearest 30° slot: add 3600 to stay positive,
		// divide by 30, round, wrap modulo 12, multiply back. z = 179 gives 3779/30 = 125.97 → 126
		// → 126 % 12 = 6 → 180, and z = 350 gives 131.67 → 132 → 0. A peekhole is solved when all
		// three dials hit its targets.
		int isSolved = 0;
        if (canOpenPeekhole1)
        {
            // Peekhole 1 targets are 180/180/180 for idVersion 0 and 120/240/90 otherwise.
            if (idVersion == 0)
            {
                if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
                        / 30) % 12) * 30 == 180)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 180)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 180)
	            {
		            isSolved++;
	            }
            }
            else
            {
	            if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 120)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 240)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 90)
	            {
		            isSolved++;
	            }
            }
        }



        // Requires opened still at 0, so a solved peekhole can't fire twice. Opening it activates
        // the MusicPuzzle found in the scene and starts the "Piano" hint.
        if (isSolved == 3)
        {
	        if (opened == 0)
	        {
		        FindObjectOfType<MusicPuzzle>().activated = true;
		        TutorialManager.instance.ActivateHint("Piano", 120);
		        opened++;
		        StartCoroutine(ShowSprite(1, -45));
		        
	        }
        }
        
        // The counter is reset before each peekhole. All five checks run on every call, but each
        // fires only when opened equals its number minus one.
        isSolved = 0;
        
        if (canOpenPeekhole2)
        {
            if (idVersion == 0)
            {
                if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
                        / 30) % 12) * 30 == 0)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 0)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 330)
	            {
		            isSolved++;
	            }
            }
            else
            {
	            if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 270)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 30)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 30)
	            {
		            isSolved++;
	            }
            }
        }
        
        if (isSolved == 3)
        {
	        // Peekhole 2 disables the bee before zooming in.
	        if (opened == 1)
	        {
		        opened++;
		        bee.GetComponent<BeeAnimations>().DisableBee();
		        StartCoroutine(ShowSprite(2, -135));
	        }
        }
        
        isSolved = 0;
        
        if (canOpenPeekhole3)
        {
            if (idVersion == 0)
            {
                if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
                        / 30) % 12) * 30 == 30)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 60)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 60)
	            {
		            isSolved++;
	            }
            }
            else
            {
	            if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 30)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 120)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 0)
	            {
		            isSolved++;
	            }
            }
        }
        
        if (isSolved == 3)
        {
            // Peekhole 3 also closes the bee hatch without the bee.
            if (opened == 2)
            {
                opened++;
                bee.GetComponent<BeeAnimations>().DisableBee();
                beeHatch.CloseCompartmentWithoutBee();
                StartCoroutine(ShowSprite(3, -225));
            }
        }
        
        isSolved = 0;
        
        if (canOpenPeekhole4)
        {
            if (idVersion == 0)
            {
                if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
                        / 30) % 12) * 30 == 330)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 90)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 120)
	            {
		            isSolved++;
	            }
            }
            else
            {
	            if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 180)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 180)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 150)
	            {
		            isSolved++;
	            }
            }
        }
        
        if (isSolved == 3)
        {
            if (opened == 3)
            {
                opened++;
               StartCoroutine(ShowSprite(4, -315f));
            }
        }
        
        isSolved = 0;
        
        if (canOpenPeekhole5)
        {
            if (idVersion == 0)
            {
                if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
                        / 30) % 12) * 30 == 60)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 120)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 90)
	            {
		            isSolved++;
	            }
            }
            else
            {
	            if (Mathf.Abs(Mathf.Round((interactables[0].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 240)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[1].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 330)
	            {
		            isSolved++;
	            }

	            if (Mathf.Abs(Mathf.Round((interactables[2].transform.localEulerAngles.z + 3600)
	                    / 30) % 12) * 30 == 330)
	            {
		            isSolved++;
	            }
            }
        }
        
        if (isSolved == 3)
        {
            // Peekhole 5 sets step 14 directly and arms the diamond pickup with DiamondPickedUp;
            // ShowSprite(5) then writes the same 14.
            if (opened == 4)
            {
	            CurrentPuzzleStep = 14;
		        
		        diamond.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
		        diamond.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = true;
                diamond.GetComponent<PickUpInteractable>().enabled = true;
                diamond.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;

                opened++;
                FindObjectOfType<VoodooDollPuzzle1>().EnableNeedle();
                StartCoroutine(ShowSprite(5, -405f));
            }
        }
    }

    /// <summary>
    /// Sets albertIndex to 3 before its first yield, so the caller sees it immediately; bubbles run
    /// in parallel, and the flesh object is hidden 4.5 s later.
    /// </summary>
    private IEnumerator TurnOffFlesh()
    {
	    albertIndex = 3;
        StartCoroutine(ActivateBubblesOverTime());
	    yield return new WaitForSeconds(4.5f);

	    fleshAlbert.SetActive(false);
    }

    /// <summary>
    /// Plays on the second AudioSource, alongside the body-stage sounds.
    /// </summary>
    public void PlaySoulSound()
    {
	    addSoulEvent.Play(myOtherAudio);
    }
    /// <summary>
    /// Captures each bone's rotation and shakes every bone by a fresh random ±5° on z each frame
    /// for 0.5 s. It then restores the captured angles, shows and plays the flesh clip, hides the
    /// bones and sets albertIndex to 2.
    /// </summary>
    private IEnumerator TurnFlesh()
    {
	    float timer = 0;
	    List<Vector3> startRotations = new List<Vector3>();

	    StartCoroutine(ActivateBubblesOverTime());
	    foreach (var item in bones)
	    {
		    startRotations.Add(item.transform.localEulerAngles);
	    }

	    while (timer < 0.5f)
	    {
		    foreach (var item in bones)
		    {
			    item.transform.localEulerAngles =
				    startRotations[bones.IndexOf(item)] + new Vector3(0, 0,
					    UnityEngine.Random.Range(-5f, 5f));
		    }

		    yield return null;
		    timer += Time.deltaTime;
	    }

	    foreach (var item in bones)
	    {
		    item.transform.localEulerAngles = startRotations[bones.IndexOf(item)];
	    }

	    fleshAlbert.SetActive(true);
	    fleshAlbert.GetComponent<SwfClipController>().enabled = true;
	    fleshAlbert.GetComponent<SwfClipController>().OnStopPlayingEvent += SetToFirstFrame;

	    foreach (var item in bones)
	    {
		    item.enabled = false;
	    }

	    albertIndex = 2;
    }

    /// <summary>
    /// Runs when the flesh clip stops: rewinds it to its first frame, disables the controller so it
    /// stays there, and fades body and head to transparent over 1 s.
    /// </summary>
    private void SetToFirstFrame(SwfClipController controller)
    {
	    controller.clip.ToBeginFrame();
	    fleshAlbert.GetComponent<SwfClipController>().clip.ToBeginFrame();
	    controller.enabled = false;
	    
	    fleshAlbert.GetComponent<SwfClipController>().enabled = false;
	    CSBody.DOColor(new Color(1, 1, 1, 0), 1);
	    CSHead.DOColor(new Color(1, 1, 1, 0), 1);
    }
    
    /// <summary>
    /// Marks the final step, 15; the carousel node keeps no collider, with ReactivateCollider
    /// false.
    /// </summary>
    private void DiamondPickedUp(bool pickedUp, InteractableBase diamond)
    {
        carouselNode.ReactivateCollider = false;
        carouselNode.GetComponent<Collider>().enabled = false;
        CurrentPuzzleStep = 15;
    }

    /// <summary>
    /// Runs after the zoomed view is left. With zoom locked, it waits 0.5 s, then over 2 s turns
    /// the carousel −45° on the first opening and −90° after that, and the inner ring +90°, ending
    /// on exact values. This yields the LoadStep angles −45, −135, −225, −315 and −405.
    /// </summary>
    private IEnumerator rotatePeekhole()
    {
	    InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);
	    yield return new WaitForSeconds(0.5f);
	    RotateSound.Play(carouselRing.GetComponent<AudioSource>());
        float timer = 0;
        float startRotation = carouselRing.transform.localEulerAngles.y;
        float startRotationInner = innerRing.transform.localEulerAngles.z;
        while (timer < 2)
        {
	        if (opened == 1)
	        {
		        // The curve is sampled at timer/2, so the 2 s run maps to curve time 0 to 1.
		        carouselRing.transform.localEulerAngles = new Vector3(0, startRotation - 45 * curve.Evaluate(timer/2), 0);
	        }
	        else
	        {
		        carouselRing.transform.localEulerAngles = new Vector3(0, startRotation - 90 * curve.Evaluate(timer/2), 0);
	        }
	        
	        innerRing.transform.localEulerAngles = new Vector3(0, 0, startRotationInner + 90 * curve.Evaluate(timer/2));
            yield return null;
            timer += Time.deltaTime;
        }
        
        
        if (opened == 1)
        {
	        carouselRing.transform.localEulerAngles = new Vector3(0, startRotation - 45, 0);
	        
        }
        else
        {
	        carouselRing.transform.localEulerAngles = new Vector3(0, startRotation - 90, 0);
	        
        }

        // opened 1 enables interactables[4] and opened 4 enables [7]. At opened 5 the index is 8,
        // so nothing is enabled unless the list has a ninth entry. The plain = replaces any
        // handlers already on that event.
        if (interactables.Count > 3 + opened)
        {
	        interactables[3 + opened].enabled = true;
	        interactables[3 + opened].onInteractableComplete = InteractableCompleted;
        }
        
        innerRing.transform.localEulerAngles = new Vector3(0, 0, startRotationInner + 90);
        carouselNode.ReactivateCollider = true;
        carouselNode.GetComponent<Collider>().enabled = true;
        timer = 0;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
    }

    /// <summary>
    /// Fades all bones together: alpha drops by 10·deltaTime per 0.1 s wait, about 0.17 per step at
    /// 60 fps, so it runs roughly six steps.
    /// </summary>
    private IEnumerator DissolveBones()
    {
	    
	    float alpha = 1;
	    while (alpha > 0)
	    {
		    foreach (var item in bones)
		    {
			    item.color = new Color(1, 1, 1, alpha);
		    }

		    alpha -= Time.deltaTime * 10;
		    yield return new WaitForSeconds(0.1f);
	    }
    }
    
    /// <summary>
    /// Fires three bubble bursts 0.1 s apart, then reveals one bone every 0.1 s with another burst.
    /// Body and head alpha fall 0.05 per bone, so after 4 bones it is 0.8 and after 20 it is 0. Two
    /// closing bursts follow, 0.3 s and 0.8 s later.
    /// </summary>
    private IEnumerator AlbertBones()
    {
	    ActivateBubbles();
	    yield return new WaitForSeconds(0.1f);
	    ActivateBubbles();
	    yield return new WaitForSeconds(0.1f);
	    ActivateBubbles();
	    yield return new WaitForSeconds(0.1f);
	    
	    int bonesDone = 0;
	    
	    foreach (var bone in bones)
	    {
		    ActivateBubbles();
		    bonesDone++;
		    CSBody.color = new Color(1,1,1, 1 - (bonesDone * 0.05f));
		    CSHead.color = new Color(1,1,1, 1 - (bonesDone * 0.05f));
		    // Each bone is dropped 10 units so that MoveBone, which reads the lowered position,
		    // raises it back to where it started.
		    bone.transform.localPosition -= Vector3.up * 10;
		    bone.enabled = true;
		    MoveBone(bone);
		    yield return new WaitForSeconds(0.1f);
	    }
	    
	    yield return new WaitForSeconds(0.3f);
	    ActivateBubbles();
	    yield return new WaitForSeconds(0.5f);
	    ActivateBubbles();
    }

    /// <summary>
    /// Both tweens take 4 s with OutBack. The rotation starts from a random whole angle 0–179 on z
    /// (the int Random.Range excludes 180) and returns to the bone's captured angles.
    /// </summary>
    private void MoveBone(SpriteRenderer bone)
    {

	    var position = bone.transform.localPosition;
	    var localEulerAngles = bone.transform.localEulerAngles;
	    bone.transform.DOLocalMoveY(position.y + 10, 4).SetEase(Ease.OutBack);
	    
	    bone.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 180));
	    bone.transform.DOLocalRotate(localEulerAngles, 4).SetEase(Ease.OutBack);
	    
    }
    /// <summary>
    /// Zooms in on a newly opened peekhole: sets the step to 3·progress − 1 (1 → 2, 5 → 14), dims
    /// the mixer over 1 s and prepares that stage's interactables. It then moves the camera to
    /// peekholeZoomed with zoom locked and listens for the view being left. Progress 5 also places
    /// the final Albert and skips the 0.1 s wait.
    /// </summary>
    private IEnumerator ShowSprite(int progress, float rotation)
    {
	    zoomSound.Play(myAudio);
	    dimmed.TransitionTo(1);
	    CurrentPuzzleStep = (progress * 3) -1;
	    if (progress == 1)
	    {
		    lens.enabled = true;
	    }
	    else if (progress == 2)
	    {
		    lens.enabled = false;
		    soul.enabled = true;
		    soul.onInteractableComplete += InteractableCompleted;
	    }
	    else if (progress == 3)
	    {
		    soul.canBeInteractedWith = true;
	    }
	    else if (progress == 4)
	    {
		    soul.canBeInteractedWith = true;
	    }
	    else if (progress == 5)
	    {
		    movingAlbert.GetComponent<CorruptedSoulMovement>().enabled = false;

		    movingAlbert.localPosition = new Vector3(0, 0, -0.0114f);
		    movingAlbert.localEulerAngles = new Vector3(0, 0, 0);
		    soul.canBeInteractedWith = true;
		        
		    lastAlbert.gameObject.SetActive(true);
		    
		    CameraManager3D.instance.SetCameraNode(peekholeZoomed);
		    InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);
		    FindObjectOfType<CameraZoomArrow>().DisableArrowVisual();
		    peekholeZoomed.onNodeSelected += ZoomedNodeDeselected;
		    yield break;
	    }

	    yield return new WaitForSeconds(0.1f);
	    CameraManager3D.instance.SetCameraNode(peekholeZoomed);
	    FindObjectOfType<CameraZoomArrow>().DisableArrowVisual();
	    InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);
	    peekholeZoomed.onNodeSelected += ZoomedNodeDeselected;
    }

    /// <summary>
    /// One sound plus five particles in each system.
    /// </summary>
    public void ActivateBubbles()
    {
	    addBubbles.Play(myOtherOtherAudio);
	    bubblesBack.Emit(5);
	    bubblesFront.Emit(5);
    }

    /// <summary>
    /// Ten bursts 0.1 s apart, 100 particles in all over about 1 s, with the sound played once at
    /// the start.
    /// </summary>
    public IEnumerator ActivateBubblesOverTime()
    {
	    addBubbles.Play(myOtherOtherAudio);
	    for (int i = 0; i < 10; i++)
	    {
		    bubblesBack.Emit(5);
		    bubblesFront.Emit(5);
		    yield return new WaitForSeconds(0.1f);
	    }
    }

    /// <summary>
    /// Fires on any event from the node, whatever the selected flag, so it unsubscribes at once to
    /// run a single time. It then turns the carousel and restores the normal mixer snapshot over 1
    /// s.
    /// </summary>
    private void ZoomedNodeDeselected(bool selected, CameraNode node)
    {
	    zoomOutSound.Play(myAudio);
	    node.onNodeSelected -= ZoomedNodeDeselected;
	    StartCoroutine(rotatePeekhole());
        normal.TransitionTo(1);

    }
}
