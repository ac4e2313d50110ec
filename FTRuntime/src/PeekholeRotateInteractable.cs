using UnityEngine;
using UnityEngine.EventSystems;

public class PeekholeRotateInteractable : DragInteractable
{


    #region Fields

    #region Protected Fields

    /// <summary>
    /// The axis around which the object is rotating.
    /// </summary>
    [SerializeField] protected Vector3 rotationAxis;

    /// <summary>
    /// The initial rotation vector of this game object.
    /// </summary>
    [SerializeField] protected Vector3 initialRotation;

    /// <summary>
    /// The eular rotation vector that this object will rotate to when starting.
    /// </summary>
    [SerializeField] protected Vector3 targetRotation;

    /// <summary>
    /// The rotation offset of this object.
    /// </summary>
    [SerializeField] protected float rotationOnStartInteraction;

    /// <summary>
    /// The centre point of this object.
    /// </summary>
    [SerializeField] protected Vector3 centrePoint;

    /// <summary>
    /// The minimal rotation that this object can have.
    /// </summary>
    [SerializeField] protected Vector3 minimalRotation;

    /// <summary>
    /// The maximum rotation for this object.
    /// </summary>
    [SerializeField] protected Vector3 maximumRotation;

    /// <summary>
    /// If the rotation is inverted or not.
    /// </summary>
    [SerializeField] private bool rotationIsInverted;

    /// <summary>
    /// Tells if the rotation is free of boundaries or not.
    /// </summary>
    [SerializeField] private bool freeRotation;

    /// <summary>
    /// The sound of this object when snapping in a rotation.
    /// </summary>
    [SerializeField] private SimpleAudioEvent snapSound;
    #endregion

    #endregion

    [SerializeField]
    private PeekholeRotateInteractable beforePointer;
    [SerializeField]
    private PeekholeRotateInteractable afterPointer;
    [SerializeField]
    private int startIndex;
    public int currentIndex;


    #region Functions

    #region Protected Functions

    private float offset;
    /// <summary>
    /// The goal angle that the object will rotate to.
    /// </summary>
    protected float goalAngle;


    /// <summary>
    /// Current rotation angle of this object.
    /// </summary>
    protected float currentAngle;

    /// <summary>
    /// The awake function of this game object.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    private Vector3 position;
    private float lastGoalAngle;
    float currentSmallestDistance;
    float lastDistance;
    BoxCollider beforeCollider;
    BoxCollider afterCollider;
    BoxCollider myCollider;
    AudioSource myAudio;
    AudioSource myOtherAudio;
    /// <summary>
    /// The start function of this game object.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        goalAngle = currentAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        currentIndex = startIndex;

        beforeCollider = beforePointer.GetComponent<BoxCollider>();
        afterCollider = afterPointer.GetComponent<BoxCollider>();
        myCollider = GetComponent<BoxCollider>();

        myAudio = GetComponent<AudioSource>();
        myOtherAudio = GetComponents<AudioSource>()[1];
    }

    float lastCurrentAngle;
    bool hasBonked;
    /// <summary>
    /// The update function of this game object.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (IsFinished == true)
        {
            return;
        }

        float generalCurrentAngleBackup = currentAngle;

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            if (this.name == "PeekHolePointer1") {
                lastDistance = Mathf.Min( beforeCollider.bounds.SqrDistance(transform.position + transform.up * 0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.up * 0.05f));
            }
            if (this.name == "PeekHolePointer2") 
            {
                lastDistance = Mathf.Min( beforeCollider.bounds.SqrDistance(transform.position + transform.right * 0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.right * 0.05f));
            }
            if (this.name == "PeekHolePointer3") {
                lastDistance = Mathf.Min( beforeCollider.bounds.SqrDistance(transform.position + transform.right * -0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.right * -0.05f));
            }

            Vector3 screenCentre = Camera.main.WorldToScreenPoint(transform.position);

            Vector3 pointerPosition = (Vector3)InputProcessor.instance.GetPointerPosition();
            Vector3 pointerOffset = pointerPosition - screenCentre;

            lastGoalAngle = goalAngle;
            if (rotationIsInverted == false)
            {

                goalAngle = Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }


            if (!freeRotation)
            {
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180)
                {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }
        }

        if (!freeRotation)
        {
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
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, (180f * 4f / 3f) * Time.deltaTime) + 360) % 360;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360) % 360;
            }
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        if (this.name == "PeekHolePointer1") {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.up * 0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.up * 0.05f));
        }
        if (this.name == "PeekHolePointer2") 
        {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * 0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.right * 0.05f));
        }
        if (this.name == "PeekHolePointer3") 
        {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * -0.05f), afterCollider.bounds.SqrDistance(transform.position + transform.right * -0.05f));
        }

        if (currentSmallestDistance == 0 && IsInteracting)
        {
            if (!hasBonked)
            {
                snapSound.Play(myOtherAudio);
                myOtherAudio.volume *= 0.5f;
            }
            hasBonked = true;
            currentAngle = generalCurrentAngleBackup;
            transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        }
        else
        {
            hasBonked = false;
        }

        myAudio.volume += (Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10f) - myAudio.volume;

        lastCurrentAngle = currentAngle;
    }

    private float minDistance = 0.1f;    

    /// <summary>
    /// The custom method to self sustain and refresh the drag object after lifting the finger from the screen.
    /// </summary>
    /// <param name="position"></param>
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        myAudio.Stop();

        goalAngle = Mathf.Round(currentAngle / 30) * 30;


        if (snapSound != null && myAudio != null)
        {
            myAudio.loop = false;
            snapSound.Play(myAudio);
        }

        currentIndex = (startIndex + Mathf.RoundToInt((transform.localEulerAngles.z + 3600) / 30)) % 12;
        if (beforePointer.currentIndex == currentIndex || afterPointer.currentIndex == currentIndex)
        {
            if (currentAngle > goalAngle)
            {
                currentIndex++;
            }
            else
            {
                currentIndex--;
            }
            currentIndex = (currentIndex + 12) % 12;
        }

        goalAngle = (currentIndex - startIndex) * 30;

        beforeCollider.size = new Vector3(0.04f, 0.04f, 0.04f);
        afterCollider.size = new Vector3(0.04f, 0.04f, 0.04f);
        CompleteInteractable(false, this);
    }

    /// <summary>
    /// The custom method interalct called to start interacting with this object.
    /// </summary>
    /// <param name="position"></param>
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        myInteractAudio.Play(myAudio);
        myAudio.loop = true;
        myAudio.velocityUpdateMode = AudioVelocityUpdateMode.Auto;

        Vector3 screenCentre = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 pointerPosition = (Vector3)InputProcessor.instance.GetPointerPosition();
        Vector3 pointerOffset = pointerPosition - screenCentre;

        if (rotationIsInverted == false)
        {
            rotationOnStartInteraction = Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg - currentAngle;
        }

        beforeCollider.size = new Vector3(0.022f, 0.022f, 0.022f);
        afterCollider.size = new Vector3(0.022f, 0.022f, 0.022f);
    }


    #endregion

    #endregion


}
