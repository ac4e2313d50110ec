/*
 * Lets the player drag an object freely within a box in local space. Pointer movement is scaled to
 * local units and clamped to the min and max. The object then eases toward that goal each frame,
 * and the drag sound is only heard while it is still catching up. It can also be set so the first
 * time the camera shows thisView, the object glides to a set position and rotation more slowly.
 */
using UnityEngine;
using DG.Tweening;

public class AreaDisplaceInteractable : DragInteractable
{
    /// <summary>
    /// The clamped goal position. Dragging writes to it, and the view trigger sets it to target.
    /// The object eases toward it through newTargetPosition.
    /// </summary>
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;

    [SerializeField]
    private bool turnOffCollider;

    AudioSource myAudio;

    Vector2 deltaPositon;

    [SerializeField]
    private bool startAnimated;

    [SerializeField]
    private Vector3 target;

    [SerializeField]
    private Vector3 targetRotation;

    [SerializeField]
    private Camera2DView thisView;

    /// <summary>
    /// The easing rate used when not dragging: 6 normally and 2 after the view trigger. Each new
    /// Interact sets it back to 6.
    /// </summary>
    private float acceleration = 6f;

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
        base.Start();

        myAudio = GetComponent<AudioSource>();

        // Both values start at the current position so the object does not jump on the first
        // frame.
        currentDisplacement = newTargetPosition = transform.localPosition;

        if (startAnimated)
        {
            CameraManager2D.instance.onViewChanged += CheckView;
        }
    }

    Vector3 newTargetPosition;

    void CheckView(Camera2DView myView)
    {
        if(myView == thisView)
        {
            // Removes itself from the event so the glide to target happens only once.
            CameraManager2D.instance.onViewChanged -= CheckView;

            currentDisplacement = target;


            transform.DOLocalRotate(targetRotation, 2f).SetEase(Ease.OutQuad);
            acceleration = 2f;
            
        }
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
            // Screen.width / 12 is an integer division, so 12 local units span the screen width.
            // For example, at 1920 px, 160 px of drag moves the goal by 1 unit.
            deltaPositon.x /= Screen.width / 12;
            deltaPositon.y /= Screen.width / 12;

            // Z is forced to 0, so dragging also puts the object back to local z = 0.
            currentDisplacement = new Vector3(Mathf.Clamp(currentDisplacement.x + deltaPositon.x, minimalDisplacement.x, maximumDisplacement.x),
                                              Mathf.Clamp(currentDisplacement.y + deltaPositon.y, minimalDisplacement.y, maximumDisplacement.y), 0);

            // Closes a fraction deltaTime × 12 of the remaining gap each frame. At 60 fps that is
            // a fifth of the gap per frame.
            newTargetPosition += (currentDisplacement - newTargetPosition) * Time.deltaTime * 12f;

            if(myAudio)
            {
                // The sound plays at the event's maximum volume, or at full volume otherwise,
                // while the object is more than 0.01 behind its goal. It is silent when the object
                // has caught up.
                if(Vector3.Distance(currentDisplacement, newTargetPosition) > 0.01f)
                {
                    if(myInteractAudio is SimpleAudioEvent)
                    {
                        myAudio.volume = 1f * ((SimpleAudioEvent)myInteractAudio).volume.maxValue;
                    }
                    else
                    {
                        myAudio.volume = 1f;
                    }
                }
                else
                {
                    myAudio.volume = 0f;
                }
            }
        }
        else
        {
            newTargetPosition += (currentDisplacement - newTargetPosition) * Time.deltaTime * acceleration;
        }

        transform.localPosition = newTargetPosition;
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            // Starts the goal from where the object actually is, so grabbing it in the middle of
            // an ease does not make it jump to the old goal.
            currentDisplacement = transform.localPosition;
        }


        acceleration = 6f;

        if (myAudio)
        {
            // The interact sound is started and then muted at once. Update raises the volume only
            // once the object is moving.
            myInteractAudio.Play(myAudio, 0);
        }

        if (myAudio)
        {
            myAudio.volume = 0;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        if (myAudio)
        {
           myAudio.Stop();
        }
    }
}
