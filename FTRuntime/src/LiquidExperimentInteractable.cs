/*
 * Lets the player drag this object sideways between a tray and a heater, easing it back to its
 * rest position on release. Reaching the heater while the puzzle's fire is on toggles a heated
 * state. Tilting it over the tray pours once, passing id to LiquidLabPuzzle.AddLiquid, or id + 3
 * when heated. canAdd and canHeat allow each action once per approach, and position, tilt and mask
 * placement are all derived each frame from the single value currentX.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LiquidExperimentInteractable : DragInteractable
{
    private float startX;
    private float trayX;
    private float heaterX;
    [SerializeField]
    private Transform tray;
    [SerializeField]
    private Transform heater;
    [SerializeField]
    private Transform rotater;
    [SerializeField]
    private Transform mask;
    [SerializeField]
    private float maskMove;
    [SerializeField]
    private LiquidLabPuzzle puzzle;

    [SerializeField]
    private int id;
    [SerializeField]
    private Transform pourVisual;
    [SerializeField]
    private Transform pourVisualTracker;

    [SerializeField] private GameObject noCook;
    [SerializeField] private GameObject cook;

    private Vector3 startPositionWorld;
    private Vector3 startPositionMask;

    private float currentX;
    private Vector2 deltaPositon;
    private Vector3 newTargetPosition;
    private bool canHeat;
    private bool canAdd;
    private bool heated;
    [SerializeField] private SpriteRenderer heatedSprite;

    private bool pouring;

    [SerializeField] private SimpleAudioEvent boilEvent;
    [SerializeField] private SimpleAudioEvent liquidEvent;
    [SerializeField] private SimpleAudioEvent placeEvent;

    private AudioSource myAudio;
    private AudioSource myOtherAudio;
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // Needs a second AudioSource on this object; it plays the placement sound while the first
        // carries the boil and pour sounds.
        myOtherAudio = GetComponents<AudioSource>()[1];
        StartCoroutine(MoveBoil());
        base.Start();
        startX = currentX = transform.position.x;
        // The pour point sits 0.6 units right of the tray; currentX is clamped between trayX and
        // heaterX, so trayX must not exceed heaterX.
        trayX = tray.transform.position.x + 0.6f;
        heaterX = heater.transform.position.x;
        startPositionWorld = transform.position;
        startPositionMask = mask.transform.localPosition;
        StartCoroutine(PourVisualAnimated());
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
        {
            return;
        }

        if (IsInteracting)
        {
            deltaPositon = InputProcessor.instance.GetDeltaPosition();
            // Screen.width / 8 is integer division, so a drag across the whole screen moves about
            // 8 units; at 1920 pixels wide, 240 pixels make one unit.
            deltaPositon.x /= Screen.width / 8;
            currentX = Mathf.Clamp(currentX + deltaPositon.x, trayX, heaterX);

            bool pouringBefore = pouring;
            // Within 0.2 of the pour point the stream scales in over 0.15 seconds; leaving that
            // zone shrinks it over 0.1 seconds.
            pouring = currentX - trayX < 0.2f;
            if(!pouringBefore && pouring)
            {
                pourVisual.gameObject.transform.DOScaleY(0.4654962f, 0.15f);
            }

            if(pouringBefore && !pouring)
            {
                pourVisual.gameObject.transform.DOScaleY(0, 0.1f);
            }

            // Pours once per approach: canAdd then stays false until the object moves more than
            // 0.3 from the pour point or a new drag begins. Pouring also clears the heated state.
            if (currentX - trayX < 0.2f && canAdd)
            {
                myAudio.loop = false;
                myAudio.DOKill();
                liquidEvent.Play(myAudio);
                canAdd = false;
                if (heated)
                {
                    puzzle.AddLiquid(id + 3);
                }
                else
                {
                    puzzle.AddLiquid(id);
                }
                heated = false;
                cook.SetActive(heated);
                noCook.SetActive(!heated);
            }
            // Toggles heating once per approach; canHeat is re-armed only within 0.1 of rest or on
            // a new drag. Heating fades the looping boil in from silence over 0.075 seconds,
            // unheating fades it out over 0.2.
            if (heaterX - currentX < 0.2f && canHeat && puzzle.fireOn)
            {
                myAudio.loop = true;
                canHeat = false;
                heated = !heated;
                if(heated)
                {
                    myAudio.DOKill();
                    boilEvent.Play(myAudio);
                    float volume = myAudio.volume;
                    myAudio.volume = 0;
                    myAudio.DOFade(volume, 0.075f);
                }
                else
                {
                    myAudio.DOFade(0, 0.2f);
                }
                cook.SetActive(heated);
                noCook.SetActive(!heated);
            }
        }
        else
        {
            // After release, closes deltaTime * 8 of the remaining gap each frame, about 13
            // percent at 60 frames per second.
            currentX += (startX - currentX) * Time.deltaTime * 8;
        }

        // Snaps to rest and plays the place sound once per return; placed starts true so nothing
        // plays at startup.
        if (Mathf.Abs(startX - currentX) < 0.02f)
        {
            if(!placed)
            {
                currentX = startX;
                placed = true;
                placeEvent.Play(myOtherAudio);
            }
        }
        else
        {
            placed = false;
        }

        if (Mathf.Abs(currentX - trayX) > 0.3f && !canAdd)
        {
            canAdd = true;
        }
        if (Mathf.Abs(currentX - startX) < 0.1f && !canHeat)
        {
            canHeat = true;
        }

        // Toward the tray, t = 1 - (trayX - currentX) / (trayX - startX) runs from 0 at rest to 1
        // at the pour point: trayX 0, startX 2, currentX 1 gives t 0.5, a 0.425 lift, a 35 degree
        // tilt and half of maskMove.
        if (currentX < startX)
        {
            pourVisual.position = pourVisualTracker.position;
            transform.position = new Vector3(currentX, startPositionWorld.y + 0.85f * (1 - (trayX - currentX) / (trayX - startX)), startPositionWorld.z);
            rotater.localEulerAngles = new Vector3(0, 0, 70 * (1 - (trayX - currentX) / (trayX - startX)));
            mask.localPosition = new Vector3(startPositionMask.x, startPositionMask.y + maskMove * (1 - (trayX - currentX) / (trayX - startX)), startPositionMask.z);
        }
        else
        {
            // Toward the heater the ratio exceeds 1 and is clamped, so the tilt is 0 while the
            // object rises up to 1.6 units at the heater.
            rotater.localEulerAngles = new Vector3(0, 0, 70 * (1 - Mathf.Clamp01((trayX - currentX) / (trayX - startX))));
            transform.position = new Vector3(currentX, startPositionWorld.y + 1.6f * (1 - (heaterX - currentX) / (heaterX - startX)), startPositionWorld.z);
        }
    }

    private bool placed = true;

    /// <summary>
    /// Jitters the stream by up to one degree and its alpha between 0.8 and 1 every 0.05 seconds.
    /// </summary>
    private IEnumerator PourVisualAnimated()
    {
        while(true)
        {
            pourVisual.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-1f, 1f));
            pourVisual.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, UnityEngine.Random.Range(0.8f, 1f));
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Moves the cook object to a random local x in -1.1..1.5 every 0.05 seconds.
    /// </summary>
    private IEnumerator MoveBoil()
    {
        while(true)
        {
            cook.transform.localPosition = new Vector3(UnityEngine.Random.Range(-1.1f, 1.5f), cook.transform.localPosition.y, cook.transform.localPosition.z);
            yield return new WaitForSeconds(0.05f);
        }
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
        }
        // Both gates are re-armed on every press, even when finished.
        canHeat = true;
        canAdd = true;
    }

    protected override void StopInteraction(Vector2 position)
    {
        // Running stream tweens are killed first so a pending scale-up cannot override the shrink.
        pourVisual.DOKill();
        pourVisual.gameObject.transform.DOScaleY(0, 0.1f);
        base.StopInteraction(position);
    }
}
