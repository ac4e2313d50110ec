/*
 * A lid or door opened by dragging. Pointer movement is divided by the screen size, projected onto
 * moveDirection and scaled by openSpeed into a 0 to 1 target. The shown value chases that target
 * and rotates the object from minimalRotation to maximumRotation. Above 0.95 the interaction
 * stops, the interactable completes and the rotation snaps open.
 */
using UnityEngine;

public class OpenInteractable : DragInteractable
{
    [SerializeField]
    private float openSpeed = 8f;

    public Vector3 currentRotation, minimalRotation, maximumRotation;
    public Vector2 moveDirection;

    private float lerpValue;
    private float currentValue;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
            return;

        if (IsInteracting)
        {
            Vector2 currentDelta = InputProcessor.instance.GetDeltaPosition();
            currentDelta.x /= Screen.width;
            currentDelta.y /= Screen.height;

            // With a unit moveDirection, dragging a tenth of the screen along it at openSpeed 8
            // adds 0.8.
            lerpValue = Mathf.Clamp(lerpValue + (Vector2.Dot(currentDelta, moveDirection) * openSpeed), 0, 1);
        }

        currentValue += (lerpValue - currentValue) * (20f *Time.deltaTime);

        transform.localEulerAngles = Vector3.Lerp(minimalRotation, maximumRotation, currentValue);

        if (currentValue > 0.95f)
        {
            base.StopInteraction(currentPosition);
            CompleteInteractable(true, this);

            transform.localEulerAngles = maximumRotation;
        }
    }

    protected override void Interact(Vector2 position)
    {
        if(!IsFinished)
        {
           base.Interact(position);

           currentRotation = transform.localEulerAngles;
        }
    }
}
