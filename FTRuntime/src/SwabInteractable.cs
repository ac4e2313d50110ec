/*
 * Moves a swab in its local plane by dragging and reports it done once it has travelled far
 * enough. While held, Update adds the pointer's movement to a target clamped between
 * minimalDisplacement and maximumDisplacement, eases the shown position toward it and sums the
 * distance moved; more than 5 local units completes it. The drag sound plays at full volume only
 * while the swab moves, with its pitch following the speed.
 */
using UnityEngine;

public class SwabInteractable : DragInteractable
{
    public Vector3 currentDisplacement;

    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    
    public Vector2 moveDirection;
    
    [SerializeField] protected float goalValue;
    [SerializeField] private bool turnOffCollider = false;
    [SerializeField] protected float openSpeed = 8f;
    protected float lerpValue;
    protected float currentValue;

    private AudioSource myAudio;

    Vector3 newLastPosition;
    float totalDistance = 0;
    /// <summary>
    /// Set on the first completion so CompleteInteractable is called just once.
    /// </summary>
    bool completed = false;

    Vector3 newTargetPosition;
    Vector3 newCurrentPosition;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Restoring a completed state puts the swab at maximumDisplacement when goalValue is 1,
        // else at minimalDisplacement, and stops further movement.
        if (MyCurrentState == CurrentState.Completed)
        {
            lerpValue = 1;
            currentValue = 1;

            if (goalValue == 1)
            {
                transform.localPosition = maximumDisplacement;
            }
            else
            {
                transform.localPosition = minimalDisplacement;
            }

            IsFinished = true;
        }
    }

    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();
        newCurrentPosition = newTargetPosition = transform.localPosition;
    }

    protected override void Update()
    {
        base.Update();

        // Taken before the finished check and the move, so the distances below are this frame's
        // movement.
        newLastPosition = transform.localPosition;

        if (IsFinished)
        {
            return;
        }

        if (IsInteracting)
        {
            Vector2 dPos = InputProcessor.instance.GetDeltaPosition();
            // Screen.width / 12 is integer division: on a 1920-pixel-wide screen, 160 pixels of
            // pointer movement move the target one local unit.
            dPos.x /= (Screen.width / 12);
            dPos.y /= (Screen.width / 12);

            newTargetPosition += (Vector3)dPos;

            newTargetPosition = new Vector3(Mathf.Clamp(newTargetPosition.x, minimalDisplacement.x, maximumDisplacement.x), 
                Mathf.Clamp(newTargetPosition.y, minimalDisplacement.y, maximumDisplacement.y), 0);
        }

        // Closes 12 * deltaTime of the remaining gap each frame, about a fifth at 60 frames per
        // second; this keeps running after release and that movement also counts toward
        // totalDistance.
        newCurrentPosition += (newTargetPosition - newCurrentPosition) * Time.deltaTime * 12;
        transform.localPosition = newCurrentPosition;

        totalDistance += Vector3.Distance(newLastPosition, transform.localPosition);

        if (myAudio)
        {
            if (Vector3.Distance(newLastPosition, transform.localPosition) > 0.01f)
            {
                myAudio.volume = 1;
                myAudio.pitch = Mathf.Clamp(Vector3.Distance(newLastPosition, transform.localPosition) * 200 * Time.deltaTime,
                    0.8f, 1.4f);
            }
            else
            {
                myAudio.volume = 0;
                myAudio.pitch = 0; 
            }
        }

        if (totalDistance > 5 && !completed)
        {
            completed = true;
            CompleteInteractable(false, this);
        }
    }

    /// <summary>
    /// In this class only Initialize sets it, to 1 for a completed state.
    /// </summary>
    public float GetCurrentValue()
    {
        return currentValue;
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }

        if (myAudio)
        {
            // The interact sound starts and its volume is then set to 0, so it is heard only once
            // Update sees the swab move.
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
