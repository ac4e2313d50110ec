/*
 * Moves a chess piece by raycasting the pointer onto layer 12 and easing the piece towards the hit
 * point in its parent's space. Three audio sources play the sliding, lift and landing sounds. Each
 * release raises onChessDragged, and a listener can call Reset to set the piece's target to a
 * square.
 */
using UnityEngine;

public class ChessDragInteractable : DragInteractable
{
    private Vector3 startPositionbottom;
    private Vector3 startPositiontop;
    private Vector3 startPositionleft;
    private Vector3 startPositionright;

    private Transform lastTargetTransform = null;
    private Transform targetCollider = null;

    public delegate void ChessDragged(bool isFinished, InteractableBase interactable);
    public ChessDragged onChessDragged;
    private Camera mainCamera;

    /// <summary>
    /// Target in parent-local space. Zero counts as no target yet, so the piece stays put until the
    /// first drag or Reset.
    /// </summary>
    public Vector3 targetPosition;
    private Vector3 lastDragPosition;

    private bool completed;

    private AudioSource myAudio;
    private AudioSource myOtherAudio;
    private AudioSource myOtherOtherAudio;

    [SerializeField] private SimpleAudioEvent move;
    [SerializeField] private SimpleAudioEvent moveStartEnd;
    [SerializeField] private SimpleAudioEvent lift;




    protected override void Start()
    {
        base.Start();

        myAudio = GetComponent<AudioSource>();
        // Requires at least three AudioSources on the object, read by position as the first,
        // second and third.
        myOtherAudio = GetComponents<AudioSource>()[1];

        myOtherOtherAudio = GetComponents<AudioSource>()[2];

        mainCamera = Camera.main;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        lift.Play(myOtherOtherAudio);
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting)
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            Ray r = mainCamera.ScreenPointToRay(InputProcessor.instance.GetPointerPosition());
            if (Physics.Raycast(r, out RaycastHit hit, Mathf.Infinity, 1 << 12))
            {
                // The hit point is put into parent space with z fixed at -0.045, a different depth
                // from the -0.025 that Reset uses.
                targetPosition = transform.parent.InverseTransformPoint(hit.point);
                targetPosition = new Vector3(targetPosition.x, targetPosition.y, -0.045f);
                // When the collider changes, lastTargetTransform takes the previous collider and
                // targetCollider the new one.
                if (lastTargetTransform != hit.collider.transform)
                {
                    lastTargetTransform = targetCollider;
                    targetCollider = hit.collider.transform;
                }
            }
        }

        lastDragPosition = transform.localPosition;

        // The piece follows at rate 18 per second while dragged and 12 per second once released.
        if(targetPosition != Vector3.zero)
        {
            if (IsInteracting)
            {
                transform.localPosition += (targetPosition - transform.localPosition) * 18f * Time.deltaTime;
            }
            else { 
                transform.localPosition += (targetPosition - transform.localPosition) * 12f * Time.deltaTime;
            }
        }

        // Volume grows with per-frame movement. A 0.01 step at 60 fps gives 0.01*(5/60)*50 ≈
        // 0.042, clamped to 0..1.
        myAudio.volume = Mathf.Clamp01(Vector3.Distance(lastDragPosition, transform.localPosition) * (5f * Time.deltaTime)*50f);
        myOtherAudio.volume = Mathf.Clamp01(Vector3.Distance(lastDragPosition, transform.localPosition) * (5f * Time.deltaTime) * 50f);

    }

    public void Reset(Vector3 position, Transform hitTransform)
    {
        targetPosition = transform.parent.InverseTransformPoint(position);
        targetPosition = new Vector3(targetPosition.x, targetPosition.y, -0.025f);
        // The landing sound plays only for a square other than the last recorded one.
        // lastTargetTransform is then set to the current collider, so a repeated Reset to the same
        // square stays silent.
        if (lastTargetTransform != hitTransform)
        {
            moveStartEnd.Play(myOtherOtherAudio);

            lastTargetTransform = targetCollider;
            targetCollider = hitTransform;
        }
        lastTargetTransform = targetCollider;
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    protected override void StopInteraction(Vector2 position)
    {
        // The sliding sounds stop before the base release handling. The listener is told
        // isFinished is true on every release.
        myAudio.Stop();
        myOtherAudio.Stop();
        base.StopInteraction(position);

        if (onChessDragged != null)
        {
            onChessDragged(true, this);
        }
    }
}
