/*
 * Turns the object about rotationAxis to follow the pointer's angle around its on-screen centre
 * while it is dragged, and eases the shown angle toward that goal each frame. Interact records an
 * offset when the drag starts, so the goal continues from the current angle instead of snapping.
 * Update rebuilds the goal, steps CurrentAngle toward it, clamps it to two turns, creeps the
 * object sideways and completes once it passes 719.
 */
using UnityEngine;

/// <summary>
/// Simple script that makes an object rotate on drag
/// </summary>
public class RotateReleaseInteractable : DragInteractable
{
    [SerializeField]
    protected Vector3 rotationAxis;
    [SerializeField]
    protected Vector3 initialRotation;
    [SerializeField]
    protected Vector3 targetRotation;
    [SerializeField]
    int direction = 1;
    [SerializeField]
    protected float rotationOnStartInteraction;
    [SerializeField]
    protected Vector3 centrePoint;
    [SerializeField]
    protected Vector3 minimalRotation;
    [SerializeField]
    protected Vector3 maximumRotation;
    [SerializeField]
    private bool rotationIsInverted;
    [SerializeField]
    private bool freeRotation;
    float offset;

    protected float goalAngle;

    protected float currentAngle;

    Vector3 position;

    float lastGoalAngle;
    Vector3 startDriverPosition;
    float CurrentAngle;

    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {

        base.Start();
        
        // Projects the Euler angles onto rotationAxis to get one angle; with axis (0,0,1) and
        // Euler (0,0,45) the angles start at 45.
        CurrentAngle = currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // Base position for the sideways creep applied in Update.
        startDriverPosition = transform.localPosition;

    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
        {
            return;
        }
        if(lastPosition != Vector2.zero)
        {
            if (IsInteracting)
            {
                Vector3 centerPoint = Camera.main.WorldToScreenPoint(transform.position);

                Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - centerPoint;
                lastGoalAngle = goalAngle;
                if (!rotationIsInverted)
                {
                    // Atan2 gives the pointer's screen angle in radians and Mathf.Rad2Deg converts it
                    // to degrees.
                    goalAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
                }
                else
                {
                    goalAngle = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
                }
            }
        }
        float tempCurrentAngle=CurrentAngle;
        float dist = Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle));
        // Beyond 10 degrees the angle moves at a fixed 720 degrees per second; within it, it lerps
        // by 30 times deltaTime of the gap, easing in.
        if (dist>10f)
        {
            tempCurrentAngle = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 720f * Time.deltaTime);
        }
        else
        {
            tempCurrentAngle = Mathf.LerpAngle(CurrentAngle, goalAngle, 30f * Time.deltaTime);
        }
        // Keeps the new angle within half a turn of the old one by adding or removing whole turns,
        // so CurrentAngle can count past 360; with CurrentAngle 365 and a step result of 6, it
        // becomes 366.
        if (Mathf.Abs(tempCurrentAngle - CurrentAngle) > 180)
        {
            if (tempCurrentAngle < CurrentAngle)
            {
                while (tempCurrentAngle + 180 < CurrentAngle)
                {
                    tempCurrentAngle += 360;
                }
            }
            else
            {
                while (tempCurrentAngle - 180 > CurrentAngle)
                {
                    tempCurrentAngle -= 360;
                }
            }
        }
        CurrentAngle = tempCurrentAngle;
        // Bounds the turn at two full revolutions, and turning backward stops at 0.
        CurrentAngle = Mathf.Clamp(CurrentAngle, 0, 720);

        transform.localRotation =
                Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        // A full 720 degrees moves the object 0.0072 units along -x.
        transform.localPosition = startDriverPosition - Vector3.right * CurrentAngle/100000;
        // Completion triggers at 719, so the eased approach need not reach the clamp exactly;
        // IsFinished stops later updates.
        if(CurrentAngle> 719)
        {
            IsFinished = true;
            CompleteInteractable(true, this);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        
        base.StopInteraction(position);
    }
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        Vector3 centerPoint = Camera.main.WorldToScreenPoint(transform.position);

        Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - centerPoint;
       
        if (!rotationIsInverted)
        {
            // The goal in Update becomes CurrentAngle plus the pointer's turn since the grab.
            rotationOnStartInteraction = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - CurrentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - CurrentAngle;
        }
    }
}
