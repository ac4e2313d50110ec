/*
 * Turns a key by dragging the pointer around its on-screen centre; it completes only at 720
 * degrees, two full turns. While released, it springs back toward 0 with growing speed. Each frame
 * the angle moves toward goalAngle and is unwrapped so it stays continuous across 360. It is then
 * clamped to 0 to 720 and shown on the key and, scaled, on the hinge. The angle is kept behind the
 * CurrentAngle property, which carries the JSONParse attribute.
 */
using UnityEngine;

public class KeyRotateInteractable : DragInteractable
{
    [SerializeField]
    Transform hinge;
    [SerializeField]
    float targetRotationHinge;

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

    [JSONParse]
    protected float CurrentAngle
    {
        get { return currentAngle; }
        set { currentAngle = value; }
    }
    private float currentAngle;
    private Vector3 position;
    private float lastGoalAngle;
    private float rotateBackSpeed;

    #region function
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        CurrentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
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
                    goalAngle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
                }
                else
                {
                    goalAngle = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
                }
            }
        }

        // The speed grows by 30 times deltaTime each frame but is subtracted without deltaTime, so
        // the return accelerates. At 0.02 seconds per frame the key moves back 0.6, then 1.2, then
        // 1.8 degrees. goalAngle follows so the easing below has nothing to undo.
        if(CurrentAngle > 0)
        {
            if(IsInteracting == false)
            {
                rotateBackSpeed += 30 * Time.deltaTime;
                CurrentAngle -= rotateBackSpeed;
                if(CurrentAngle < 0)
                {
                    rotateBackSpeed = 0;
                    CurrentAngle = 0;
                }
                goalAngle = CurrentAngle;
            }
        }

        float normalized;

        if (Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle)) > 10)
        {
            normalized = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 720f * Time.deltaTime);
        }
        else
        {
            normalized = Mathf.LerpAngle(CurrentAngle, goalAngle, 30f * Time.deltaTime);
        }

        // MoveTowardsAngle can return the raw goal, which may sit a whole turn away. Example:
        // CurrentAngle 400, goal 60, step limit 36. The shortest difference is 20, so it returns
        // 60, and the loop adds 360 once to give 420.
        if (Mathf.Abs(normalized - CurrentAngle) > 30)
        {
           
            if (normalized < CurrentAngle)
            {
                for(; ((normalized) + 30) < CurrentAngle; normalized += 360)
                {

                }
            }
            else
            {
                while (normalized - 30> CurrentAngle)
                {
                    normalized -= 360;
                }
            }
        }

        CurrentAngle = normalized;
        CurrentAngle = Mathf.Clamp(CurrentAngle, 0, 720);
        // The hinge turns about -z in proportion to the angle, reaching targetRotationHinge at
        // 720.
        hinge.localEulerAngles = Vector3.back * targetRotationHinge * (CurrentAngle / 720);
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        // Setting IsFinished makes later Updates return at the top, so the key stays at 720.
        if (CurrentAngle == 720)
        {
            CompleteInteractable(true, this);
            IsFinished = true;
        }
    }
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // Resets the spring-back speed so a new grab starts from rest.
        rotateBackSpeed = 0;

        Vector3 center = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 offset = (Vector3)InputProcessor.instance.GetPointerPosition() - center;
        if (rotationIsInverted == false)
        {
            rotationOnStartInteraction = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - CurrentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - CurrentAngle;
        }

    }

    #endregion
}
