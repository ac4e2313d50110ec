/*
 * Implements a drag-to-rotate control about a single axis. While the object is dragged, the
 * pointer's screen angle around a point just right of the object sets a goal angle. Each frame the
 * current angle chases that goal, is clamped to limits and is applied as local rotation. Interact
 * stores the pointer-to-rotation offset so grabbing does not jerk the object. Without
 * freeRotation, it completes and snaps once it comes within 4 degrees of the target. Audio volume
 * follows how fast the object turns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToothKeyRotateInteractable : DragInteractable
{
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] private bool rotationIsInverted;
    [SerializeField] private bool freeRotation;


    private float offset = 0;
    protected float goalAngle;

    protected float currentAngle;
    private Vector3 position;
    private float lastGoalAngle;

    private AudioSource myAudio;
    private float lastCurrentAngle;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Projects the Euler angles onto rotationAxis to get one scalar angle. For example, axis
        // (0,0,1) with euler (0,0,30) gives 30.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        myAudio = GetComponent<AudioSource>();
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished) return;

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            // The pivot is the world position shifted 0.1 units right, converted to screen pixels
            // to match the pointer.
            Vector3 center = Camera.main.WorldToScreenPoint((transform.position) + 0.1f * Vector3.right);

            Vector3 direction = (Vector3)InputProcessor.instance.GetPointerPosition() - center;

            lastGoalAngle = goalAngle;

            if (rotationIsInverted == false)
            {
                goalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }

            // Atan2 wraps at ±180, so whole turns are added to keep the goal continuous. Example:
            // last 170, new -175 gives a difference of 345, round(345/360)=1, so the goal becomes
            // 185.
            if(freeRotation == false && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
            {
                goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360f) * 360;
            }
            
        }

        if (freeRotation == false)
        {
            // Both branches move at most 5 degrees per frame, regardless of frame time.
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
            // Far from the goal it turns at 240 degrees per second, and within 10 degrees it eases
            // in. The result is wrapped into 0..360.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240f * Time.deltaTime) + 360) % 360;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30f * Time.deltaTime) + 360) % 360;
            }
        }

        if(freeRotation == false)
        {
            // Limits are the projections of the min and max vectors onto the axis. The order check
            // lets either one be the larger.
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            }
            else
            {
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
            }
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // Both angles are wrapped into 0..360 and must differ by less than 4 degrees. Example:
        // target 90 and current 92 gives 2, which completes.
        if (freeRotation == false && (currentAngle+360) % 360 - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 < 4 && (currentAngle + 360) % 360 - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 > -4)
        {
            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            CompleteInteractable(true,this);
        }

        // Volume becomes this frame's angle change divided by 10, so 3 degrees gives 0.3. Unity
        // limits volume to 0..1.
        myAudio.volume += (Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle))/ 10f) - myAudio.volume;
        lastCurrentAngle = currentAngle;
    }

    protected override void StopInteraction(Vector2 position)
    {
        myAudio.Stop();
        base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        myInteractAudio.Play(myAudio);

        Vector3 center = Camera.main.WorldToScreenPoint((transform.position) + 0.1f * Vector3.right);

        Vector3 direction = (Vector3)InputProcessor.instance.GetPointerPosition() - center;

        if (rotationIsInverted == false)
        {
            // Pointer angle minus current angle makes Update's first goal equal currentAngle, so
            // grabbing does not turn the key.
            rotationOnStartInteraction = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
        }
    }
}
