/*
 * Handle that turns around rotationAxis from vertical pointer drags and, on release, snaps to the
 * nearest quarter turn. It reports the quarter as currentIndex through CompleteInteractable, and
 * the search-light puzzle reads it there. Update moves currentAngle toward goalAngle each frame
 * and sets the turn sound's volume from the angle covered in that frame.
 */
using UnityEngine;

public class SearchLightRotateInteractable : DragInteractable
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

    public int currentIndex;

    // amount added to get to the mouse angle
    float offset;

    // the final target for angle used to animate turning the object
    protected float goalAngle;

    // as the final target will change before completion this will show the current progress
    protected float currentAngle;

    Vector3 position;

    // used for establishing changes to objects with broken angles
    float lastGoalAngle;
    float lastCurrentAngle;

    [SerializeField]
    SimpleAudioEvent telescopeTurn;
    [SerializeField]
    SimpleAudioEvent telescopeSnap;

    AudioSource myAudio;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();
        // The dot with the axis picks that axis's Euler component: for axis (0,0,1) and a z angle
        // of 90, the start angle is 90.
        goalAngle = currentAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        currentIndex = 0;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (IsFinished == true)
            return;
        // The goal changes only during an active drag: 4 pixels of vertical movement give 1
        // degree, and the sign flips when the rotation is inverted.
        if (lastPosition != Vector2.zero && IsInteracting == true)
        {
            Vector3 objectPos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 toObject = (Vector3)InputProcessor.instance.GetPointerPosition() - objectPos;
            lastGoalAngle = goalAngle;
            if(rotationIsInverted == false)
                goalAngle += InputProcessor.instance.GetDeltaPosition().y / 4.0f;
            else
                goalAngle -= InputProcessor.instance.GetDeltaPosition().y / 4.0f;
            if (freeRotation == false)
            {
                // Pulls back any jump of more than 180 degrees by whole turns: a last goal of 10
                // and a new goal of 370 gives Round(-1) × 360, which brings the goal back to 10.
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180)
                {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }
        }

        float newAngle = currentAngle;


        // depending on whether this should have a free rotation or not
        if (freeRotation == false)
        {
            // Without free rotation, the angle moves at most 5 degrees per frame toward the goal,
            // so large jumps turn smoothly.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10.0f)// used for cancelling broken angles
            {
                newAngle += Mathf.Clamp(goalAngle - currentAngle, -5.0f, 5.0f);
            }
            else
                newAngle += Mathf.Clamp(goalAngle - currentAngle, -5.0f, 5.0f);
        }
        else
        {
            // free rotation lerping
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10.0f)
            {
                // With free rotation, large gaps turn at 240 degrees per second and small gaps
                // ease in, and the result is wrapped into the range 0 to 360.
                newAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240.0f * Time.deltaTime) + 360) % 360;
            }
            else
                newAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30.0f * Time.deltaTime) + 360) % 360;
        }

        currentAngle = newAngle;
        // change in actual visual rotation
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        if(myAudio != null)
        {
            // Sets the volume to the degrees moved this frame divided by 10: a 3-degree step gives
            // 0.3, and standing still gives silence.
            myAudio.volume += (Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10 ) - myAudio.volume;
        }

        lastCurrentAngle = currentAngle;
    }

    // overriden method for using this dragInteractable
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        myAudio.loop = false;
        telescopeSnap.Play(myAudio, 0);
        // Snaps to the nearest 90 degrees, for example 178 becomes 180; Update then settles the
        // handle onto that angle.
        goalAngle = Mathf.Round(currentAngle / 90.0f) * 90.0f;
        // Adding 3600 keeps the value positive for angles above -3600, so the modulo yields 0 to
        // 3: -95 gives 3505/90 ≈ 38.9, which rounds to 39, and 39 % 4 is 3.
        currentIndex = Mathf.RoundToInt((currentAngle + 3600) / 90.0f) % 4;
        CompleteInteractable(false, this);
    }
    // overriden method for using this dragInteractable
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        myAudio.loop = true;
        telescopeTurn.Play(myAudio, 0.0f);
        // The volume starts at 0 and rises only as Update sees movement.
        myAudio.volume = 0;

        Vector3 objectPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 toObject = (Vector3)InputProcessor.instance.GetPointerPosition() - objectPos;
        if (rotationIsInverted == false)
            rotationOnStartInteraction = Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(toObject.y, toObject.x) * Mathf.Rad2Deg - currentAngle;
    }
}
