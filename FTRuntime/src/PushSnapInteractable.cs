/*
 * Slides a push control along a line instead of rotating it. Dragging along moveDirection moves a
 * target fraction and the position eases toward it. Crossing 0.9 completes it once per press and
 * sets maxAmplifier to 1.15. Release returns the target to 0 so the control springs back.
 */
using UnityEngine;

public class PushSnapInteractable : DragInteractable
{
    public Vector3 currentDisplacement, minimalDisplacement, maximumDisplacement;

    public Vector2 moveDirection;

    [SerializeField]
    private float openSpeed = 8;

    private float lerpValue;

    private float currentValue;

    private bool hasSnapped;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // The start fraction is currentDisplacement's distance to the minimum over the full range,
        // taken before any grab.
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

            inputDelta.x /= Screen.width;
            inputDelta.y /= Screen.height;

            float lerpDelta = Vector2.Dot(inputDelta, moveDirection) * openSpeed;

            lerpValue = Mathf.Clamp(lerpValue + lerpDelta, 0, 1f);

            if (!hasSnapped && lerpValue > 0.9f)
            {
                CompleteInteractable(false, this);
                hasSnapped = true;
                maxAmplifier = 1.15f;
            }
        }

        // Easing runs on every unfinished frame, held or not, which is what carries the control
        // back to the minimum after release.
        currentValue += ((lerpValue - currentValue) * (20f * Time.deltaTime));

        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        hasSnapped = false;
        // Resetting to 0 instead of rounding makes every release spring back, even after a snap.
        lerpValue = 0;
    }

}
