/*
 * Rotates this object about rotationAxis as the pointer is dragged around it on screen. Once it
 * reaches the target angle, it drains a blood mesh, shakes the straw and pipes, opens the pump
 * puzzle door and enables a camera node. Interact records the pointer's angle relative to the
 * current rotation. Update turns later pointer angles into a goal angle, moves the current angle
 * toward it, clamps it to the min/max range and scales the straw from it. StartSucking runs once,
 * guarded by isSucking. FinishThis sets the same end state directly, without the sounds, shaking
 * or particle fade.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class BloodRotateInteractable : DragInteractable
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
    private Transform straw;
    [SerializeField]
    private Transform blood;
    [SerializeField]
    private ParticleSystem bloodFX;
    [SerializeField]
    private Material bloodFXMat;
    [SerializeField]
    private GameObject CameraNodePump;
    [SerializeField]
    private GameObject CameraNodeSwitch;
    [SerializeField]
    private List<Transform> pipeShakers;

    [SerializeField]
    private SimpleAudioEvent suckEvent;
    [SerializeField]
    private SimpleAudioEvent leverHatchOpens;
    [SerializeField]
    private AudioSource leverHatchSource;
    [SerializeField]
    private SimpleAudioEvent shakeSound;
    private bool isSucking;
    private AudioSource myAudio;
    [SerializeField]
    private float bloodScaleSpeed = 2f;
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
            // Interact stored the grab angle minus currentAngle, so the goal starts at the
            // rotation the object had when grabbed and then follows how far the pointer has turned
            // around it since.
            if (!rotationIsInverted)
                goalAngle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            else
                goalAngle = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - rotationOnStartInteraction;

            if (!freeRotation)
            {
                // Undoes the atan2 jump at ±180 degrees by adding the nearest multiple of 360,
                // e.g. last 170 and new -175 gives a difference of 345, Round(0.96) = 1, so the
                // goal becomes 185.
                if (Mathf.Abs(this.lastGoalAngle - this.goalAngle) > 180f)
                    this.goalAngle = this.goalAngle + Mathf.Round((this.lastGoalAngle - this.goalAngle) / 360f) * 360f;
            }
        }

        float previousAngle = currentAngle;
        goalAngle = Mathf.Clamp(goalAngle, 0f, 360f);
        // Both branches move currentAngle at most 5 degrees per frame toward the goal.
        if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10f)
            currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
        else
            currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);

        // The min and max vectors are projected onto the axis and the range is clamped in
        // whichever order they come out, so a reversed min/max still works.
        if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
            currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
        else
            currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));

        this.transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

        // Both angles are shifted by 360 and taken modulo 360, and the lever counts as on target
        // when they differ by less than 4 degrees either way; CompleteInteractable is then called
        // on each frame Update gets here.
        if (!freeRotation && ((currentAngle + 360) % 360) - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 < 4f && ((currentAngle + 360) % 360) - (Vector3.Dot(targetRotation, rotationAxis) + 360) % 360 > -4f)
        {
            if (!isSucking)
            {
                StartCoroutine(StartSucking());
            }

            transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
            this.CompleteInteractable(true, this);
        }

        // Straw height is 0.3 plus 0.3/0.45 times the fraction of the min-to-max range turned,
        // e.g. min 0, max 90, angle 45 gives 0.3 + 0.667 × 0.5 ≈ 0.633; at the full range it is
        // 0.9667, the value FinishThis sets.
        straw.localScale = new Vector3(1, 0.3f + (0.3f / 0.45f) * (currentAngle - Vector3.Dot(rotationAxis, minimalRotation)) / (Vector3.Dot(rotationAxis, maximumRotation) - Vector3.Dot(rotationAxis, minimalRotation)), 1);

        if (myAudio && !isSucking)
        {
            // Volume eases toward a target proportional to angular speed, closing deltaTime × 8 of
            // the gap per frame, e.g. 0.1 degrees in a 0.02 s frame gives a target of 0.4; it
            // stops updating once sucking starts.
            myAudio.volume = Mathf.Clamp01(myAudio.volume + ((Mathf.Abs(previousAngle - currentAngle) * 200f * Time.deltaTime) - myAudio.volume) * Time.deltaTime * 8);
        }

        lastCurrentAngle = currentAngle;
    }

    private IEnumerator StartSucking()
    {
        isSucking = true;

        suckEvent.Play(myAudio);
        bloodFX.Stop();
        bloodFXMat.DOFade(0f, 0.5f);
        // The looping shake sound uses the second AudioSource on this object, so at least two must
        // be present; StopRumble fades it out 9 seconds later.
        shakeSound.Play(GetComponents<AudioSource>()[1]);

        GetComponents<AudioSource>()[1].loop = true;

        StartCoroutine(StopRumble());

        // 0.1 s shakes looped 20 times last 2 seconds, matching the wait before the door opens.
        straw.DOShakePosition(0.1f, 0.002f, 10, 90, false, true).SetLoops(20);

        foreach (Transform trans in pipeShakers)
        {
            trans.DOShakePosition(1f, new Vector3(0.002f, 0.002f, 0), 10, 90, false, false).SetLoops(10, LoopType.Incremental);
        }

        blood.DOLocalMoveY(-0.288f, 1.5f).SetEase(Ease.InQuart);
        blood.DOScaleY(0, 3f).SetEase(Ease.InQuart);

        yield return new WaitForSeconds(2);

        FindObjectOfType<EndPumpPuzzle>().OpenDoor();
        leverHatchOpens.Play(leverHatchSource);

        CameraNodeSwitch.SetActive(true);
    }

    private IEnumerator StopRumble()
    {
        yield return new WaitForSeconds(9);

        GetComponents<AudioSource>()[1].DOFade(0, 1);

    }

    protected override void StopInteraction(Vector2 position)
    {
        // Silences the drag sound before the base class ends the interaction.
        myAudio.Stop();
        base.StopInteraction(position);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        myInteractAudio.Play(myAudio);
        // Starting at zero lets Update's easing raise the drag sound only as the object is turned.
        myAudio.volume = 0;
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(this.transform.position);
        Vector3 offset = InputProcessor.instance.GetPointerPosition() - (Vector2)screenPosition;
        if (!rotationIsInverted)
            rotationOnStartInteraction = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
        else
            rotationOnStartInteraction = -Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - currentAngle;
    }

    public void FinishThis()
    {
        this.transform.localRotation = Quaternion.AngleAxis(Vector3.Dot(targetRotation, rotationAxis), rotationAxis);
        // Setting IsFinished makes Update return early, so the drag no longer moves the object.
        IsFinished = true;
        var rend = blood.GetComponent<Renderer>();

        blood.DOLocalMoveY(-0.288f, 1.5f).SetEase(Ease.InQuart);
        blood.DOScaleY(0, 3f).SetEase(Ease.InQuart);

        straw.localScale = new Vector3(1, 0.9666667f, 1);

        FindObjectOfType<EndPumpPuzzle>().OpenDoor();
        CameraNodeSwitch.SetActive(true);
    }
}
