/*
 * Rotates the object about rotationAxis as the pointer is dragged sideways, and on release snaps
 * it to one of amountOptions equal steps. It sets isCorrect when the step equals targetIndex and
 * calls onInteractableScrolled on every release. Interact stores the current angle so the drag
 * continues from there. Update turns the pointer's horizontal travel into a goal angle and turns
 * the shown angle toward it every frame until the interactable is finished.
 */
using UnityEngine;

public class ScrollRotateInteractable : DragInteractable
{
    [SerializeField] protected Vector3 rotationAxis; // The axis to the Interactable wants to roatate on.
    [SerializeField] protected Vector3 initialRotation; // The Object's initial rotation.
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] private bool freeRotation;
    [SerializeField] private int amountOptions;
    [SerializeField] private int targetIndex; // The puzzle is correct if the index is equal to the targetIndex.
    public bool isCorrect;
    private int currentIndex = 0;
    private int lastIndex = 0;
    private float offset = 0;
    protected float goalAngle;
    protected float currentAngle;
    private Vector3 position;
    private float lastGoalAngle;

    public InteractableScrolled onInteractableScrolled;
    public delegate void InteractableScrolled(bool isFinished, InteractableBase interactable);

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // The angle about the axis is read from the Euler angles projected on rotationAxis, and
        // the rotation is then rebuilt about that axis alone.
        currentAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // The step size is not rounded, so 7 options give 51.43° steps. Example: with 4
        // options, 100° gives index 1, and an index of 4 wraps back to 0.
        currentIndex = Mathf.RoundToInt(((currentAngle % 360 + 360) % 360) / (360f / amountOptions));
        currentIndex = currentIndex % amountOptions;
        goalAngle = currentIndex * (360f / amountOptions);
        isCorrect = currentIndex == targetIndex;
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
        {
            return;
        }

        if (IsInteracting)
        {
            if (lastPosition != Vector2.zero && canBeInteractedWith)
            {
                // A drag across the full screen width turns the goal by 250°; dragging left
                // increases it. The result is added to the angle the object had when the drag
                // began.
                goalAngle =  ((StartPosition.x - InputProcessor.instance.GetPointerPosition().x) / Screen.width) * 250 - rotationOnStartInteraction;

                if (goalAngle < 0)
                {
                    goalAngle += 360;
                }
            }
        }

        // Far from the goal, the angle turns at a steady 240° per second; within 5° it eases in.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 5)
        {
            currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime) + 360) % 360;
        }
        else
        {
            currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360) % 360;
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        currentIndex = Mathf.RoundToInt(((currentAngle%360+360)%360)/(360f/amountOptions));
        currentIndex = currentIndex % amountOptions;

        // If the goal is more than one step away at release, the object snaps only one step past
        // its current index toward the goal. Example: 90° steps, angle 100°, goal 250° gives goal
        // 180° and index 2.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 360f / amountOptions)
        {
            goalAngle = ( currentIndex + Mathf.Sign(Mathf.DeltaAngle(currentAngle, goalAngle))) * (360f / amountOptions);
            currentIndex = Mathf.RoundToInt(((goalAngle%360+360)%360)/(360f/amountOptions)) % amountOptions;
        }
        else
            goalAngle = currentIndex * (360f / amountOptions);

        isCorrect = currentIndex == targetIndex;

        if (onInteractableScrolled!= null)
        {
            onInteractableScrolled(true, this);
        }

        lastIndex = currentIndex;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        rotationOnStartInteraction = -currentAngle;
    }
}
