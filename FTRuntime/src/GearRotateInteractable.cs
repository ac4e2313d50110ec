/*
 * Turns an object about rotationAxis as the pointer is dragged in a circle around the object's
 * on-screen centre. Interact stores how far the pointer's screen angle is ahead of currentAngle.
 * Each Update sets goalAngle from the new pointer angle minus that amount, steps currentAngle
 * toward it, clamps it and applies the rotation. The interaction completes when the angle, modulo
 * 360, is within 4 degrees of the target (constrained mode) or passes 720 (any mode). The grabber
 * is slid and stretched in proportion to the angle.
 */
using UnityEngine;

public class GearRotateInteractable : DragInteractable
{
    [SerializeField]
    protected Vector3 rotationAxis;
    [SerializeField]
    protected Vector3 initialRotation;
    [SerializeField]
    protected Vector3 targetRotation;
    [SerializeField]
    protected float rotationOnStartInteraction;
    [SerializeField]
    protected Vector3 centrePoint;
    [SerializeField]
    protected Vector3 minimalRotation;
    [SerializeField]
    protected Vector3 maximumRotation;
    [SerializeField]
    private bool rotationIsInverted = false;
    [SerializeField]
    private bool freeRotation = false;
    private float offset;
    protected float goalAngle;
    protected float currentAngle;
    [SerializeField]
    private Transform grabber;
    private float distance = 0.03918771f;
    private float startDistance = -0.008016284f;
    private Vector3 position;
    private float lastGoalAngle;

    #region function
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // For a unit axis such as (0,0,1), the dot product picks out that single Euler component,
        // which Unity reports in 0 to 360. The rotation is then rebuilt about rotationAxis alone.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();

        if(IsFinished)
        {
            return;
        }

        if (lastPosition != Vector2.zero)
        {
            if (IsInteracting)
            {
                Vector3 center = Camera.main.WorldToScreenPoint(transform.position);
                Vector3 offset = (Vector3)InputProcessor.instance.GetPointerPosition() - center;
                lastGoalAngle = goalAngle;
                if (rotationIsInverted == false)
                {
                    // Example: at Interact the pointer was at 90 degrees with currentAngle 30,
                    // storing 60. Dragging to 120 degrees gives a goal of 60, so the object turns
                    // by exactly the pointer's change.
                    goalAngle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg- rotationOnStartInteraction;
                }
                else
                {
                    goalAngle = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
                }
            }
        }


        if(freeRotation == false)
        {
            // DeltaAngle takes the shortest way round, so from 350 toward a goal of 10 it gives
            // +20 and currentAngle steps to 355. Both branches cap each frame's step at 5 degrees.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle += Mathf.Clamp(Mathf.DeltaAngle(currentAngle, goalAngle), -5, 5);
            }
            else
            {
                currentAngle += Mathf.Clamp(Mathf.DeltaAngle(currentAngle, goalAngle), -5f, 5);
            }
        }
        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle = Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime);
            }
            else
            {
                currentAngle = Mathf.LerpAngle(currentAngle, goalAngle, 30f * Time.deltaTime);
            }
        }

        if (freeRotation == false)
        {
            // The smaller axis projection becomes the lower bound, so the limits work in either
            // order.
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            {
               currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            }
            else
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }
        }

        // Applies in every mode. The 5 degrees above 720 let the check below see an angle past two
        // full turns.
        currentAngle = Mathf.Clamp(currentAngle, 0, 725);

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        // Both sides are mapped into 0 to 360 before comparing. A target of 90 matches
        // currentAngle 452 (which maps to 92), and the object snaps exactly onto the target.
        if (freeRotation == false && (((currentAngle) + 360) % 360) - (((Vector3.Dot(targetRotation, rotationAxis)) + 360) % 360) < 4 && (((currentAngle) + 360) % 360) - (((Vector3.Dot(targetRotation, rotationAxis)) + 360) % 360) > -4)
        {
            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            CompleteInteractable(true, this);
        }

        if(currentAngle > 720)
        {
            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            CompleteInteractable(true, this);
        }

        // At angle 0 the grabber sits at startDistance on local x with unit scale. At 720 it sits
        // at startDistance minus distance, and its first child is 3 wide on x.
        grabber.transform.localPosition = (startDistance - distance * (currentAngle / 720)) * Vector3.right;
        grabber.GetChild(0).localScale = Vector3.one + Vector3.right * (currentAngle/360);
    }
    protected override void StopInteraction(Vector2 position)
    {
		base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        Vector3 center = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 offset = (Vector3)InputProcessor.instance.GetPointerPosition() - center;
        if (rotationIsInverted == false)
        {
            rotationOnStartInteraction = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
        }
    
    }

    #endregion
}
