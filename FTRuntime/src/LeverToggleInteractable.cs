using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// A interactable that can be rotated around an axis
/// </summary>
public class LeverToggleInteractable : DragInteractable
{
  //Rotation Values    ---------   
  [SerializeField] protected Vector3 rotationAxis; //chooses which local axis you rotate around (0,0,1) for z-axis
  [SerializeField] protected Vector3 initialRotation; //sets the initial rotation of the screen
  [SerializeField] protected Vector3 targetRotation; //sets the rotation the DragInteractable should locate at for it to be considered completed

  //helper values
  [SerializeField] protected float rotationOnStartInteraction; //the difference in angle between the object and click location on interaction start
  [SerializeField] protected Vector3 centrePoint; //the rotation point on screen

  [SerializeField] protected Vector3 minimalRotation; //the minimal rotation for the edges
  [SerializeField] protected Vector3 maximumRotation; //the maximal rotation for the edges
  [SerializeField] bool rotationIsInverted; //if the rotation is inverted
  [SerializeField] bool freeRotation = false; //if the rotation has no limit

  float offset; //the middle between min and max rotation

  protected float goalAngle; //the target angle the screens wants to lerp to
  protected float currentAngle;
  Vector3 position;


  float lastGoalAngle;

  public bool isActive;

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void Start()
  {
    base.Start();
    //set initial rotation
    transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(initialRotation, rotationAxis), rotationAxis);

    currentAngle = goalAngle = Vector3.Dot(initialRotation, rotationAxis);
  }

  protected override void Update()
  {
    base.Update();
    if (IsFinished)
      return; //ignore if puzzle is finished

    if (lastPosition != Vector2.zero && IsInteracting)
    {
      //determine the goal Angle by checked the angle from the current screen position relative to screen position

      Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
      Vector3 direction = (Vector2)InputProcessor.instance.GetPointerPosition() - (Vector2)screenPoint;

      lastGoalAngle = goalAngle;

      if (!rotationIsInverted)
        goalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
      else
        goalAngle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;


      if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
      {
        goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
      }
    }

    //rotate towards goalAngle with a max degrees per second that is higher if you are further away from the target

    if (!freeRotation)
    {
    if(Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
      currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5 , 5);
    else
      currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
    }
    else
    {
      if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
        currentAngle = ((Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime)) + 360) % 360;
      else
        currentAngle = ((Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime)) + 360) % 360;
    }
    if (!freeRotation)
    {
      if(Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
        currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
      else
        currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
    }
    transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
  }

  protected override void StopInteraction(Vector2 position)
  {
    base.StopInteraction(position);

    //determine whether puzzle is complete
    if (currentAngle < 0)
    {
      isActive = true;
      goalAngle = -50;
    }
    else
    {
      isActive = false;
      goalAngle = 50;
    }

    CompleteInteractable(false, this);
  }

  protected override void Interact(Vector2 position)
  {
    base.Interact(position);

    //determine the rotation value that is the starting angle of the current mouse position relative to the object
    Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
    Vector3 direction = (Vector2)InputProcessor.instance.GetPointerPosition() - (Vector2)screenPoint;
    if (!rotationIsInverted)
      rotationOnStartInteraction = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
    else
      rotationOnStartInteraction = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - currentAngle;
  }
}
