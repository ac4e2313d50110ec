/*
 * Rotates an object about rotationAxis in response to horizontal pointer drags and keeps its angle
 * between -45 and 45 degrees. On release it sorts the angle into one of amountOptions equal
 * sectors of a full turn. Interact stores the angle at drag start, and Update turns pointer travel
 * into goalAngle and moves currentAngle toward it. StopInteraction then sets currentIndex and
 * isCorrect and reports through onInteractableScrolled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class ChimneyRotateInteractable : DragInteractable {


    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;

    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation, maximumRotation;
    [SerializeField] private bool freeRotation;

    [SerializeField] private int amountOptions;
    [SerializeField] private int targetIndex;
   
    public bool isCorrect;
    public int currentIndex;
    int lastIndex;




    private float offset;
    protected float goalAngle, currentAngle;
    private Vector3 position;
    private float lastGoalAngle;
    public delegate void InteractableScrolled(bool isFinished, InteractableBase interactable);
    public InteractableScrolled onInteractableScrolled;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
      
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // The angle is normalised into [0, 360) before rounding to the nearest sector. For
        // example, with amountOptions 8 (45-degree sectors), -30 becomes 330, and 330/45 = 7.33
        // rounds to 7. amountOptions must be above zero, because the index is taken modulo it.
        currentIndex = Mathf.RoundToInt(((currentAngle % 360 + 360) % 360) / (360f / amountOptions));
        // An angle close to a full turn rounds up to amountOptions, for example 350/45 rounds to
        // 8, and this line wraps it back to 0.
        currentIndex = currentIndex % (amountOptions);
        goalAngle = currentIndex * (360f / amountOptions);
        isCorrect = currentIndex == targetIndex;
    }

    protected override void Update() {
        base.Update();
        if (IsFinished) return;

        if (IsInteracting && lastPosition != Vector2.zero && canBeInteractedWith) {
            Vector3 axisCentre = Camera.main.WorldToScreenPoint(transform.position);
            var dir = (Vector3)InputProcessor.instance.GetPointerPosition() - axisCentre;

            // Leftward travel from the drag start gives 250 degrees per full screen width.
            // Subtracting rotationOnStartInteraction, which Interact sets to minus currentAngle,
            // adds back the angle held when the drag began. Example: starting at 10 degrees and
            // moving a fifth of the screen left gives 50 + 10 = 60.
            goalAngle = (StartPosition.x - InputProcessor.instance.GetPointerPosition().x) / Screen.width * 250 - rotationOnStartInteraction;    
            if (goalAngle < 0) goalAngle += 360;

        }

        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 5) {

            currentAngle = Mathf.MoveTowardsAngle(currentAngle, goalAngle, 60 * 4 * Time.deltaTime);
        }
        else {
            currentAngle = Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime);
        }
        // Whatever goalAngle is, the shown angle stays within -45 to 45, so the 60 in the example
        // above stops at 45.
        currentAngle = Mathf.Clamp(currentAngle, -45, 45);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
       
    }

    protected override void StopInteraction(Vector2 position) {
        base.StopInteraction(position);
        currentIndex = Mathf.RoundToInt(((currentAngle%360 + 360) % 360) / (360f / amountOptions));
        currentIndex = currentIndex % (amountOptions);
        goalAngle = currentIndex * (360f / amountOptions);
        isCorrect = currentIndex == targetIndex;
       
        // Subscribers get true and this component after every release, whether or not the index
        // changed.
        if(onInteractableScrolled != null)  onInteractableScrolled.Invoke(true, this);
        lastIndex = currentIndex;
    }

    protected override void Interact(Vector2 position) {
        base.Interact(position);
        Vector3 axisCentre = Camera.main.WorldToScreenPoint(transform.position);
        var dir = (Vector3)InputProcessor.instance.GetPointerPosition() - axisCentre;
        rotationOnStartInteraction = -currentAngle;
    }
}
