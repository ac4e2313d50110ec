/*
 * Turns an object about rotationAxis to follow the pointer's angle around its screen position, and
 * springs it back toward zero when released. Interact stores an offset so the grab does not jump,
 * and Update smooths toward goalAngle, lets the angle run past one full turn, and clamps it to 0
 * to 720. A grabber child slides and stretches in proportion to the angle, and reaching 720
 * completes the interactable and stops all further updates.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;

public class ChessRotateBackInteractable : DragInteractable
{
    [SerializeField] private float targetRotationHinge;
    
    [SerializeField] protected Vector3 rotationAxis;
    
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;

    [SerializeField] protected float rotationOnStartInteraction;
    
    [SerializeField] protected Vector3 centrePoint;

    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;

    [SerializeField] private bool rotationIsInverted;
    [SerializeField] private bool freeRotation;

    private float offset;
    protected float goalAngle;

    private float currentAngle;

    [JSONParse]
    protected float CurrentAngle
    {
        get
        {
            return currentAngle;
        }
        set
        {
            currentAngle = value;
        }
    }
    
    private Vector3 position;

    private float lastGoalAngle;

    private float rotateBackSpeed = 0;

    [SerializeField] private Transform grabber;

    float distance = 0.03918771f;
    float startDistance = -0.008016284f;

    #region unityEventFunctions

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Example: with rotationAxis (0,0,1) and a starting local Z of 30 degrees, both angles
        // start at 30.
        CurrentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);

        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();
        
        if (IsFinished)
        {
            return;
        }

        // atan2 gives the pointer's direction from the object in the range -180 to 180 degrees;
        // subtracting the offset stored in Interact makes the goal equal the current angle at the
        // moment of the grab.
        if (lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 vector = (Vector3)InputProcessor.instance.GetPointerPosition() - screenPos;

            lastGoalAngle = goalAngle;
            
            if (!rotationIsInverted)
            {
                goalAngle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
        }

        // The return speed grows by 12 per second but is subtracted once per frame, so the return
        // speeds up over time; at 60 fps it rises 0.2 per frame and the first ten frames turn back
        // 11 degrees.
        if (CurrentAngle > 0 && !IsInteracting)
        {
            
            rotateBackSpeed += 12 * Time.deltaTime;

            CurrentAngle -= rotateBackSpeed;

            if (CurrentAngle < 0)
            {
                rotateBackSpeed = 0;
                CurrentAngle = 0;
            }
            
            goalAngle = CurrentAngle;
        }

        float progress = -1f;
        
        // Gaps over 10 degrees close at a steady 500 degrees per second, and smaller gaps ease in
        // with a frame-scaled lerp.
        if (Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle)) > 10f)
        {
            progress = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 500f * Time.deltaTime);
        }
        else
        {
            progress = Mathf.LerpAngle(CurrentAngle, goalAngle, 30 * Time.deltaTime);
        }

        // MoveTowardsAngle and LerpAngle can return a value a whole turn away from an angle above
        // 360; shifting by 360 until it is within 30 degrees keeps the angle counting up. Example:
        // 370 with a result of 12 becomes 372.
        if (Mathf.Abs(progress - CurrentAngle) > 30f)
        {
            if (progress < CurrentAngle)
            {
                while (progress + 30f < CurrentAngle)
                {
                    progress += 360f;
                }
            }
            else
            {
                while (progress - 30f > CurrentAngle)
                {
                    progress -= 360f;
                }
            }
        }
        
        CurrentAngle = progress;

        CurrentAngle = Mathf.Clamp(CurrentAngle, 0, 720);
    
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        // At 0 degrees the grabber sits at startDistance; at 720 degrees it sits at startDistance
        // minus distance, and its child is three times as wide.
        grabber.transform.localPosition = (startDistance - distance *  currentAngle / 720) * Vector3.right;
        grabber.GetChild(0).localScale = Vector3.one + Vector3.right * currentAngle / 360;
        
        // The clamp makes exactly 720 reachable; IsFinished then makes Update return early from
        // the next frame on.
        if (CurrentAngle == 720)
        {
            CompleteInteractable(true, this);
            IsFinished = true;
        }
    }

    #endregion

    #region ownFunctions

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }
    
    /// <summary>
    /// Resets the return speed and stores the pointer angle minus the current angle. Example: a
    /// pointer at 90 degrees with CurrentAngle 30 stores 60, so moving the pointer to 120 degrees
    /// later gives a goal of 60.
    /// </summary>
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        rotateBackSpeed = 0;
        
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 vector = (Vector3)InputProcessor.instance.GetPointerPosition() - screenPos;

        if (!rotationIsInverted)
        {
            rotationOnStartInteraction = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - CurrentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - CurrentAngle;
        }
    }
    #endregion
}
