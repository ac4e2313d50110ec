/*
 * Lets the player drag a sprite around inside a clamped box while holding it, easing its local
 * position toward the dragged target and tilting it by its horizontal offset. Start caches the
 * rest position, and both Update and StopInteraction use it, so Start must run before any drag.
 * Interact and StopInteraction pair up looping suction sound with a smoke fade. On release the
 * object bounces back to rest, and the public Sucked method adds small random jitter.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class ToothSuckInteractable : DragInteractable
{
    
    /// <summary>
    /// Clamped drag target in local space. Its z is forced to 0 while dragging.
    /// </summary>
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    Vector3 startPos;
    Vector2 deltaPositon;
    /// <summary>
    /// Smoothed position that is written to the transform on each dragging frame.
    /// </summary>
    Vector3 newTargetPosition;

    
    [SerializeField] private Transform shadow;
    Vector3 startPosShadow;

    [SerializeField] private SpriteRenderer smoke;

    [SerializeField] private SimpleAudioEvent backGroundSound;
    [SerializeField] private SimpleAudioEvent suctionStartSound;
    [SerializeField] private SimpleAudioEvent suctionSound;
    [SerializeField] private SimpleAudioEvent suctionStopSound;
    [SerializeField] private AudioSource backgroundSource;
    [SerializeField] private AudioSource suckSource;
    [SerializeField] private AudioSource suckStartStopSource;
    
    protected override void Awake()
    {
        base.Awake();

        
    }

    public override void Initialize()
    {
        base.Initialize();
    }

   

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        startPosShadow = shadow.position;
        // All three start at the rest pose, so the first frames of a drag begin at rest rather
        // than at the origin.
        startPos = currentDisplacement = newTargetPosition = transform.localPosition;
        backgroundSource.loop = true;
        backGroundSound.Play(backgroundSource);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        
        if(IsFinished)
            return;
        

        if (IsInteracting)
        {
            deltaPositon = InputProcessor.instance.GetDeltaPosition();
            // Screen.width / 12 is integer division before the float divide. On a 1200-pixel-wide
            // screen it gives 100, so a 50-pixel drag moves 0.5 units. Both axes divide by width,
            // so they scale alike.
            deltaPositon.x /= Screen.width / 12;
            deltaPositon.y /= Screen.width / 12;
            currentDisplacement =
                new Vector3(
                    Mathf.Clamp(currentDisplacement.x + deltaPositon.x, minimalDisplacement.x, maximumDisplacement.x),
                    Mathf.Clamp(currentDisplacement.y + deltaPositon.y, minimalDisplacement.y, maximumDisplacement.y),
                    0f);
            // Exponential smoothing: each frame covers deltaTime*12 of the remaining gap, e.g. 0.2
            // of it at 60 fps.
            newTargetPosition = newTargetPosition + (currentDisplacement - newTargetPosition) * Time.deltaTime * 12f;
            transform.localPosition = newTargetPosition;

        }
        // Runs even when not dragging, so the tilt follows the bounce-back tween. 1 unit right of
        // rest gives a 4-degree roll.
        transform.localEulerAngles = new Vector3(0f, 0f, (transform.localPosition.x - startPos.x) * 4f);
        // The shadow tracks only the world x and keeps its original height and depth.
        shadow.position = new Vector3(transform.position.x, startPosShadow.y, startPosShadow.z);
    }

    protected override void Interact(Vector2 position)
    {
        suctionStartSound.Play(suckStartStopSource);
        suckSource.loop = true;
        suctionSound.Play(suckSource, 0.25f);

        smoke.DOFade(0f, 0.3f);
     
        // Sounds and smoke still play when finished, but only an unfinished object starts a drag.
        if (IsFinished == false)
        {
            base.Interact(position);
            // Resyncing to where the object is now, possibly mid bounce-back, keeps it from
            // jumping to the last drag target.
            currentDisplacement = newTargetPosition = transform.localPosition;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        smoke.DOFade(0.5f, 0.3f);
        suckSource.Stop();
        // Tween length scales with distance: 3 units from rest gives 0.1 s.
        transform.DOLocalMove(startPos, 1f * Vector3.Distance(transform.localPosition, startPos)/30f).SetEase(Ease.OutBounce);
        
        suctionStopSound.Play(suckStartStopSource);
    }

    public void Sucked()
    {
        transform.localPosition += (Vector3) Random.insideUnitCircle * 0.05f;
        // Moving the smoothing target as well keeps the next drag frame from easing the jitter
        // straight back.
        newTargetPosition = transform.localPosition;
    }
    
}
