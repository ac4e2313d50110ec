using UnityEngine;
/// <summary>
/// Drags a cable end in a fixed local plane. It keeps local x constant and maps horizontal drag to
/// y and vertical drag to z, each clamped to a box. It turns the end to face startCable and tilts
/// the cable to match. On release, a ray through the pointer that hits target snaps the end onto
/// it. reachedTarget then stays true, so Update no longer moves the end.
/// </summary>
public class Displace2DInteractable : DragInteractable
{
    [SerializeField] private Transform startCable;

    [SerializeField] private Transform target;

    private bool reachedTarget;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting && !reachedTarget)
        {
            // Both axes are divided by twice the screen width, so dragging a full screen width
            // moves the end 0.5 local units.
            Vector2 dragStep = InputProcessor.instance.GetDeltaPosition() / (Screen.width * 2);

            Vector3 currentPosition = transform.localPosition;

            // Horizontal drag moves local y in the opposite direction, and vertical drag moves
            // local z in the same direction.
            transform.localPosition = new Vector3(-0.0335f, Mathf.Clamp(currentPosition.y - dragStep.x, -0.0737f, 0.0556f), Mathf.Clamp(currentPosition.z + dragStep.y, -0.1041f, 0.1184f));

            Quaternion lookAtCable = Quaternion.LookRotation(startCable.position - transform.position);

            transform.rotation = lookAtCable;

            // Only the pitch of the look rotation is kept: it is mirrored as 180 minus the tilt
            // with fixed yaw and roll, and the cable gets the negated tilt.
            float tiltAngle = transform.localEulerAngles.x;
            transform.localEulerAngles = new Vector3(180 - tiltAngle, -90, 180);




            startCable.localEulerAngles = new Vector3(-tiltAngle, 0, 0);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        Ray ray = Camera.main.ScreenPointToRay(position);

        // The ray starts one unit back along its direction from the end's position, so objects
        // just behind the end are hit too; RaycastAll has no distance limit here.
        RaycastHit[] hits = Physics.RaycastAll(transform.position - ray.direction, ray.direction);

        foreach(RaycastHit hit in hits) {
            if(hit.transform == target) {
                reachedTarget = true;
                transform.position = target.position;

                Quaternion lookAtCable = Quaternion.LookRotation(startCable.position - transform.position);

                transform.rotation = lookAtCable;

                // Turns the end by 180 degrees of yaw and negates its pitch, then gives the cable
                // the resulting pitch.
                transform.localEulerAngles += Vector3.up * 180 - transform.localEulerAngles.x * Vector3.right * 2;


                startCable.localEulerAngles = new Vector3(transform.localEulerAngles.x, -90, 0);
            }
        }
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }
}
