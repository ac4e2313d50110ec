/*
 * Turns a clock hand by dragging around its screen position, and drives a mirrored hand and an
 * hour hand at one twelfth of the angle. Interact stores the offset between the pointer angle and
 * the current angle, so the hand does not jump when a drag begins. Update converts the pointer to
 * a goal angle, keeps that angle continuous across full turns, and eases currentAngle toward it.
 * StopInteraction turns the accumulated angle into index, minute and hour values and then reports
 * completion.
 */
using UnityEngine;

public class ClockRotateInteractable : DragInteractable
{
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] private bool rotationIsInverted = false;
    [SerializeField] private bool freeRotation = false;
    [SerializeField] private int startIndex;
    public int currentIndex;
    float offset;
    protected float goalAngle;
    /// <summary>
    /// This is not wrapped to 0–360, so it can grow past several full turns. The hour hand relies
    /// on that through currentAngle / 12.
    /// </summary>
    protected float currentAngle;
    private Vector3 position;
    float lastGoalAngle;
    float minDistance = 0.1f;
    float currentSmallestDistance;
    float lastDistance;
    AudioSource myAudio;

    [SerializeField] private Transform mirroredRotation;

    [SerializeField] private Transform hour;
    [SerializeField] private Transform mirroredHour;

    public int minuteAmount;
    public int hourAmount;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        currentIndex = startIndex;
        myAudio = GetComponent<AudioSource>();
        // The drag sound loops while the hand turns and is stopped in StopInteraction.
        myAudio.loop = true;
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
        {
            return;
        }

        if (lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 position = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 direction = (Vector3)InputProcessor.instance.GetPointerPosition() - position;
            lastGoalAngle = goalAngle;

            if (!rotationIsInverted)
            {
                goalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }

            // The pitch rises with how far the goal moved this frame and is clamped between 0 and
            // 3.
            myAudio.pitch = Mathf.Clamp(Mathf.Abs(lastGoalAngle - goalAngle) * (20 * Time.deltaTime) * 10, 0, 3);

            if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
            {
                // Shifts the goal by whole turns to stay next to the last goal. For example, a
                // last goal of 175 and a new goal of -178 differ by 353, which rounds to 1 turn,
                // giving 182.
                goalAngle = goalAngle + (Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360);
            }
        }

        if (!freeRotation)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                // Outside free rotation, the hand moves at most 5 degrees per frame toward the
                // goal.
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
                // In free rotation, the hand moves at 240 degrees per second when far from the
                // goal and eases in once within 10 degrees.
                currentAngle = Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime);
            }
            else
            {
                currentAngle = Mathf.LerpAngle(currentAngle, goalAngle, 10 * Time.deltaTime);
            }
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        mirroredRotation.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        hour.localRotation = Quaternion.AngleAxis(currentAngle / 12, rotationAxis);
        mirroredHour.localRotation = Quaternion.AngleAxis(currentAngle / 12, rotationAxis);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        goalAngle = -Mathf.Round(currentAngle / 30) * 30;
        // With startIndex 0 and currentAngle -90: (90 + 3600) / 30 = 123, and 123 % 12 = 3. The
        // 3600 keeps the value positive for up to ten backward turns.
        currentIndex = (startIndex + Mathf.RoundToInt((-currentAngle + 3600) / 30)) % 12;
        goalAngle = -(currentIndex - startIndex) * 30;
        myAudio.pitch = 1;
        myAudio.Stop();

        // A currentAngle of -90 gives (90 + 36000) % 360 / 30 = 3 minute steps. An angle of -450
        // gives floor(1.25) = 1 hour.
        minuteAmount = Mathf.RoundToInt((-currentAngle + 36000) % 360 / 30);
        hourAmount = (Mathf.FloorToInt((-currentAngle / 360)%12) +1200)%12;
        // The final goal snaps to the nearest 30-degree mark of the current angle.
        goalAngle = Mathf.Round(currentAngle / 30) * 30;
        this.CompleteInteractable( false, this);
    }

    public void SetHour(int hourAmount)
    {
        this.hourAmount = hourAmount;
        // Whole turns put the minute hand at twelve and the hour hands at hourAmount × 30 degrees.
        currentAngle = goalAngle = (hourAmount) * 360; ;
        hour.localRotation = Quaternion.AngleAxis(currentAngle / 12, rotationAxis);
        mirroredHour.localRotation = Quaternion.AngleAxis(currentAngle / 12, rotationAxis);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - pos;

        myInteractAudio.Play(myAudio);
        
        if (!rotationIsInverted)
        {
            // Subtracting currentAngle makes Update's first goal equal the current angle, so the
            // hand continues from where it already sits.
            rotationOnStartInteraction = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - currentAngle;
        }
    }
}
