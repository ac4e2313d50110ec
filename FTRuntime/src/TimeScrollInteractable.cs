/*
 * Drives a dial that turns about rotationAxis as the pointer is dragged vertically, and settles it
 * on one of amountOptions evenly spaced stops. Start reads the starting angle and snaps the goal
 * to the nearest stop. Interact records the angle at grab time, Update turns pointer travel into
 * goalAngle and eases currentAngle toward it, and StopInteraction snaps to a stop and raises
 * onInteractableScrolled. isCorrect is true when the settled stop index equals targetIndex.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimeScrollInteractable : DragInteractable
{
    [SerializeField]
    protected Vector3 rotationAxis;
    [SerializeField]
    protected Vector3 initialRotation;
    [SerializeField]
    protected Vector3 targetRotation;
    [SerializeField]
    protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;

    [SerializeField] private bool freeRotation;

    [SerializeField] private int amountOptions;

    [SerializeField] private int targetIndex;

    public bool isCorrect;

    private int currentIndex;
    private int lastIndex;

    private float offset;
    protected float goalAngle;
    protected float currentAngle;
    private Vector3 position;

    private float lastGoalAngle;
    public float totalRotation;

    public InteractableScrolled onInteractableScrolled;
    public delegate void InteractableScrolled(bool isFinished, InteractableBase interactable);

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Dotting the Euler angles with the axis picks out the angle about that axis when
        // rotationAxis is a unit X, Y or Z vector.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        // Normalises the angle into 0–360 and rounds it to the nearest stop. With 12 options (30°
        // each), -50° becomes 310°, then 10.33, so index 10; 350° gives 11.67, which rounds to 12.
        currentIndex = Mathf.RoundToInt(((currentAngle % 360f) + 360f) % 360f / (360f / amountOptions));
        // Wraps the rounded value back into range, so 12 becomes 0.
        currentIndex %= amountOptions;
        goalAngle = currentIndex * (360f / amountOptions);

        isCorrect = currentIndex == targetIndex;
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
            return;

        if (IsInteracting && lastPosition != Vector2.zero && canBeInteractedWith)
        {

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

            Vector3 offset = (Vector3)InputProcessor.instance.GetPointerPosition() - screenPoint;

            // Because rotationOnStartInteraction holds -currentAngle from grab time, subtracting
            // it adds the grab angle back. Dragging down one full screen height adds 250°, so a
            // grab at 90° with a 10% downward drag gives 115°.
            goalAngle = ((StartPosition.y - InputProcessor.instance.GetPointerPosition().y) / (float)Screen.height) * 250f - rotationOnStartInteraction;

            // Counts every frame's vertical pointer movement, where one full screen height equals
            // 720°.
            totalRotation += InputProcessor.instance.GetDeltaPosition().y / Screen.height * 720;

            // Adds one turn only, which is enough because the goal can be pulled back into 0–360
            // by a single wrap.
            if (goalAngle < 0)
                goalAngle += 360;
        }

        // Above 5° the dial turns at a fixed 240°/s, and near the goal it switches to a lerp for a
        // soft finish. Both results are wrapped into 0–360.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 5f)
        {
            currentAngle = ((Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240f * Time.deltaTime) + 360) % (360f));
        }
        else
        {
            currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30f * Time.deltaTime) + 360) % (360f);
        }
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }


    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        currentIndex = Mathf.RoundToInt(((currentAngle % 360f) + 360f) % 360f / (360f / amountOptions));
        currentIndex %= amountOptions;
        // If the goal is more than one stop away from the snapped angle, the dial moves one stop
        // further in the goal's direction. With 12 stops, an angle of 100° (index 3) and a goal of
        // 150°, the goal becomes 120° and the index becomes 4.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > (360f / amountOptions))
        {
            goalAngle = (currentIndex + Mathf.Sign(Mathf.DeltaAngle(currentAngle, goalAngle))) * (360f / amountOptions);
            currentIndex = Mathf.RoundToInt(((goalAngle % 360f) + 360f) % 360f / (360f / amountOptions));
            currentIndex %= amountOptions;
        }
        else
        {
            goalAngle = currentIndex * (360f / amountOptions);
        }


        // Rounds the running total to the nearest 30° multiple.
        totalRotation = Mathf.Round(totalRotation / 30) * 30;

        isCorrect = currentIndex == targetIndex;
        if (onInteractableScrolled != null)
            onInteractableScrolled.Invoke(true, this);

        lastIndex = currentIndex;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        Vector3 offset = (Vector3)InputProcessor.instance.GetPointerPosition() - screenPoint;

        // Stored as a negative so the goal formula in Update starts from the current angle instead
        // of jumping.
        rotationOnStartInteraction = -currentAngle;
    }
}
