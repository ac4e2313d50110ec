using UnityEngine;

public class RotateBackTheaterInteractable : DragInteractable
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
    bool rotationIsInverted;
    [SerializeField]
    bool freeRotation;

    // amount added to get to the mouse angle
    float offset;

    // the final target for angle used to animate turning the object
    protected float goalAngle;

    // as the final target will change before completion this will show the current progress
    [JSONParse]
    protected float CurrentAngle
    {
        get { return currentAngle; }
        set { currentAngle = value; }
    }
    float currentAngle;

    Vector3 position;

    // used for establishing changes to objects with broken angles
    float lastGoalAngle;

    float rotateBackSpeed;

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

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (IsFinished == true)
            return;

        if (lastPosition != Vector2.zero && IsInteracting == true)
        {
            Vector3 objectPos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 toObject = (Vector3)InputProcessor.instance.GetPointerPosition() - objectPos;
            lastGoalAngle = goalAngle;
            if (rotationIsInverted == false)
                goalAngle = Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            else
                goalAngle = -Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
        }

        float newAngle = CurrentAngle;

        // movement depending on whether the goal angle hasn't changed much
        // used for cancelling broken angles
        // just angles that have become broken
        if (Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle)) > 10.0f)
        {
            newAngle = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 720.0f * Time.deltaTime);
        }
        else
            newAngle = Mathf.LerpAngle(CurrentAngle, goalAngle, 30.0f * Time.deltaTime);
        // used for wrapping around the 360 degree mark
        if (Mathf.Abs(newAngle - CurrentAngle) > 30.0f)
        {
            if (newAngle < CurrentAngle)
            {
                while (newAngle + 30 < CurrentAngle)
                    newAngle += 360.0f;
            }
            else
            {
                while (newAngle - 30 > CurrentAngle)
                    newAngle -= 360.0f;
            }
        }
        CurrentAngle = newAngle;
        CurrentAngle = Mathf.Clamp(CurrentAngle, 0.0f, 810);

        // change in actual visual rotation
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        if (CurrentAngle == 810)
        {
            CompleteInteractable(true, this);
            IsFinished = true;
        }
    }

    // overriden method for using this dragInteractable
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }
    // overriden method for using this dragInteractable
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        Vector3 objectPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 toObject = (Vector3)InputProcessor.instance.GetPointerPosition() - objectPos;
        if (rotationIsInverted == false)
            rotationOnStartInteraction = Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - CurrentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - CurrentAngle;
    }
}
