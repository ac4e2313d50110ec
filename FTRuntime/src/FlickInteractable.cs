/*
 * A toggle: each interaction flips the on state, tells onInteractableFlicked listeners the new
 * state and then swaps the sprite to match.
 */
using UnityEngine;

public class FlickInteractable : InteractableBase
{
    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private Sprite offSprite;

    private SpriteRenderer mySpriteRenderer;

    /// <summary>
    /// Starts on, so the first interaction reports false.
    /// </summary>
    protected bool isCurrentlyOn = true;
    public delegate void InteractableFlicked(bool isCurrentlyOn, InteractableBase interactable);
    public InteractableFlicked onInteractableFlicked;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        isCurrentlyOn = !isCurrentlyOn;

        if (onInteractableFlicked != null)
            onInteractableFlicked(isCurrentlyOn, this);

        // Listeners are told even when there is no SpriteRenderer to update, and the state still
        // flips.
        if (!mySpriteRenderer)
            return;

        if (isCurrentlyOn)
            mySpriteRenderer.sprite = onSprite;
        else
            mySpriteRenderer.sprite = offSprite;
    }

    public bool GetIsCurrentlyOn() { return isCurrentlyOn; }
}
