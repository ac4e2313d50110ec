/*
 * A key variant of the same pointer-driven rotation, allowed between 0 and 540 degrees and
 * springing back toward 0 when released above it. As the angle grows, two door transforms slide
 * apart in proportion, and the volume of a looping audio source follows how fast the angle
 * changes. Interact starts the interaction sound and stores the grab offset, while StopInteraction
 * plays the shutting sound. At 540 the interactable completes once, switches to the peekhole sound
 * and collapses both doors.
 */
using UnityEngine;

public class RotateBackKeyInteractable : DragInteractable {
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] bool rotationIsInverted;
    [SerializeField] bool freeRotation;
    float offset;
    protected float goalAngle;
    [JSONParse]
    protected float CurrentAngle { get => currentAngle; set => currentAngle = value; }
    float currentAngle;
    Vector3 position;
    float lastGoalAngle;

    [SerializeField] Transform topDoor;
    [SerializeField] Transform botDoor;
    [SerializeField] AudioSource shutAudio;
    [SerializeField] SimpleAudioEvent shuttingDoor;
    [SerializeField] SimpleAudioEvent openingPeekhole;

    Vector3 startPosBot;
    Vector3 startPosTop;
    float lastCurrentAngle;
    [SerializeField] AudioSource myAudio;

    protected override void Awake() {
        base.Awake();
    }
    protected override void Start() {
        base.Start();
        CurrentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);
        startPosBot = botDoor.localPosition;
        startPosTop = topDoor.localPosition;
        // Replaces any serialized myAudio with this object's own AudioSource. Update and the
        // interaction sounds all use it, so the object needs one.
        myAudio = GetComponent<AudioSource>();
    }
    float rotateBackSpeed;
    protected override void Update() {
        base.Update();
        if (IsFinished) return;
        if (lastPosition != Vector2.zero && IsInteracting) {
            Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - pos;
            lastGoalAngle = goalAngle;
            if (!rotationIsInverted)
                goalAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            else
                goalAngle = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - rotationOnStartInteraction;

        }
        // Spring-back mirrors the other rotate variant but runs downward, and hitting 0 also stops
        // the looping sound.
        if (CurrentAngle > 0 && !IsInteracting) {
            rotateBackSpeed += 30 * Time.deltaTime;
            CurrentAngle -= rotateBackSpeed;
            if (CurrentAngle < 0) {
                rotateBackSpeed = 0;
                CurrentAngle = 0;
                myAudio.Stop();
            }
            goalAngle = CurrentAngle;
        }
        var currentAngle = CurrentAngle;
        if (Mathf.Abs(Mathf.DeltaAngle(CurrentAngle, goalAngle)) > 10) {
            currentAngle = Mathf.MoveTowardsAngle(CurrentAngle, goalAngle, 720 * Time.deltaTime);
        } else {
            currentAngle = Mathf.LerpAngle(CurrentAngle, goalAngle, 30 * Time.deltaTime);
        }
        // Only a jump of more than 180 degrees counts as a wrap. After such a jump, the value
        // moves in 360-degree steps until it lies within 30 degrees of the previous angle.
        if (Mathf.Abs(currentAngle - CurrentAngle) > 180) {
            if (currentAngle < CurrentAngle) {
                while (currentAngle + 30 < CurrentAngle) {
                    currentAngle += 360;
                }
            } else {
                while (currentAngle - 30 > CurrentAngle) {
                    currentAngle -= 360;
                }
            }
        }
        CurrentAngle = currentAngle;
        CurrentAngle = Mathf.Clamp(CurrentAngle, 0, 360 + 180);
        transform.localRotation = Quaternion.AngleAxis(CurrentAngle, rotationAxis);

        // Door travel scales with angle/540, so at 270 each door has moved half of .076008165
        // units, up for the top door and down for the bottom one. The field currentAngle here
        // already holds the clamped value.
        topDoor.localPosition = startPosTop + Vector3.up * .076008165f * (this.currentAngle / (360 + 180));
        botDoor.localPosition = startPosBot + Vector3.up * -.076008165f * (this.currentAngle / (360 + 180));

        // Adding x minus volume sets the volume to x. A 2.5-degree change this frame gives 0.5,
        // and a key that does not move falls silent.
        myAudio.volume += (Mathf.Abs(lastCurrentAngle - this.currentAngle) / 5) - myAudio.volume;
        lastCurrentAngle = this.currentAngle;

        // Exact comparison works because the clamp above returns 540 itself. Scaling the doors to
        // (1,0,0) flattens them to nothing on y and z.
        if (CurrentAngle == 540) {
            IsFinished = true;
            myAudio.enabled = false;
            openingPeekhole.Play(shutAudio);
            shutAudio.loop = false;
            myAudio.loop = false;
            CompleteInteractable(true, this);
            topDoor.localScale = new Vector3(1, 0, 0);
            botDoor.localScale = new Vector3(1, 0, 0);
        }
    }
    protected override void StopInteraction(Vector2 position) {
        base.StopInteraction(position);
        shuttingDoor.Play(myAudio);
    }
    protected override void Interact(Vector2 position) {
        base.Interact(position);
        rotateBackSpeed = 0;
        // A finished key does not start the interaction sound again.
        if(!IsFinished) myInteractAudio.Play(myAudio);
        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 dir = (Vector3)InputProcessor.instance.GetPointerPosition() - pos;
        if (!rotationIsInverted)
            rotationOnStartInteraction = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - CurrentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - CurrentAngle;
    }


}
