/*
 * Spins an object freely by dragging: each frame of an active drag turns it by the pointer's
 * movement, with no goal angle, limits or completion check in Update. Start reads an initial angle
 * about rotationAxis. Interact records the pointer's angle around the on-screen centre relative to
 * currentAngle.
 */
using UnityEngine;

public class GlobeRotateInteractable : DragInteractable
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
                // Horizontal movement becomes rotation about y and vertical movement rotation
                // about x, both negated and divided by 5. A drag of (10, 0) pixels gives (0, -2,
                // 0), two degrees about y.
                Vector3 flippedCoords = new Vector3(InputProcessor.instance.GetDeltaPosition().y * -1, InputProcessor.instance.GetDeltaPosition().x * -1, 0) / 5;

                // Rotate with no Space argument works in local space, so the vector is first
                // expressed in local axes. For these small per-frame steps, this keeps the spin
                // tied to screen-aligned world axes whatever the current orientation.
                transform.Rotate(transform.InverseTransformDirection(flippedCoords));
            }
        }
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
