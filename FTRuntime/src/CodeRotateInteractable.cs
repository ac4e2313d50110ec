/*
 * Turns a dial about rotationAxis by horizontal pointer drag and slides a code panel upward in
 * step with the angle. It hides the panel's first child partway through and finishes once the
 * angle drops below -175 degrees. Interact plays the grab sound. Update adds drag movement to
 * goalAngle and moves currentAngle toward it, either in clamped 5-degree steps or, with
 * freeRotation, by angle-aware easing wrapped into 0 to 360. It then places the panel and sets the
 * drag sound volume. CompleteThis jumps straight to the finished state.
 */
using System.Security.Cryptography;
using UnityEngine;

public class CodeRotateInteractable : DragInteractable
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
    private bool rotationIsInverted;
    [SerializeField]
    private bool freeRotation;
    private float offset;
    protected float goalAngle;
    protected float currentAngle;
    private Vector3 position;
    private float lastGoalAngle;

    [SerializeField]
    private Transform codePanel;
    private Vector3 startPosDoor;

    private AudioSource myAudio;
    private bool firstPartGone = false;
    private float lastCurrentAngle;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        currentAngle = goalAngle = Vector3.Dot(this.transform.localRotation.eulerAngles, this.rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(this.currentAngle, this.rotationAxis);
        startPosDoor = codePanel.transform.localPosition;

        myAudio = GetComponent<AudioSource>();
    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
            return;

        if (this.lastPosition != Vector2.zero && IsInteracting)
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(this.transform.position);
            Vector3 offset = InputProcessor.instance.GetPointerPosition() - (Vector2)screenPosition;
            this.lastGoalAngle = this.goalAngle;
            // Five pixels of drag turn the goal one degree, and dragging right lowers it, e.g. 100
            // px right gives -20 degrees.
            goalAngle -= InputProcessor.instance.GetDeltaPosition().x / 5;

            if (!freeRotation)
            {
                if (Mathf.Abs(this.lastGoalAngle - this.goalAngle) > 180f)
                    this.goalAngle = this.goalAngle + Mathf.Round((this.lastGoalAngle - this.goalAngle) / 360f) * 360f;
            }
        }

        // Without freeRotation the angle moves at most 5 degrees per frame and is clamped to the
        // min/max range below.
        if (!freeRotation)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10f)
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            else
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
        }

        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10f)
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240f * Time.deltaTime) + 360f) % 360f;
            else
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30f * Time.deltaTime) + 360f) % 360f;
        }

        if(!freeRotation)
        {
            if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
            else
                currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
        }

        this.transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        // The panel rises in proportion to the negative angle, e.g. -90 degrees lifts it half of
        // 0.3116, about 0.156, and -180 degrees lifts it the full amount.
        codePanel.localPosition = startPosDoor + Vector3.up * currentAngle / -180f * 0.31160408f;

        // Past 77.5% of the travel, i.e. below -139.5 degrees, the first child is hidden;
        // firstPartGone keeps this to once.
        if(currentAngle / -180f > 0.775f && !firstPartGone)
        {
            firstPartGone = true;
            codePanel.GetChild(0).gameObject.SetActive(false);
        }

        // Finishing snaps the panel to its full lift, and IsFinished makes later Updates return
        // early.
        if(currentAngle < -175)
        {
            IsFinished = true;
            CompleteInteractable(true, this);
            codePanel.localPosition = startPosDoor + Vector3.up * 0.31160408f;
        }

        // This sets the volume straight to the angular change divided by 10, e.g. 3 degrees in one
        // frame gives 0.3.
        myAudio.volume += Mathf.Abs(lastCurrentAngle - currentAngle) / 10 - myAudio.volume;
        lastCurrentAngle = currentAngle;
    }

    protected override void StopInteraction(Vector2 position)
    {
        // Releasing the dial reports it incomplete before the base class ends the interaction.
        this.CompleteInteractable(false, this);
        myAudio.Stop();
        base.StopInteraction(position);

    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        myInteractAudio.Play(myAudio);
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(this.transform.position);
        Vector3 offset = InputProcessor.instance.GetPointerPosition() - (Vector2)screenPosition;
        if (!rotationIsInverted)
            rotationOnStartInteraction = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
    }

    public void CompleteThis()
    {
        // The base position is first taken from the panel's current position, so the full lift is
        // added on top of wherever the panel now is.
        startPosDoor = codePanel.transform.localPosition;

        currentAngle = 180f;
        this.transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        codePanel.localPosition = startPosDoor + Vector3.up * 0.31160408f;
        firstPartGone = true;
        codePanel.GetChild(0).gameObject.SetActive(false);
        IsFinished = true;
    }
}
