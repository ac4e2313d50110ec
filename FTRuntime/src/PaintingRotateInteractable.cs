/*
 * Turns an object about rotationAxis to follow the pointer's angle around the object's screen
 * position, and completes once it lands within 4 degrees of the target. Interact records the
 * pointer angle relative to the current angle. Update turns each new pointer angle into goalAngle,
 * eases currentAngle toward it and clamps it to a range unless freeRotation is set.
 * StopInteraction pushes the goal to ±30. The Vector3 settings become scalar angles through a dot
 * product with rotationAxis.
 */
using UnityEngine;

public class PaintingRotateInteractable : DragInteractable{
  [SerializeField] protected Vector3 rotationAxis;
  /// <summary>
  /// With axis (0,0,1) and initialRotation (0,0,45), the dot product is 45, so the object starts at
  /// 45 degrees.
  /// </summary>
  [SerializeField] protected Vector3 initialRotation;
  [SerializeField] protected Vector3 targetRotation;
  /// <summary>
  /// Pointer angle minus currentAngle at grab time, so goalAngle equals currentAngle when dragging
  /// starts and the object doesn't jump.
  /// </summary>
  [SerializeField] protected float rotationOnStartInteraction;
  [SerializeField] protected Vector3 centrePoint;
  [SerializeField] protected Vector3 minimalRotation;
  [SerializeField] protected Vector3 maximumRotation;
  [SerializeField] private bool rotationIsInverted;
  [SerializeField] private bool freeRotation;

  private float offset;
  protected float goalAngle;
  protected float currentAngle;

  private Vector3 position;

  private float lastGoalAngle;
  private AudioSource myAudio;
  [SerializeField] private Vector3 pivotOffset;
  private bool done;
  
  protected override void Awake(){
    base.Awake();
  }

  protected override void Start(){
    myAudio = GetComponent<AudioSource>();
    base.Start();
    
      transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(initialRotation, rotationAxis), rotationAxis);
      currentAngle = goalAngle = Vector3.Dot(initialRotation, rotationAxis);
    }

  protected override void Update(){
    base.Update();

    if(IsFinished) return;

    if(!canBeInteractedWith) return;
    
    // The goal is updated only while dragging; otherwise the code below keeps easing toward the
    // last goal.
    if(lastPosition != Vector2.zero && IsInteracting){
      Vector3 centrePosition = Camera.main.WorldToScreenPoint(transform.position) + pivotOffset;
      Vector3 vectorFromCenter = (Vector3)InputProcessor.instance.GetPointerPosition() - centrePosition;

      lastGoalAngle = goalAngle;
      
      if (!rotationIsInverted)
      {
          goalAngle = Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
      }
      else
      {
          goalAngle = -Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
      }

      // Keeps the goal continuous when atan2 wraps across ±180: going from 170 to -175 gives a
      // difference of 345, rounding adds 360, and the goal becomes 185.
      if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
      {
          goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
      }
        
        
    }
    float lastAngle = currentAngle;
    if (!freeRotation)
    {
        // Outside free rotation, the angle approaches the goal by at most 5 degrees per frame.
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
        // Free rotation moves at 240 degrees per second when more than 10 degrees off, blends the
        // rest, and keeps the result in 0..360.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
        {
            currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime) + 360f) % 360f;
        }
        else
        {
            currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360f) % 360f;
        }
    }

    if (!freeRotation)
    {
        // The two limits are compared so the clamp works whichever one projects larger.
        if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
        {
            currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
        }
        else
        {
            currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
        }
    }

    if (myAudio && !done)
    {
        // Volume eases toward the per-frame angle change times 500*deltaTime at a rate of 16 per
        // second, so it follows turning speed and fades when still.
        myAudio.volume = Mathf.Clamp01(myAudio.volume + ((Mathf.Abs(lastAngle - currentAngle) * (500 * Time.deltaTime)) - myAudio.volume) * Time.deltaTime * 16);
    }
    transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    
    // Adding 360 and taking the modulo maps both angles into 0..360 for values above -360. Within
    // 4 degrees, the object snaps to the target, and done makes completion run once.
    if(!freeRotation && (currentAngle+360) % 360 - ((Vector3.Dot(targetRotation, rotationAxis)+360) % 360) < 4 
       && (currentAngle+360) % 360 - ((Vector3.Dot(targetRotation, rotationAxis)+360) % 360) > -4 && !done){
      transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
      done = true;

      if(myInteractAudio != null && GetComponent<AudioSource>() != null)
      {
          myAudio.Stop();
      }

      CompleteInteractable(true,this);
    }
  }

  /// <summary>
  /// On release, the goal becomes -30 or 30 depending on the sign of currentAngle, and Update keeps
  /// turning toward it.
  /// </summary>
  protected override void StopInteraction(Vector2 position)
  {
      base.StopInteraction(position);
      if (currentAngle < 0)
      {
          goalAngle = -30;
      }
      else
      {
          goalAngle = 30;
      }

      if (myAudio != null)
      {
          myAudio.Stop();
      }
  }

  /// <summary>
  /// The grab angle is recorded even when interaction is disabled; only the audio depends on
  /// canBeInteractedWith.
  /// </summary>
  protected override void Interact(Vector2 position){
    base.Interact(position);

    Vector3 centerPosition = Camera.main.WorldToScreenPoint(transform.position) + pivotOffset;
    Vector3 vectorFromCenter = (Vector3)InputProcessor.instance.GetPointerPosition() - centerPosition;

    if (!rotationIsInverted)
    {
        rotationOnStartInteraction = Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - currentAngle;
    }
    else
    {
        rotationOnStartInteraction = -Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - currentAngle;
    }

    if(canBeInteractedWith){
      
      
      if(myAudio != null && myInteractAudio != null)
      {
          myInteractAudio.Play(myAudio);
      }
    }
    }
}
