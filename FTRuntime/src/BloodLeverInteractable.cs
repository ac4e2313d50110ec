/*
 * Rotates a lever as the pointer is dragged around its screen-space centre. The pointer angle
 * drives goalAngle, and Update moves currentAngle toward it within the limits and applies it about
 * rotationAxis. On release the goal snaps to a multiple of 45 degrees, and the resulting position
 * 0 to 7 is compared with targetIndex to set isCorrect before completion is reported.
 */
using UnityEngine;

public class BloodLeverInteractable : DragInteractable
{
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    /// <summary>
    /// Holds the pointer angle minus the lever angle at grab time, so dragging keeps that offset
    /// instead of jumping.
    /// </summary>
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation = new Vector3(0, 0, 0);
    [SerializeField] protected Vector3 maximumRotation = new Vector3(0, 0, 0);
    [SerializeField] private bool rotationIsInverted = false;
    [SerializeField] private bool freeRotation = false;

    private float offset;
    protected float goalAngle;
    protected float currentAngle;
    private Vector3 position;
    private float lastGoalAngle;

    private int currentIndex = 0;
    [SerializeField] private int targetIndex;
    public bool isCorrect;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Projects the Euler angles onto rotationAxis; for example, axis (0,0,1) with Euler
        // (0,0,90) gives 90.
        goalAngle = currentAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished) return;

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 centreScreenPoint = Camera.main.WorldToScreenPoint(transform.position);

            Vector3 mouseRelativePosition = (Vector3)InputProcessor.instance.GetPointerPosition() - centreScreenPoint;
            lastGoalAngle = goalAngle;
            if (!rotationIsInverted)
            {
                // Atan2 gives radians in -π..π, and multiplying by 57.2957894 converts them to
                // degrees in -180..180.
                goalAngle = Mathf.Atan2(mouseRelativePosition.y, mouseRelativePosition.x) * 57.2957894f - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(mouseRelativePosition.y, mouseRelativePosition.x) * 57.2957894f - rotationOnStartInteraction;
            }

            // Undoes Atan2's wrap at ±180: a last goal of 170 and a new one of -175 differ by 345,
            // so 360 is added and the goal becomes 185.
            if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
            {
                goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
            }
        }

        if (!freeRotation)
        {
            // In both branches currentAngle moves at most 5 degrees per frame toward the goal.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5f * 1f, 5f * 1f);
            }
            else
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5f * 1f, 5f * 1f);
            }
        }
        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                // For free rotation, the angle moves at 240 degrees per second when far off and is
                // smoothed when within 10 degrees, with the result kept in 0..360.
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240f * Time.deltaTime) + 360) % 360;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30f * Time.deltaTime) + 360) % 360;
            }
        }

        if (!freeRotation)
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            }
            else
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Snaps to the nearest 45 degrees, and Update keeps moving currentAngle toward this goal
        // after release.
        goalAngle = Mathf.Round(currentAngle / 45) * 45;

        // Example: currentAngle -50 snaps to -45, and 315 / 45 gives position 7; goals from -360
        // to 360 give positions 0 to 7.
        currentIndex = Mathf.RoundToInt(((goalAngle + 360) % 360) / 45);
        isCorrect = currentIndex == targetIndex;
        CompleteInteractable(false, this);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        Vector3 centreScreenPoint = Camera.main.WorldToScreenPoint(transform.position);

        Vector3 mouseRelativePosition = (Vector3)InputProcessor.instance.GetPointerPosition() - centreScreenPoint;
        if (!rotationIsInverted)
        {
            // Stores the offset so that the next Update computes a goalAngle equal to
            // currentAngle.
            rotationOnStartInteraction = Mathf.Atan2(mouseRelativePosition.y, mouseRelativePosition.x) * 57.2957894f - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(mouseRelativePosition.y, mouseRelativePosition.x) * 57.2957894f - currentAngle;
        }
    }

    public void Reset()
    {
        // Zeros the angle state and rotation without reporting completion.
        goalAngle = 0;
        currentAngle = 0;
        transform.localEulerAngles = Vector3.zero;
    }
}
