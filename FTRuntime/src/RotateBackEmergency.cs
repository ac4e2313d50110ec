/*
 * A drag handle that turns about rotationAxis between 0 and 90 degrees. Vertical pointer movement
 * sets a goal angle, the current angle chases that goal each frame, and on release the handle
 * springs back to 0 with growing speed. Reaching exactly 90 reports a finished completion and
 * stops the rotation logic. Looping audio plays while dragging, with its volume following how fast
 * the angle changes.
 */
using UnityEngine;

public class RotateBackEmergency : DragInteractable
{
    [SerializeField] 
    protected Vector3 rotationAxis;
    
    [SerializeField] 
    protected Vector3 initialRotation;
    
    [SerializeField] 
    protected Vector3 targetRotation;

    [JSONParse]
    protected float CurrentAngle { get { return currentAngle; } set { currentAngle = value; } }

    [SerializeField] 
    protected float rotationOnStartInteraction;
    
    [SerializeField]
    protected Vector3 centrePoint;
    [SerializeField] 
    protected Vector3 minimalRotation;
    [SerializeField]
    protected Vector3 maximumRotation;

    [SerializeField]
    private bool rotationIsInverted;

    [SerializeField]
    private bool freeRotation;

    private float offset;
   
    protected float goalAngle;
    
    private float currentAngle;
    
    private Vector3 position;

    private float lastGoalAngle;

    private float rotateBackSpeed;

    private float lastCurrentAngle;

    private AudioSource myAudio;
    protected override void Awake()
    { 
        base.Awake();
    }


    protected override void Start()
    {
        base.Start();
        
        // The dot product picks the local euler angle along the axis, for example the x angle for
        // (1, 0, 0), and the rotation is then rebuilt around that axis alone.
        CurrentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);

        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        myAudio = gameObject.GetComponent<AudioSource>();
    }

    protected override void Update()
    {
        base.Update();
        
        if (IsFinished)
            return; 
        

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            // A vertical delta of -40 adds 20 degrees to the goal, and the clamp keeps the goal
            // within the 0 to 90 range.
            goalAngle -= InputProcessor.instance.GetDeltaPosition().y / 2;
            goalAngle = Mathf.Clamp(goalAngle, 0, 90);
        }

        if (CurrentAngle > 0 && !IsInteracting)
        {
            // The spring speed grows by 30 × deltaTime each frame, which is 0.5 per frame at 60
            // fps, so a release from 90 returns to 0 in about 19 frames. The goal follows the
            // angle so the smoothing below does not pull it back.
            rotateBackSpeed += 30 * Time.deltaTime;
            CurrentAngle -= rotateBackSpeed; 
		   
            if (CurrentAngle < 0)
            {
                rotateBackSpeed = 0;
                CurrentAngle = 0;
            }

            goalAngle = CurrentAngle;
        }
	   
        float newAngle;
        // Gaps over 10 degrees close at a steady 720 degrees per second, while smaller gaps ease
        // in with a factor of 30 × deltaTime, which is 0.5 at 60 fps.
        if (Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle)) > 10)
        {
            newAngle = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 720 * Time.deltaTime);
        }
        else
        {
            newAngle = Mathf.LerpAngle(CurrentAngle, goalAngle, 30 * Time.deltaTime);
        }

        // The angle helpers may return an equivalent value a full turn away, so shifting by 360
        // brings it back within 30 degrees of the current angle before clamping.
        if (Mathf.Abs(newAngle - CurrentAngle) > 30)
        {
            if (newAngle < CurrentAngle)
            {
                while (newAngle + 30 < CurrentAngle)
                {
                    newAngle += 360;
                }
            }
            else
            {
                while (newAngle - 30 > CurrentAngle)
                {
                    newAngle -= 360;
                }
            }
        }
	   
        CurrentAngle = newAngle;
        CurrentAngle = Mathf.Clamp(CurrentAngle, 0, 90);
	   
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);
        
        if (!IsFinished)
        {
            // Adding the difference sets the volume to the angle change per frame divided by 5, so
            // a 5-degree step gives a volume of 1.
            myAudio.volume +=
                Mathf.Abs(lastCurrentAngle - currentAngle) / 5 - myAudio.volume;
        }

        lastCurrentAngle = currentAngle;
        
        if (CurrentAngle == 90)
        {
            myAudio.Stop();
            CompleteInteractable(true, this);
            IsFinished = true;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        myAudio.Stop();
        base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // Clearing the spring speed makes the next release spring back from rest.
        rotateBackSpeed = 0;
        
        var screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        var offset = (Vector3)InputProcessor.instance.GetPointerPosition() - screenPoint;
        
        if (!rotationIsInverted)
        {
            // Stores the pointer's angle around the object's screen position minus the current
            // angle, with the pointer angle negated when rotationIsInverted is set.
            rotationOnStartInteraction = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg -
                                         CurrentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg -
                                         CurrentAngle ;
        }

        if (!IsFinished)
        {
            myAudio.loop = true;
            myInteractAudio.Play(myAudio);
        }
    }
}
