/*
 * Turns a gear by dragging the pointer around its on-screen centre, eases its angle toward the
 * pointer, and passes each frame's angle change down the ChildGears chain through RotateGear,
 * which flips direction per level and scales speed by relative size. On release the angle springs
 * back to zero with growing speed. After DonePlacing, two full turns in one drag, or more than
 * half a turn at release, starts GearPanelPuzzle.FinishPuzzle. The chain then spins on its own for
 * 4.5 seconds before the loop fades and the gear is marked finished. Looping audio volume and
 * pitch follow the per-frame angle change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Playables;

public class FirstGearRotateInteractable : DragInteractable 
{
    [SerializeField]
    protected Vector3 rotationAxis;

    [SerializeField]
    protected Vector3 initialRotation;

    [SerializeField]
    protected Vector3 targetRotation;

    /// <summary>
    /// Pointer angle minus currentAngle, captured in Interact and subtracted from later pointer
    /// angles so a drag starts from the gear's current angle instead of jumping to the pointer.
    /// </summary>
    [SerializeField]
    protected float rotationOnStartInteraction = 0;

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

    private float offset = 0f;

    protected float goalAngle;
    protected float currentAngle;

    private Vector3 position;

    private float lastGoalAngle;

    public List<Gear> ChildGears;
    public bool FirstGear;

    public bool Invert;

    public float Tolerance;
    public float Rotation;

    /// <summary>
    /// Angle from the previous frame, the reference for the per-frame delta sent to RotateGear and
    /// added to rotationSinceStart.
    /// </summary>
    private float lastFrameRotation = 0;

    private bool set;

    public bool completed = false;

    [SerializeField]
    private float goalRotateAmount;

    public float rotateAmount;

    [SerializeField]
    private bool sameSize;

    [SerializeField]
    Transform door;

    [SerializeField]
    GearDisplaceInteractable first;
    [SerializeField]
    GearDisplaceInteractable second;

    [SerializeField]
    private float myRelativeSize;

    /// <summary>
    /// Euler angles accumulated by RotateGear; each call replaces the transform's whole local
    /// rotation with them.
    /// </summary>
    Vector3 totalRotation;

    protected override void Awake()
    {
        base.Awake();
    }

    private bool placed;

    private bool keepRotating;
    private bool done;

    private float direction;

    float doorValue = 1;
    /// <summary>
    /// Signed degrees turned during the current drag after placing; reset on release unless that
    /// release finishes the puzzle.
    /// </summary>
    private float rotationSinceStart;
    private float lastCurrentAngle;

    AudioSource myAudio;
    [SerializeField]
    SimpleAudioEvent addedGearsAudio;
    [SerializeField]
    SimpleAudioEvent gearsAudio;

    /// <summary>
    /// Degrees per frame of the spring-back after release; grows by 12 per second and resets on a
    /// new drag or on reaching zero.
    /// </summary>
    private float rotateBackSpeed;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();
        // Projects the Euler angles onto rotationAxis and rebuilds the rotation about that single
        // axis, so current and goal angles start equal.
        currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
    }

    protected override void Update()
    {
        base.Update();
        // After completion the chain keeps spinning at 100 degrees per second, skipping input,
        // until WaitVoodo clears keepRotating.
        if (keepRotating)
        {
            RotateGear(new Vector3(0, 0, 100 * direction), Invert? 1 : 0);
            return;
        }

        if (IsFinished || !canBeInteractedWith) return;
        if (lastPosition != Vector2.zero && IsInteracting)
        {
            var pivot = Camera.main.WorldToScreenPoint(transform.position);

            Vector3 screenSpace = (Vector3)InputProcessor.instance.GetPointerPosition() - pivot;

            lastGoalAngle = goalAngle;
            if (!rotationIsInverted)
            {
                goalAngle = Mathf.Atan2(screenSpace.y, screenSpace.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(screenSpace.y, screenSpace.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
             

            if (!freeRotation)
            {
                // Unwraps Atan2's jump at ±180: lastGoalAngle 170 and a new reading of -175 differ
                // by 345, Round(345/360) is 1, so goalAngle becomes 185 and stays continuous.
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180)
                {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }

        }

        if (IsInteracting)
        {
            // Far from the goal the angle moves at a capped 240 degrees per second and near it
            // eases in; (x + 360) % 360 folds the result into 0 to 360.
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime) + 360) % 360;
            else
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 20 * Time.deltaTime) + 360) % 360;
        }
        else
        {
            // Released: the angle falls toward zero ever faster; dropping below zero stops the
            // audio, clamps to zero and resets the speed, and goalAngle follows the angle.
            if (currentAngle > 0 && !IsInteracting)
            {
                rotateBackSpeed += 12 * Time.deltaTime;
                currentAngle -= rotateBackSpeed;
                if (currentAngle < 0)
                {
                    myAudio.Stop();
                    rotateBackSpeed = 0;
                    currentAngle = 0;
                }
                goalAngle = currentAngle;
            }
        }

        // Volume eases toward the frame's angular change divided by 10 at rate 8 per second; pitch
        // uses the same ratio minus volume, held between 0.8 and 1.25.
        myAudio.volume += ((Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10 - myAudio.volume) * Time.deltaTime) * 8;
        myAudio.pitch = Mathf.Clamp(Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10 - myAudio.volume, 0.8f, 1.25f);

        lastCurrentAngle = currentAngle;

        float current = currentAngle;

        // current takes the sign of lastFrameRotation, with a zero lastFrameRotation counting as
        // positive.
        if (Mathf.Sign(lastFrameRotation) != Mathf.Sign(current))
            current *= -1;

        // Dividing by deltaTime makes a velocity that RotateGear multiplies back by deltaTime, so
        // the chain turns by DeltaAngle(current, last): going from 20 to 30 degrees gives -10
        // before the size and direction factors.
        if (lastFrameRotation != current)
            RotateGear(new Vector3(0, 0, Mathf.DeltaAngle(current, lastFrameRotation) / Time.deltaTime), Invert? 1 : 0);

        if (placed && IsInteracting)
        {
            rotationSinceStart += Mathf.DeltaAngle(lastFrameRotation, current);

            // 720 degrees is two full turns within one drag; direction takes the sign of
            // currentAngle minus the previous frame's angle.
            if (Mathf.Abs(rotationSinceStart) > 720 && !done)
            {
                done = true;
                keepRotating = true;
                StartCoroutine(FindObjectOfType<GearPanelPuzzle>().FinishPuzzle());
                direction = -Mathf.Sign(Mathf.DeltaAngle(currentAngle, lastFrameRotation));
                StartCoroutine(WaitVoodo());
            }
        }

        lastFrameRotation = current;
    }

    public void RotateGear(Vector3 rotation, int iteration, float relativeSize = 1)
    {
        // The last factor is +1 when iteration plus Invert is even and -1 when odd, so each level
        // turns opposite to the one above. Update passes Invert as the iteration, giving (Invert +
        // Invert) % 2 = 0, so those calls use +1. A parent of size 2 drives a size-1 gear twice as
        // fast.
        totalRotation += rotation * (relativeSize / myRelativeSize) * Time.deltaTime * (-(((iteration + (Invert? 1 : 0)) % 2) * 2 - 1));
        transform.localEulerAngles = totalRotation;

        foreach (Gear child in ChildGears)
        {
            // Each child gets the next iteration and this gear's size as its relativeSize.
            child.RotateGear(rotation, iteration + 1, myRelativeSize);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        // The interaction is reported as not finished on each release.
        CompleteInteractable(false, this);

        // At release more than 180 degrees in this drag is enough, compared with 720 while
        // dragging.
        if (placed && Mathf.Abs(rotationSinceStart) > 180 && !done)
        {
            done = true;
            keepRotating = true;
            StartCoroutine(FindObjectOfType<GearPanelPuzzle>().FinishPuzzle());
            direction = -Mathf.Sign(rotationSinceStart);
            StartCoroutine(WaitVoodo());
        }
        else
        {
            rotationSinceStart = 0;
        }


    }

    protected override void Interact(Vector2 position)
    {
        // Once placed, the added-gears sound is used; volume starts at zero and Update raises it
        // with the rotation speed.
        if (placed)
            addedGearsAudio.Play(myAudio, 0);
        else
            gearsAudio.Play(myAudio, 0);
        myAudio.volume = 0;
        myAudio.loop = true;

        base.Interact(position);
        rotateBackSpeed = 0;
        var pivot = Camera.main.WorldToScreenPoint(transform.position);

        Vector3 screenSpace = (Vector3)InputProcessor.instance.GetPointerPosition() - pivot;
        if (!rotationIsInverted)
        {
            // Makes the first goalAngle equal currentAngle: with the pointer at 90 degrees and
            // currentAngle 30 this stores 60, and 90 - 60 gives back 30.
            rotationOnStartInteraction = Mathf.Atan2(screenSpace.y, screenSpace.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(screenSpace.y, screenSpace.x) * Mathf.Rad2Deg - currentAngle;
        }
    }

    public void DonePlacing()
    {
        // Both completion checks, in Update and in StopInteraction, need this flag.
        placed = true;
    }

    IEnumerator WaitVoodo()
    {
        // 4.5 seconds of auto-spin, then a 0.5 second fade; IsFinished then makes Update ignore
        // input.
        yield return new WaitForSeconds(4.5f);
        myAudio.DOFade(0, 0.5f);
        IsFinished = true;
        keepRotating = false;
    }
}
