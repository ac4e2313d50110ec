/*
 * A knob or wheel turned by dragging around its on-screen position. Interact records the pointer's
 * angle around the pivot relative to the current angle, and Update turns later pointer angles into
 * a goal angle. The current angle moves toward that goal, is clamped between the limits and drives
 * the rotation and the audio volume. In limited mode, coming within 4 degrees of the target
 * completes the interactable.
 */
using UnityEngine;

public class RotateInteractable : DragInteractable
{
    [SerializeField]
    protected Vector3 rotationAxis;

    [SerializeField]
    protected Vector3 initialRotation, targetRotation;
    [SerializeField]
    protected float rotationOnStartInteraction;
    [SerializeField]
    protected Vector3 centrePoint;

    [SerializeField]
    protected Vector3 minimalRotation, maximumRotation;

    [SerializeField]
    private bool rotationIsInverted, freeRotation;

    float offset;

    protected float goalAngle, currentAngle;
    Vector3 position;
    float lastGoalAngle;

    AudioSource myAudio;

    [SerializeField]
    private Vector3 pivotOffset;

    private bool done;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();

        // Each rotation vector is reduced to an angle by its dot with rotationAxis; (0,0,30) on
        // axis (0,0,1) gives 30 degrees.
        transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(initialRotation, rotationAxis), rotationAxis);

        currentAngle = goalAngle = Vector3.Dot(initialRotation, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
            return;

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position) + pivotOffset;
            Vector3 direction = InputProcessor.instance.GetPointerPosition() - (Vector2)screenPosition;

            lastGoalAngle = goalAngle;

            if (!rotationIsInverted)
            {
                goalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }

            // In limited mode the atan2 jump at ±180 is unwrapped: going from 170 to -175 adds 360
            // and gives 185, so the turn keeps its direction.
            if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
            {
                goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
            }
        }

        float lastCurrent = currentAngle;

        // Limited mode moves at most 5 degrees per frame whatever the frame time. Free mode moves
        // 4 degrees per sixtieth of a second when far, eases when within 10 degrees and wraps into
        // 0 to 360.
        if (!freeRotation)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
            else
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
        }
        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 4f * 60 * Time.deltaTime) + 360) % 360;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 0.5f * 60 * Time.deltaTime) + 360) % 360;
            }
        }
        if (!freeRotation)
        {
            // The limits may be given in either order; the smaller dot becomes the lower bound.
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            }
            else
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }
        }

        // Volume chases degrees turned × 500 × frame time, at 16 times per second, clamped to 0 to
        // 1. At 60 fps, 0.1 degrees in one frame gives a target of about 0.83.
        if (myAudio && !done)
            myAudio.volume = Mathf.Clamp01(myAudio.volume +  (Mathf.Abs(Mathf.DeltaAngle(lastCurrent, currentAngle)) * (500 * Time.deltaTime) - myAudio.volume) * Time.deltaTime * 16);


        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        if (!freeRotation)
        {
            // Both angles are wrapped to 0 to 360 and must differ by less than 4 degrees. Then the
            // rotation snaps to the target, and done stops further volume changes.
            if ((currentAngle + 360) % 360 - ((Vector3.Dot(targetRotation, rotationAxis) + 360) % 360) < 4 && (currentAngle + 360) % 360 - ((Vector3.Dot(targetRotation, rotationAxis) + 360) % 360) > -4)
            {
                transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
                done = true;

                if (myInteractAudio != null && GetComponent<AudioSource>() != null)
                    myAudio.Stop();

                CompleteInteractable(true, this);
            }
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Setting the goal to the current angle stops the knob where it is instead of finishing
        // its approach.
        goalAngle = currentAngle;
        if (myAudio)
            myAudio.Stop();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position) + pivotOffset;
        Vector3 direction = InputProcessor.instance.GetPointerPosition() - (Vector2)screenPosition;

        if (!rotationIsInverted)
        {
            // The goal is the pointer angle minus this offset, so the first goal equals the
            // current angle and grabbing the knob does not make it jump.
            rotationOnStartInteraction = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
        }

        if (myAudio != null && myInteractAudio != null && !done)
        {
            
            myInteractAudio.Play(myAudio);
        }



    }

    public float GetCurrentRotation() { return currentAngle; }
}
