/*
 * Turns this piece about one axis from vertical drag input and eases it toward a clamped goal
 * angle each frame. The same angle also drives a small positional offset and the turning sound's
 * volume and pitch. Interact moves the camera to the piece's view, starts the looped sound and
 * records a start angle. Update marks the step complete once the eased angle passes -719 degrees,
 * and StopInteraction silences the sound.
 */
using UnityEngine;

public class ChessRotateInteractable : DragInteractable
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

    [SerializeField]
    CameraNode myView;

    private float offset;

    [SerializeField]
    private int direction = 1;

    protected float goalAngle, currentAngle;

    private Vector3 position;

    private float lastGoalAngle;
    private Vector3 startDriverPosition;

    private float lastCurrentAngle;

    private AudioSource myAudio;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Projecting the Euler angles onto the axis turns the existing rotation into one angle;
        // for example, eulers (0,90,0) with axis (0,1,0) give 90.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        startDriverPosition = transform.localPosition;
        myAudio = GetComponent<AudioSource>();
    }
    protected override void Update()
    {
        base.Update();

        if (IsFinished) return;

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            // Vertical pointer movement adds to the angle one degree per unit of delta, and the
            // sign of direction sets which way the drag turns the piece.
            goalAngle += InputProcessor.instance.GetDeltaPosition().y *  direction;
        }

        // Only the part of each limit vector along the axis counts as that limit.
        goalAngle = Mathf.Clamp(goalAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));

        // Each frame closes 8×deltaTime of the gap to the goal, so at 60 fps the gap shrinks by
        // about 13%.
        currentAngle += (goalAngle - currentAngle) * Time.deltaTime * 8f;

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);


        // An angle of -720 gives an offset of 0.0072 along local up.
        transform.localPosition = startDriverPosition - Vector3.up * currentAngle / 100000f;


        // Easing only approaches the goal, so this fires only if the lower clamp limit lets
        // goalAngle go below -719.
        if (currentAngle  < -719)
        {
            GetComponent<Collider>().enabled = false;
            CompleteInteractable(true, this);
            if (myView != null)
            {
                myView.ReactivateCollider = false;
            }
        }

        if (myAudio)
        {
            // A change of 1 degree in a 0.016 s frame gives a volume of 0.16.
            myAudio.volume = Mathf.Clamp01(Mathf.Abs(lastCurrentAngle - currentAngle) * 10f * Time.deltaTime);
            myAudio.pitch = Mathf.Clamp(Mathf.Abs(lastCurrentAngle - currentAngle) * 10f * Time.deltaTime, 0.9f, 1.1f);
        }

        lastCurrentAngle = currentAngle;
    }
    protected override void StopInteraction(Vector2 position)
    {
        if (myAudio)
        {
            myAudio.Stop();
        }

        base.StopInteraction(position);
    }
    protected override void Interact(Vector2 position)
    {
        if (myView != null && CameraManager3D.instance.currentNode != myView)
        {
            CameraManager3D.instance.SetCameraNode(myView, false, false, false);
        }

        base.Interact(position);

        if (myAudio)
        {
            myAudio.loop = true;
            myInteractAudio.Play(myAudio, 0);
        }



        Vector3 objectCenterPosition = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 relativeTouchPosition = (Vector3)InputProcessor.instance.GetPointerPosition() - objectCenterPosition;

        if (!rotationIsInverted)
        {
            // Pointer angle around the piece's screen centre, minus the current angle; a pointer
            // straight right of centre at currentAngle 30 gives -30.
            rotationOnStartInteraction = Mathf.Atan2(relativeTouchPosition.y, relativeTouchPosition.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(relativeTouchPosition.y, relativeTouchPosition.x) * Mathf.Rad2Deg - currentAngle;
        }

    }
}
