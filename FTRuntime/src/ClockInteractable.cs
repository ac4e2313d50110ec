/*
 * Turns a dial about rotationAxis by following the pointer's angle around the object's screen
 * position. A second handle turns at one twelfth of the dial's angle, and the dial completes when
 * it reaches targetRotation. Interact records the offset between the pointer angle and the dial
 * angle, and Update turns the pointer angle into goalAngle and steps currentAngle toward it.
 * StopInteraction snaps the goal to 30-degree steps and may open a door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClockInteractable : DragInteractable {


    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;

    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation, maximumRotation;
    [SerializeField] private bool rotationIsInverted;
    [SerializeField] private bool freeRotation;

    [SerializeField] Transform smallHandle;
    [SerializeField] GameObject tableLeg;
    [SerializeField] Transform door;

    private float offset;
    protected float goalAngle, currentAngle;
    private Vector3 position;
    private float lastGoalAngle;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void Update() {
        base.Update();

        if (IsFinished) return;
        if (lastPosition != Vector2.zero && IsInteracting) {
            Vector3 axisCentre = Camera.main.WorldToScreenPoint(transform.position);
            var dir = (Vector3)InputProcessor.instance.GetPointerPosition() - axisCentre;
            lastGoalAngle = goalAngle;
            if (!rotationIsInverted) {
                // Subtracting the offset taken in Interact makes goalAngle equal currentAngle when
                // the drag starts, so the dial does not jump to the pointer.
                goalAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            } else {
                goalAngle = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            if (!freeRotation) {
                // Atan2 wraps between -180 and 180. When the pointer crosses that seam, the goal
                // shifts by whole turns so it stays continuous, which lets the dial pass several
                // turns. Example: a last goal of 175 and a new one of -178 differ by 353, which
                // rounds to one turn and gives 182.
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180) {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }
        }
        if (!freeRotation)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {

                // In both branches the angle moves at most 5 degrees per frame, whatever the frame
                // time.
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
            else
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
        }
        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {

                currentAngle = Mathf.MoveTowardsAngle(currentAngle, goalAngle, 60 * 4 * Time.deltaTime);
            }
            else
            {
                currentAngle = Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime);
            }
        }

        if (!freeRotation) {
            // The limits are projected onto the axis and put in order, so minimalRotation and
            // maximumRotation may be swapped.
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation)) {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            } else {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }
        }
       transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        smallHandle.localRotation = Quaternion.AngleAxis(currentAngle/12, rotationAxis);

        // When the dial is within 4 degrees of the target by the shortest path, it snaps to the
        // target and reports completion. This check runs on every frame while the component is not
        // finished.
        if (!freeRotation && Mathf.Abs(Mathf.DeltaAngle(currentAngle, Vector3.Dot(targetRotation, rotationAxis))) < 4)
        {
            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            CompleteInteractable(true, this);
        }
    }

    protected override void StopInteraction(Vector2 position) {
        base.StopInteraction(position);
        goalAngle = Mathf.Round(currentAngle / 30) * 30;
        // 43200 keeps the dividend positive for goals above -43200, since C#'s % keeps the
        // dividend's sign. 4320 is twelve turns, which is one full turn of the small handle.
        // Example: a goal of -450 gives 42750 % 4320 = 3870, which opens the door.
        if (Mathf.Abs(((goalAngle + 43200) % 4320) - 3870) < 1)
        {
            tableLeg.SetActive(true);
            StartCoroutine(OpenDoor());
        }
    }

    protected override void Interact(Vector2 position) {
        base.Interact(position);
        Vector3 axisCentre = Camera.main.WorldToScreenPoint(transform.position);
        var dir = (Vector3)InputProcessor.instance.GetPointerPosition() - axisCentre;
        if (!rotationIsInverted) {
            rotationOnStartInteraction = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
        } else {
            rotationOnStartInteraction = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
        }
    }

    private IEnumerator OpenDoor() {
        // Translate moves the door along its own up axis at one sixth of a unit per second, until
        // its local y passes the bound.
        while (door.localPosition.y < 0.07247425f) {
            door.Translate(Vector3.up * Time.deltaTime/6);
            yield return null;
        }
    }

}
