using UnityEngine;

// used for curved objects with displacements within their animations
public class RotateDisplaceInteractable : DragInteractable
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
    protected float currentAngle;

    Vector3 position;

    // used for establishing changes to objects with broken angles
    float lastGoalAngle;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(initialRotation,rotationAxis), rotationAxis);
        currentAngle = goalAngle = Vector3.Dot(initialRotation, rotationAxis);
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (IsFinished == true)
            return;
        if (lastPosition != Vector2.zero && IsInteracting == true)
        {
            lastGoalAngle = goalAngle;
            goalAngle += InputProcessor.instance.GetDeltaPosition().y / 10.0f;
            if(freeRotation == false)
            {
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180)
                {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }
        }

        float newAngle = currentAngle;


        // depending on whether this should have a free rotation or not
        if(freeRotation == false)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10.0f)// used for cancelling broken angles
            {
                newAngle += Mathf.Clamp(goalAngle - currentAngle, -5.0f, 5.0f);
            }
            else
                newAngle += Mathf.Clamp(goalAngle - currentAngle, -5.0f, 5.0f);
        }
        else
        {
            // free rotation lerping
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10.0f)
            {
                newAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240.0f * Time.deltaTime) + 360) % 360;
            }
            else
                newAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30.0f * Time.deltaTime) + 360) % 360;
        }

        currentAngle = newAngle;
        if (freeRotation == false)
        {
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            else
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
        }
        // change in actual rotation displacement
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // completion calculation for check rotations
        if (freeRotation == false  && (((currentAngle + 360) % 360 - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 < 4.0f)
            && ((currentAngle + 360) % 360 - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 > -4.0f)))
        {
            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            CompleteInteractable(true,this);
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
            rotationOnStartInteraction = Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - currentAngle;
    }
}
