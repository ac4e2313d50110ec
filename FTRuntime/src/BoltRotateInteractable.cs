/*
 * Turns a bolt about rotationAxis while it is dragged: vertical pointer movement raises a target
 * angle, clamped to limits, and the shown angle eases toward it each frame while the bolt sinks
 * slightly. Interact moves the camera to the bolt's view, starts looping audio and records the
 * pointer's angle. Update sets the volume from the turning speed, and StopInteraction silences it.
 * Past two full turns the task completes.
 */
using UnityEngine;

public class BoltRotateInteractable : DragInteractable
{
    [SerializeField]
    protected Vector3 rotationAxis;

    [SerializeField]
    protected Vector3 initialRotation, targetRotation;

    [SerializeField]
    protected float rotationOnStartInteraction;

    [SerializeField]
    protected Vector3 centrePoint;

    [SerializeField]
    protected Vector3 minimalRotation,maximumRotation;

    [SerializeField]
    private bool rotationIsInverted = false;

    [SerializeField]
    private int direction = 1;

    [SerializeField]
    bool freeRotation = false;

    [SerializeField]
    CameraNode myView;

    float offset;

    protected float goalAngle, currentAngle;

    Vector3 position;

    float lastGoalAngle;

    AudioSource myAudio;

    protected override void Awake()
    {
        base.Awake();
    }

    float lastCurrentAngle = 0;

    protected override void Start()
    {
        base.Start();
        // Projects the Euler angles onto the axis, so euler (0,0,30) with axis (0,0,1) gives 30;
        // rebuilding the rotation from that angle keeps only that component.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        startDriverPosition = (transform.localPosition);
        myAudio = GetComponent<AudioSource>();
    }

    Vector3 startDriverPosition;

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
            return;
        if (lastPosition != Vector2.zero && IsInteracting)
            goalAngle += InputProcessor.instance.GetDeltaPosition().y * direction;

        goalAngle = Mathf.Clamp(goalAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
        // Closes 8×deltaTime of the gap each frame, so at 60 fps a 100 degree gap shrinks by about
        // 13.
        currentAngle += (goalAngle - currentAngle) * Time.deltaTime * 8;
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        // At 720 degrees the bolt sits 0.0072 units back from its start.
        transform.localPosition = startDriverPosition-Vector3.forward*currentAngle/100000;
        if (currentAngle > 719) 
        {
            CompleteInteractable(true, this);
            if (myView != null)
                myView.ReactivateCollider = false;
        }
        if (IsInteracting && myAudio)
            myAudio.volume += Mathf.Abs(lastCurrentAngle - currentAngle) / 10 - myAudio.volume;
       lastCurrentAngle = currentAngle;
    }

    protected override void StopInteraction(Vector2 position)
    {
        if (myAudio)
            myAudio.Stop();

        base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        if (myView != null && CameraManager3D.instance.currentNode != myView)
            CameraManager3D.instance.SetCameraNode(myView, false, false, false);

        base.Interact(position);

        if (myAudio) 
        {
            myAudio.loop = true;
            myInteractAudio.Play(myAudio, 0f);
        }


        Vector3 screenPoint = Camera.main.WorldToScreenPoint((Vector3)transform.position);
        Vector3 direction = (Vector3)(InputProcessor.instance.GetPointerPosition()) - screenPoint;
        if (!rotationIsInverted)
            rotationOnStartInteraction = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
    }
}
