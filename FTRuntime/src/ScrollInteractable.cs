/*
 * Scrolls a material's texture sideways as the pointer is dragged up or down, and on release snaps
 * it to one of ScrollOptions evenly spaced offsets. It calls onInteractableScrolled when the
 * snapped offset matches GoalIndex. Update eases the shown offset toward a target every frame, and
 * the target follows the pointer only while dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollInteractable : InteractableBase
{
	private Material myMaterial;
    private float startOffset;
    public float Acceleration = 8;
    private float currentValue = 0;
    private float targetValue = 0;
    public float ScrollSpeed = 1;
    public int ScrollOptions = 0;
    public int GoalIndex;
    private bool canBeInteractedWith = true;

    public bool isCorrect;

    public InteractableScrolled onInteractableScrolled;
    public delegate void InteractableScrolled(bool isCorrect, InteractableBase interactable);

	protected override void Awake()
    {
        base.Awake();
    }

	protected override void Start()
    {
        base.Start();

        if (GetComponent<Renderer>())
        {
            // Renderer.material gives this renderer its own material instance, so the scroll does
            // not change other objects that share the material.
            myMaterial = GetComponent<Renderer>().material;
        }
        else
        {
            myMaterial = GetComponent<Image>().materialForRendering;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting && canBeInteractedWith)
        {
            // Dragging up one full screen height adds ScrollSpeed to the offset it had when the
            // drag began.
            targetValue = startOffset + ((StartPosition - InputProcessor.instance.GetPointerPosition()) / -Screen.height).y * ScrollSpeed;
        }

        currentValue += (targetValue - currentValue) * Time.deltaTime * Acceleration;

        myMaterial.mainTextureOffset = new Vector2(currentValue, 0);
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        startOffset = myMaterial.mainTextureOffset.x;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        // Example: with ScrollOptions 4, a target of 0.6 becomes Round(2.4) / 4 = 0.5.
        targetValue = Mathf.Round(targetValue * ScrollOptions) / ScrollOptions;

        // Wraps negative offsets into 0–1 before comparing; for example, -0.25 becomes 0.75, which
        // matches GoalIndex 3 of 4.
        isCorrect = Mathf.Abs(((targetValue % 1 + 1) % 1) - (float)GoalIndex / ScrollOptions % 1) < 0.01f;

        if (isCorrect && onInteractableScrolled != null)
        {
            onInteractableScrolled(true, this);
        }
    }

    public void StopBeingInteractable()
    {
        canBeInteractedWith = false;
    }
}
