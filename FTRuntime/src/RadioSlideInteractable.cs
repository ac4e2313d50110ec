/*
 * Runs a draggable slider that mirrors the radio's tuning knob (the referenced RadioInteractable).
 * Dragging turns the pointer's movement into a 0–1 value, which is smoothed each frame and moves
 * the slider itself along its path. Each dragged frame copies the value into the knob and asks the
 * knob to match a song, so the knob plays music for the slider too. The knob copies its own value
 * back here while it is dragged, so both controls stay aligned.
 */
using UnityEngine;

public class RadioSlideInteractable : DragInteractable
{
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    public Vector2 moveDirection;
    [SerializeField] protected float openSpeed = 8f;
    [SerializeField] protected float goalValue;
    [SerializeField] bool turnOffCollider;
    protected float lerpValue;
    protected float currentValue;

    [SerializeField] private RadioInteractable draaiKnop;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
        
    }

    protected override void Start()
    {
        base.Start();
        lerpValue = currentValue = 0f;
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished) return;

        if (IsInteracting)
        {
            Vector2 delta = InputProcessor.instance.GetDeltaPosition();
            delta.x /= Screen.width;
            delta.y /= Screen.height;
            // Same mapping as the knob: a drag delta normalized by screen size, projected onto
            // moveDirection, scaled by openSpeed and clamped to 0–1.
            lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(delta, this.moveDirection) * openSpeed, 0f, 1f);
            
            draaiKnop.SetLerpValue(lerpValue);
        }
         
        // Moves about a third of the way to the target per frame at 60 fps, like the knob's
        // smoothing.
        currentValue +=  (lerpValue - currentValue) * (20 * Time.deltaTime);

        // Moves this object itself, not a child visual as the knob does.
        transform.localPosition = Vector3.Lerp(this.minimalDisplacement, this.maximumDisplacement, currentValue);

        if (IsInteracting)
        {
            // The knob's Update matches songs only while the knob is dragged, so the slider must
            // trigger matching itself.
            draaiKnop.CheckSong();
        }
    }
    
    public float GetCurrentValue() {
        return currentValue;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        
        // Sends the final value on release so the knob's target matches where the slider stopped.
        draaiKnop.SetLerpValue(lerpValue);
    }

    public void SetLerpValue(float lerpValue)
    {
        this.lerpValue = lerpValue;
    }

    protected override void Interact(Vector2 position) {
        if (IsFinished) return; 
        
        base.Interact(position);
        currentDisplacement = this.transform.localPosition;
    }
}
