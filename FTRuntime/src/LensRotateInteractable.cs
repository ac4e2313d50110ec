/*
 * Rotates an object about rotationAxis by dragging the pointer around the object's centre on
 * screen, and turns the portal pieces a quarter as far. Interact records the offset between the
 * pointer angle and the current angle so grabbing causes no jump. Update turns pointer motion into
 * goalAngle and moves currentAngle toward it. Reaching exactly 180 degrees ends the interaction
 * and enables the lens pickup. StopInteraction reports an unfinished completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class LensRotateInteractable : DragInteractable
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
    float offset;
    protected float goalAngle;
    protected float currentAngle;
    Vector3 position;

    float lastGoalAngle;

    [SerializeField]
    List<Transform> portalPieces;
    [SerializeField]
    PickUpInteractable lens;
    [SerializeField]
    AudioSource myAudio;

    float lastCurrentAngle;
    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void Start()
    {
        base.Start();

        // Reads the start angle by projecting the Euler angles onto the axis; with z at 30 and
        // axis (0,0,1) this gives 30.
        goalAngle = currentAngle = Vector3.Dot(transform.localRotation.eulerAngles,rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        myAudio = GetComponent<AudioSource>();
    }
    protected override void Update()
    {
        base.Update();

        if (IsFinished || !canBeInteractedWith)
        {
            return;
        }
        if (lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 center = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 delta = (Vector3)InputProcessor.instance.GetPointerPosition() - center;

            lastGoalAngle = goalAngle;
            if (!rotationIsInverted)
            {
                goalAngle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }

            // Unwraps the atan2 jump at ±180 so a limited drag goes on smoothly: from 170 to -175
            // the difference is 345, Round(345/360) = 1, so the goal becomes 185.
            if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
            {
                goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
            }
        }

        if(!freeRotation)
        {
            // In limited mode the angle moves at most 5 degrees per frame.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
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
                // In free mode it turns at 240 degrees per second when far away, eases when within
                // 10 degrees, and wraps into 0 to 360.
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime) + 360) % 360;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360) % 360;
            }   
        }
        if (!freeRotation)
        {
            // The limits are projected onto the axis and passed to Clamp smaller first, whichever
            // field holds the lower value.
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            }
            else
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle,rotationAxis);

        foreach(Transform t in portalPieces)
        {
            t.localRotation = Quaternion.AngleAxis(currentAngle/4,rotationAxis);
        }
        

        // Completion needs currentAngle to equal 180 exactly, which the clamped 5-degree steps or
        // the limits can reach.
        if (currentAngle == 180)
        {
            canBeInteractedWith = false;

            lens.enabled = true;
            GetComponent<BoxCollider>().enabled = false;

            CompleteInteractable(true, this);


        }

        // The volume works out to the angle change since the last frame divided by 10, so a
        // 5-degree step gives 0.5.
        myAudio.volume = myAudio.volume + Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10 - myAudio.volume;

        lastCurrentAngle = currentAngle;

    }

    protected override void StopInteraction(Vector2 position)
    {
        myAudio.Stop();
        base.StopInteraction(position);
        CompleteInteractable(false, this);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        myInteractAudio.Play(myAudio);
        Vector3 center = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 delta = (Vector3)InputProcessor.instance.GetPointerPosition() - center;
        if (!rotationIsInverted)
        {
            // The stored offset makes the goal equal currentAngle at the moment of the grab.
            rotationOnStartInteraction = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - currentAngle;
        }
    }

    public void UpdatePortalPieces(float rotation)
    {
        foreach (Transform t in portalPieces)
        {
            t.localRotation = Quaternion.AngleAxis(rotation / 4, rotationAxis);
        }
    }
}
