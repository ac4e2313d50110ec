/*
 * Runs a staged vent puzzle and can restore it from a saved step. Activate starts a vent rumble
 * whose loudness follows the camera view. Tapping the vent opens it, and a second tap releases a
 * bee or butterfly, depending on the token id. The mouse clicks and view changes then move the
 * creature from view to view, which breaks a table and knocks over a cabinet. Clicking the
 * creature makes it fly off and starts a blinking hint that ends when the key is used.
 * CurrentPuzzleStep records progress, and Initialize replays the matching LoadStep methods so the
 * scene ends up as if those steps had been played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ButterflyManager : PuzzleBase
{
    public static ButterflyManager instance;
    [SerializeField] private List<GameObject> butterflies;
    [SerializeField] private List<Camera2DView> views;
    [SerializeField] private GameObject oldTable;
    [SerializeField] private GameObject newTable;
    [SerializeField] private GameObject oldCabinet;
    [SerializeField] private GameObject newCabinet;
    [SerializeField] private ButtonInteractable mouseClick0;
    [SerializeField] private ButtonInteractable mouseClick1;
    [SerializeField] private ButtonInteractable mouseClick2;
    [SerializeField] private ChangeCameraView2D mouseInteractable;
    [SerializeField] private ButtonInteractable butterflyInteractable;
    [SerializeField] private ButtonInteractable beeInteractable;
    [SerializeField] private GameObject holderSittingButterfly;
    [SerializeField] private GameObject animatingButterfly;
    /// <summary>
    /// Progress of the creature through the views. CheckButterflyView and the MoveForwards handlers
    /// advance it: 0 → 1 (view 0 or the first mouse), 1 → 2 (second mouse), then 4 once the cabinet
    /// falls, which stops every case in CheckButterflyView from firing again.
    /// </summary>
    private int count = 0 ;
    [SerializeField] private SimpleAudioEvent tableDestroyEvent;
    [SerializeField] private SimpleAudioEvent lockerFall;
    [SerializeField] private ChangeCameraView2D drawer;
    [SerializeField] private FurnitureInteractable chair;
    [SerializeField] private Animator blinkAnim;
    [SerializeField] private PickUpInteractable key;
    [SerializeField] private SimpleAudioEvent mouseSqueek;
    [SerializeField] private ChangeCameraView2D locker;
    [SerializeField] private ButtonInteractable vent;
    [SerializeField] private Sprite ventDrop;
    [SerializeField] private SimpleAudioEvent ventSound;
    [SerializeField] private Sprite emptyVent;
    [SerializeField] private Sprite ventBee;
    [SerializeField] private Sprite ventButterfly;
    [SerializeField] private SimpleAudioEvent rumbleAudio;
    [SerializeField] private AudioSource rumbleSource;
    [SerializeField] private List<Camera2DView> rumbleViews;
    [SerializeField] private GameObject beeSitting;
    [SerializeField] private GameObject beeFlyingAway;
    [SerializeField] private GameObject butterflyShadow;
    private List<Vector3> startPositions = new List<Vector3>();
    /// <summary>
    /// The first view change after the rumble starts sends mouseBee in, and only that first one.
    /// </summary>
    private bool firstTime = true;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform mouseBee;
    private bool tableDestroyed = false;
    /// <summary>
    /// The number of times rumbleViews[0] has been entered. The third entry opens the vent without
    /// a tap.
    /// </summary>
    private int ventSeenCount = 0;
    /// <summary>
    /// Set when the vent opens. It ends the jitter loop in ShakeVent.
    /// </summary>
    private bool ventOpened = false;
    
    public override void Initialize()
    {
        // Replays steps 1..CurrentPuzzleStep in order. For example, with a saved step of 3 it runs
        // LoadStep1, LoadStep2 and LoadStep3, so each later step can rely on the state the earlier
        // ones built.
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        mouseClick0.gameObject.SetActive(true);
        vent.enabled = true;
        vent.onInteractableComplete += VentilatorTapped;

        // When this is a replay of step 1 only, the vent is still closed and must rumble again. If
        // a later step was saved, LoadStep2 is about to open the vent, so no rumble is started.
        if(CurrentPuzzleStep < 2)
        {
            StartCoroutine(ShakeVent(vent.transform.GetChild(0)));
        }
    }

    private void LoadStep2()
    {
        //Once the ventilator is legitimately opened
        rumbleSource.Stop();
        // Repeats the effects of VentilatorTapped and ReleaseBee at once, without the one-second
        // delay. Both vent handlers are removed, so no further taps on the vent trigger these
        // steps again.
        CameraManager2D.instance.onViewChanged -= CheckRumbleView;
        vent.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ventDrop;
        ventSound.Play(vent.GetComponent<AudioSource>());
        ventOpened = true;
        vent.onInteractableComplete -= VentilatorTapped;
        vent.enabled = false;
        vent.transform.GetChild(0).DOLocalRotate(new Vector3(0, 0, -235), 2.5f).SetEase(Ease.OutElastic);
        vent.GetComponent<SpriteRenderer>().sprite = emptyVent;
        CameraManager2D.instance.onViewChanged += CheckButterflyView;
        vent.onInteractableComplete -= ReleaseBee;
        // The creature is only placed at the vent exit if the saved progress has not yet passed
        // the point where it was clicked away.
        if (CurrentPuzzleStep < 3)
        {
            butterflies[0].SetActive(true);
            butterflies[0].transform.DOLocalMove(new Vector3(8.76f, -6.93f, 0), 2f);
            mouseClick0.enabled = true;
            mouseClick0.onInteractableComplete += MoveForwards0;
        }
    }

    private void LoadStep3()
    {
        mouseClick0.gameObject.SetActive(false);
        // Count 4 blocks CheckButterflyView, which LoadStep2 subscribed, so the table and cabinet
        // events cannot replay. The cabinet settles in 0.7s here instead of the live 1.5s.
        count = 4;
        oldCabinet.SetActive(false);
        newCabinet.SetActive(true);
        newCabinet.transform.DOLocalRotate(Vector3.zero, 0.7f).SetEase(Ease.OutBounce);
        butterflies[2].SetActive(true);
        holderSittingButterfly.SetActive(false);
        mouseInteractable.enabled = true;
        tableDestroyed = true;
        oldTable.SetActive(false);
        newTable.SetActive(true);
        drawer.enabled = false;
        chair.enabled = false;
        beeInteractable.gameObject.SetActive(false);
        butterflyInteractable.gameObject.SetActive(false);

        // The hint keeps blinking and the locker stays disabled only if the key step was not saved
        // as done.
        if(CurrentPuzzleStep < 4)
        {
            locker.canBeInteractedWith = false;
            blinkAnim.enabled = true;
            blinkAnim.GetComponent<SpriteRenderer>().enabled = true;
            key.onInteractableComplete += TurnOffBlink;
        }
    }

    private void LoadStep4()
    {
        //Deactivate keyhole anim
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        ((PickUpInteractable)interactables[0]).RenderersToDisable[0].enabled = false;
    }

    protected override void Start()
    {
        // Initialize indexes this list by step, so entry i must load step i+1. The list is filled
        // before base.Start runs.
        puzzleStepMethods = new List<System.Action>();

        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);

        base.Start();

        // Token id 0 gives the bee variant: each creature object hides its child 0 and the vent
        // shows the bee sprite. Any other id hides child 1 and shows the butterfly sprite.
        if (GameTokenManager.instance.id == 0)
        {
            foreach (var butter in butterflies)
            {
                butter.transform.GetChild(0).gameObject.SetActive(false);
                vent.GetComponent<SpriteRenderer>().sprite = ventBee;
            }
        }
        else
        {
            foreach (var butter in butterflies)
            {
                butter.transform.GetChild(1).gameObject.SetActive(false);
                vent.GetComponent<SpriteRenderer>().sprite = ventButterfly;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        // Any completion that reaches this override marks the puzzle as step 4.
        base.InteractableCompleted(isFinished, interactable);
        CurrentPuzzleStep = 4;
    }

    /// <summary>
    /// Starts the puzzle live. It records step 1, so a later load replays LoadStep1 and restarts
    /// the rumble.
    /// </summary>
    public void Activate()
    {
        CurrentPuzzleStep = 1;
        FindObjectOfType<MouseManager>().TurnOffStationaryMouse();
        mouseClick0.gameObject.SetActive(true);
        vent.enabled = true;
        vent.onInteractableComplete += VentilatorTapped;

        StartCoroutine(ShakeVent(vent.transform.GetChild(0)));
    }

    private void CheckRumbleView(Camera2DView view)
    {
        if(firstTime)
        {
            firstTime = false;
            mouseBee.gameObject.SetActive(true);
            mouseBee.DOLocalMove(new Vector3(13.78f, -8.52f, 0), 3f);
        }
        Debug.Log(view.ToString());

        // Views outside rumbleViews leave the volume unchanged, so it stays at the 0 set in
        // ShakeVent until a listed view is entered. rumbleViews[0] plays the rumble at full volume
        // and the other listed views play it at 0.2.
        if(rumbleViews.Contains(view))
        {
            if(rumbleViews.IndexOf(view) == 0)
            {
                ventSeenCount++;
                rumbleSource.volume = 1f;

                if(ventSeenCount == 3)
                {
                    // Passes the vent as if it had been tapped. This opens the hatch and starts
                    // the delay before the release is allowed.
                    VentilatorTapped(true, vent);
                }
            }
            else
            {
                rumbleSource.volume = 0.2f;
            }
        }
    }

    private IEnumerator ShakeVent(Transform ventThingy)
    {
        var startPos = ventThingy.localPosition;
        // Subscribes the view check here, so the rumble view logic runs only while the vent is
        // shaking.
        CameraManager2D.instance.onViewChanged += CheckRumbleView;
        rumbleAudio.Play(rumbleSource);
        rumbleSource.volume = 0;
        while(!ventOpened)
        {
            // Every 0.05s the vent cover jumps to a random point within 0.08 units of its rest
            // position. After the vent opens it returns to that rest position.
            ventThingy.localPosition = startPos + (Vector3)Random.insideUnitCircle * 0.08f;
            yield return new WaitForSeconds(0.05f);
        }

        ventThingy.localPosition = startPos;
    }

    private void VentilatorTapped(bool clicked, InteractableBase vent)
    {
        rumbleSource.Stop();
        CameraManager2D.instance.onViewChanged -= CheckRumbleView;
        vent.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ventDrop;
        ventSound.Play(vent.GetComponent<AudioSource>());
        ventOpened = true;
        vent.onInteractableComplete -= VentilatorTapped;
        vent.enabled = false;
        vent.transform.GetChild(0).DOLocalRotate(new Vector3(0, 0, -235), 2.5f).SetEase(Ease.OutElastic);
        // Opening and releasing are two separate taps. The vent is disabled now and is enabled
        // again with the ReleaseBee handler one second later.
        StartCoroutine(CanClickBee());
    }

    private IEnumerator CanClickBee()
    {
        yield return new WaitForSeconds(1f);
        vent.enabled = true;
        vent.onInteractableComplete += ReleaseBee;
    }

    private void ReleaseBee(bool clicked, InteractableBase vent)
    {
        // Step 2 is saved here, after the second tap, and not when the vent first opens. A load
        // before this point therefore replays step 1, and the vent rumbles again.
        CurrentPuzzleStep = 2;
        Debug.Log("Release");
        vent.GetComponent<SpriteRenderer>().sprite = emptyVent;
        CameraManager2D.instance.onViewChanged += CheckButterflyView;
        vent.onInteractableComplete -= ReleaseBee;
        butterflies[0].SetActive(true);
        butterflies[0].transform.DOLocalMove(new Vector3(8.76f, -6.93f, 0), 2f);
        mouseClick0.enabled = true;
        mouseClick0.onInteractableComplete += MoveForwards0;
    }

    /// <summary>
    /// Hides the creature in the view it is leaving 0.2s after the next one appears.
    /// </summary>
    private IEnumerator DelayDeactivate(GameObject butterfly)
    {
        yield return new WaitForSeconds(0.2f);
        butterfly.SetActive(false);
    }

    private void CheckButterflyView(Camera2DView butterflyView)
    {
        if(views.IndexOf(butterflyView) != -1)
        {
            var val = views.IndexOf(butterflyView);
            switch(val)
            {
                case 0:
                    // Entering view 0 sets count to 1 without a mouse click. From there, entering
                    // view 1 can move the creature on.
                    if(count == 0)
                    {
                        count = 1;
                    }
                    break;
                case 1:
                    if(count == 1)
                    {
                        // val - 1 is the creature in the previous view. For example, at val 1
                        // butterflies[0] is hidden and butterflies[1] is shown.
                        StartCoroutine(DelayDeactivate(butterflies[val - 1]));
                        butterflies[val].SetActive(true);
                        mouseClick1.gameObject.SetActive(true);
                        mouseClick1.enabled = true;
                        mouseClick1.onInteractableComplete -= MoveForwards1;
                        mouseClick1.onInteractableComplete += MoveForwards1;
                        
                        // tableDestroyed keeps the table from breaking twice. LoadStep3 also sets
                        // it when the puzzle is restored.
                        if(!tableDestroyed)
                        {
                            tableDestroyed = true;
                            oldTable.SetActive(false);
                            newTable.SetActive(true);
                            tableDestroyEvent.Play(newTable.GetComponent<AudioSource>());
                            // Each table piece is dropped 0.5 to 1 unit and then bounces back to
                            // where it was. For example, a piece at y 2 dropped by 0.7 starts at
                            // 1.3 and returns to 2.
                            foreach(Transform bit in newTable.transform)
                            {
                                var startPos = bit.localPosition;
                                bit.localPosition -= Vector3.up * Random.Range(0.5f, 1f);
                                bit.DOLocalMove(startPos, Random.Range(0.5f, 1f)).SetEase(Ease.OutBounce);
                            }
                        }
                    }
                    
                    break;
                case 2:
                    if(count == 2)
                    {
                        StartCoroutine(DelayDeactivate(butterflies[val - 1]));
                        butterflies[val].SetActive(true);
                        // The locker stays locked until TurnOffBlink runs after the key is used.
                        locker.canBeInteractedWith = false;
                        count = 4;
                        oldCabinet.SetActive(false);
                        newCabinet.SetActive(true);
                        lockerFall.Play(newCabinet.GetComponent<AudioSource>());
                        newCabinet.transform.DOLocalRotate(Vector3.zero, 1.5f).SetEase(Ease.OutBounce);
                        drawer.enabled = false;
                        chair.enabled = false;

                        // Only the handler for the visible variant is subscribed, chosen by the
                        // same token id test as in Start.
                        if(GameTokenManager.instance.id == 0)
                        {
                            beeInteractable.onInteractableComplete += BeeClicked;
                        }
                        else
                        {
                            butterflyInteractable.onInteractableComplete += ButterflyClicked;
                        }
                    }
                    break;
            }
        }
    }

    private void ButterflyClicked(bool clicked, InteractableBase butterfly)
    {
        // Saves step 3. The creature is lifted 0.3 units and flies to (-4, -2) over 3.5s, and the
        // rumble plays once it arrives.
        CurrentPuzzleStep = 3;
        butterflyInteractable.onInteractableComplete -= ButterflyClicked;
        butterflyShadow.SetActive(false);
        animatingButterfly.SetActive(true);
        holderSittingButterfly.SetActive(false);
        animatingButterfly.transform.parent.localPosition -= Vector3.up * 0.3f;
        animatingButterfly.transform.parent.DOLocalMove(new Vector3(-4, -2f, 0), 3.5f).OnComplete(TurnOffAudio);
        mouseInteractable.enabled = true;
        blinkAnim.GetComponent<SpriteRenderer>().enabled = true;
        blinkAnim.enabled = true;
        key.onInteractableComplete += TurnOffBlink;
    }

    private void TurnOffAudio()
    {
        // Fades both creature audio sources over 1s. The rumble then plays at half volume for one
        // second and fades out over another second.
        animatingButterfly.GetComponent<AudioSource>().DOFade(0, 1f);
        beeInteractable.GetComponentInParent<AudioSource>().DOFade(0, 1f);
        StartCoroutine(RumbleSound());
    }

    private IEnumerator RumbleSound()
    {
        rumbleAudio.Play(rumbleSource);
        rumbleSource.volume = 0.5f;
        yield return new WaitForSeconds(1f);
        rumbleSource.DOFade(0, 1f);
    }

    private void BeeClicked(bool clicked, InteractableBase butterfly)
    {
        // The bee version of ButterflyClicked. It swaps to the flying bee object and sends it
        // along the same path.
        CurrentPuzzleStep = 3;
        beeSitting.SetActive(false);
        beeFlyingAway.SetActive(true);
        beeInteractable.onInteractableComplete -= BeeClicked;
        beeFlyingAway.transform.localPosition -= Vector3.up * 0.3f;
        beeFlyingAway.transform.DOLocalMove(new Vector3(-4, -2f, 0), 3.5f).OnComplete(TurnOffAudio);
        mouseInteractable.enabled = true;
        blinkAnim.enabled = true;
        blinkAnim.GetComponent<SpriteRenderer>().enabled = true;
        key.onInteractableComplete += TurnOffBlink;
    }

    private void TurnOffBlink(bool selected, InteractableBase key)
    {
        // Unlocks the locker that was locked when the cabinet fell.
        locker.canBeInteractedWith = true;

        blinkAnim.gameObject.SetActive(false);
        key.onInteractableComplete -= TurnOffBlink;
    }
    
    private void MoveForwards0(bool mouseClicked, InteractableBase button)
    {
        mouseClick0.enabled = false;
        mouseSqueek.Play(mouseClick0.GetComponent<AudioSource>());
        count = 1;
        // The creature and the mouse both slide to local x 3.7. The creature follows the curve
        // over 3s and the mouse moves in 2.5s. The mouse is disabled first, so a second click does
        // nothing.
        butterflies[0].transform.DOLocalMoveX(3.7f, 3f).SetEase(curve);
        mouseClick0.transform.DOLocalMoveX(3.7f, 2.5f);
        mouseClick0.GetComponentInChildren<Animator>().enabled = true;
    }

    private void MoveForwards1(bool mouseClicked, InteractableBase button)
    {
        mouseClick1.enabled = false;
        mouseSqueek.Play(mouseClick1.GetComponent<AudioSource>());
        count = 2;
        butterflies[1].transform.DOLocalMoveX(3.7f, 3f).SetEase(curve);
        mouseClick1.transform.DOLocalMoveX(3.7f, 2.5f);
        mouseClick1.GetComponentInChildren<Animator>().enabled = true;
    }

    private void MoveForwards2(bool mouseClicked, InteractableBase button)
    {
        mouseClick2.enabled = false;
        mouseSqueek.Play(mouseClick2.GetComponent<AudioSource>());
        count = 3;
        butterflies[2].transform.DOLocalMoveX(3.7f, 3f).SetEase(curve);
        mouseClick2.transform.DOLocalMoveX(3.7f, 2.5f);
        mouseClick2.GetComponentInChildren<Animator>().enabled = true;
    }
}
