/*
 * Turns a dial that snaps to amountOptions evenly spaced positions between the minimal and maximal
 * angles, each projected onto rotationAxis. While dragged, Update follows the pointer and reports
 * a fractional index to onInteractableScrolled with false. On release, or through SetIndex, the
 * index is rounded, the goal angle moves onto that position and the callback fires with true.
 * isCorrect records whether the settled index equals targetIndex.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateSnapInteractable : DragInteractable {
    public delegate void InteractableScrolled(bool isFinished, InteractableBase interactable);
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] bool freeRotation;
    [SerializeField] bool rotationIsInverted;
    [SerializeField] int amountOptions;
    [SerializeField]
    public int targetIndex;
    public bool isCorrect;
    public float currentIndex;
    int lastIndex;
    float offset;
    protected float goalAngle;
    protected float currentAngle;
    Vector3 position;
    float lastGoalAngle;
    public InteractableScrolled onInteractableScrolled;
    protected override void Awake() {
        base.Awake();
    }
    protected override void Start() {
        base.Start();
        // The start angle comes from initialRotation rather than the transform, and the transform
        // only takes it on the first Update.
        currentAngle = goalAngle = lastGoalAngle = Vector3.Dot(initialRotation, rotationAxis);
    }

    protected override void Update() {
        base.Update();
        if (IsFinished) return;
        if (IsInteracting && lastPosition != Vector2.zero && canBeInteractedWith) {
            Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - pos;
            lastGoalAngle = goalAngle;
            if (!rotationIsInverted)
                goalAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            else
                goalAngle = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
        }
        var currentAngle = this.currentAngle;
        // More than 5 degrees away, the dial turns at a steady 240 degrees per second; within that
        // distance it lerps for a soft settle.
        if (Mathf.Abs(Mathf.DeltaAngle(this.currentAngle, goalAngle)) > 5) {
            currentAngle = Mathf.MoveTowardsAngle(this.currentAngle, goalAngle, 240 * Time.deltaTime);
        } else {
            currentAngle = Mathf.LerpAngle(this.currentAngle, goalAngle, 30 * Time.deltaTime);
        }
        // The clamp holds the dial inside its configured range wherever the pointer goes.
        currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(minimalRotation, rotationAxis), Vector3.Dot(maximumRotation, rotationAxis));
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        this.currentAngle = currentAngle;
        if (IsInteracting) {
            // Only the angle is rounded before dividing, so this index stays fractional. With a
            // range of 0..270 and 4 options the step is 90, and 130 degrees gives about 1.44.
            currentIndex = (Mathf.Round(currentAngle - Vector3.Dot(minimalRotation, rotationAxis)) / ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1)));
            if (onInteractableScrolled != null) { onInteractableScrolled(false, this); }
        }
    }
    protected override void StopInteraction(Vector2 position) {
        base.StopInteraction(position);
        // The same example rounds to index 1 here, and the goal becomes 0 + 1 × 90 = 90, which
        // Update then eases to. The step divides by amountOptions - 1, so at least two options are
        // needed.
        currentIndex = (Mathf.RoundToInt((currentAngle - Vector3.Dot(minimalRotation, rotationAxis)) / ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1))));
        goalAngle = Vector3.Dot(minimalRotation, rotationAxis) + currentIndex * ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1));
        isCorrect = currentIndex == targetIndex;
        if (onInteractableScrolled != null) onInteractableScrolled(true, this);
        lastIndex = (int)currentIndex;
    }
    protected override void Interact(Vector2 position) {
        base.Interact(position);
        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - pos;
        if (!rotationIsInverted)
            rotationOnStartInteraction = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
    }
    /// <summary>
    /// Sets the index directly without rotating at once. Update eases the dial onto the new goal,
    /// and listeners are told the value is final.
    /// </summary>
    public void SetIndex(int index) {
        currentIndex = index;
        goalAngle = Vector3.Dot(minimalRotation, rotationAxis) + currentIndex * ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1));
        isCorrect = currentIndex == targetIndex;
        if (onInteractableScrolled != null) onInteractableScrolled(true, this);
        lastIndex = (int)currentIndex;
    }
}
