/*
 * Rotates a lever toward a target fraction set by dragging along moveDirection. Pushing past 0.9
 * completes it once per grab, and releasing always sends the target back to 0 so the lever eases
 * home.
 */
using UnityEngine;

public class LeverSnapInteractable : DragInteractable
{
    public Vector3 currentDisplacement, minimalDisplacement, maximumDisplacement;

    public Vector2 moveDirection;

    public float lerpValue;

    private float currentValue;

    private bool hasSnapped;

    [SerializeField]
    private float openSpeed = 8;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        lerpValue = currentValue = (Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement));
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
        {
            return;
        }
        if (IsInteracting)
        {
            Vector2 inputDelta = InputProcessor.instance.GetDeltaPosition();

            // Dividing by the screen size makes the drag independent of resolution. With
            // moveDirection (1,0), a full-width swipe adds openSpeed, so the default 8 reaches the
            // end within an eighth of the screen.
            inputDelta.x /= Screen.width;
            inputDelta.y /= Screen.height;

            float lerpDelta = Vector2.Dot(inputDelta, moveDirection) * openSpeed;

            lerpValue = Mathf.Clamp(lerpValue + lerpDelta, 0, 1f);

            if (!hasSnapped && lerpValue > 0.9f)
            {
                CompleteInteractable(false, this);
                hasSnapped = true;
            }
        }

        currentValue += ((lerpValue - currentValue) * (20f * Time.deltaTime));

        transform.localEulerAngles = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Clearing hasSnapped lets the next grab complete again.
        hasSnapped = false;
        lerpValue = 0;
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }
    }

}
