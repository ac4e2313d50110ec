/*
 * Slides a plate between minimalDisplacement and maximumDisplacement while it is dragged.
 * Horizontal pointer movement moves a clamped target and the position eases toward it. Near the
 * end the plate completes and gains a Rigidbody so physics takes over.
 */
using UnityEngine;

public class PlateInteractable : DragInteractable
{
    public Vector3 displacementAxis;

    public Vector3 initialDisplacement, targetDisplacement, currentDisplacement, centrePoint, minimalDisplacement, maximumDisplacement;

    [SerializeField]
    private float openSpeed = 8;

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
        if(IsInteracting && !IsFinished)
        {
            // The drag uses raw pixels over 100, not screen size: a 50-pixel drag to the right
            // adds 0.5.
            lerpValue = Mathf.Clamp(lerpValue +( InputProcessor.instance.GetDeltaPosition().x / 100), 0, 1f);
            currentValue += ((lerpValue - currentValue) * (openSpeed * Time.deltaTime));

            transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);

            // The position only updates while the plate is held, so releasing it freezes the plate
            // where it is.
            if (currentValue > 0.99f)
            {
                CompleteInteractable(true, this);
                gameObject.AddComponent<Rigidbody>();
            }
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        currentDisplacement = transform.localPosition;

    }

}
