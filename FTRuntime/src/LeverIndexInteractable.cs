using UnityEngine;

/// <summary>
/// A interactable that can be rotated around an axis
/// </summary>
public class LeverIndexInteractable : DragInteractable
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
  [SerializeField] bool freeRotation = false; //if the rotation has no limit
  [SerializeField] bool rotationIsInverted; //if the rotation is inverted
  [SerializeField] private int amountOptions;
  [SerializeField] public int targetIndex;
  public bool isCorrect;
  public float currentIndex;
  private int lastIndex;

  float offset; //the middle between min and max rotation

  protected float goalAngle; //the target angle the screens wants to lerp to
  protected float currentAngle;
  Vector3 position;
  float lerpValue = 0.5f;

  [SerializeField] Transform pump;

  float lastGoalAngle;

  Vector3 startPumpPosition;

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void Start()
  {
    base.Start();

    currentAngle = goalAngle = lastGoalAngle = Vector3.Dot(initialRotation, rotationAxis);
    startPumpPosition = pump.localPosition;
    if (onInteractableComplete != null) onInteractableComplete(false, this);
  }

  protected override void Update()
  {
    base.Update();
    if (IsFinished)
      return; //ignore if puzzle is finished

    if (IsInteracting && lastPosition != Vector2.zero && canBeInteractedWith)
    {
      //determine the goal Angle by checked the angle from the current screen position relative to screen position

      Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
      Vector3 direction = (Vector2)InputProcessor.instance.GetPointerPosition() - (Vector2)screenPoint;

      lastGoalAngle = goalAngle;
      if (!rotationIsInverted)
        goalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
      else
        goalAngle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
    }

    //rotate towards goalAngle with a max degrees per second that is higher if you are further away from the target
    
    if(Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 5)
      currentAngle = Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime);
    else
      currentAngle = Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime);
    currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(minimalRotation, rotationAxis), Vector3.Dot(maximumRotation, rotationAxis));
    transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    if (IsInteracting)
    {
      currentIndex = Mathf.Round(currentAngle - Vector3.Dot(minimalRotation, rotationAxis)) / ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1));
      if (onInteractableComplete != null) onInteractableComplete(false, this);
    }

    lerpValue += (currentIndex / 2 - lerpValue) * 12 * Time.deltaTime;
    pump.transform.localPosition = startPumpPosition - Vector3.up * 0.05240535f * (0.5f - lerpValue);
  }

  protected override void StopInteraction(Vector2 position)
  {
    base.StopInteraction(position);

    //determine whether puzzle is complete
    currentIndex = Mathf.RoundToInt((currentAngle - Vector3.Dot(minimalRotation, rotationAxis)) / ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1)));
    goalAngle = Vector3.Dot(minimalRotation, rotationAxis) + currentIndex * ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1));
    isCorrect = currentIndex == targetIndex;
    if (onInteractableComplete != null) onInteractableComplete(false, this);
    this.lastIndex = (int)currentIndex;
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

  public void SetIndex(int index)
  {
    this.currentIndex = index;
    goalAngle = Vector3.Dot(minimalRotation, rotationAxis) + currentIndex * ((Vector3.Dot(maximumRotation, rotationAxis) - Vector3.Dot(minimalRotation, rotationAxis)) / (amountOptions - 1));
    isCorrect = currentIndex == targetIndex;
    if (onInteractableComplete != null) onInteractableComplete(false, this);
    this.lastIndex = (int)currentIndex;
  }
}
