/*
 * Base for everything the player can press or drag. InteractionManager starts an interaction with
 * the screen position of the press (Interact) and ends it on release (StopInteraction); in between
 * IsInteracting is true and StartPosition holds where the press began. A subclass reports through
 * CompleteInteractable, which raises onInteractableComplete; reporting finished marks the object
 * finished for good (until SetIsFinished) and sets MyCurrentState to Completed. Unless
 * ShouldUpdateColor is cleared, the object's renderer brightens to maxAmplifier while held and
 * rests at targetColorMultiplier otherwise. The serializer saves Id and MyCurrentState and calls
 * Initialize on restored objects.
 */
using System;
using UnityEngine;

public class InteractableBase : MonoBehaviour
{
    public delegate void InteractableComplete(bool isFinished, InteractableBase interactable);

    /// <summary>
    /// Values of MyCurrentState, kept as ints so the saved value stays a number.
    /// </summary>
    public static class CurrentState
    {
        public const int Inactive = 0;
        public const int Active = 1;
        public const int Completed = 2;
    }

    [SerializeField]
    public string Id;

    /// <summary>
    /// A field rather than an event, since puzzles also assign it directly.
    /// </summary>
    public InteractableComplete onInteractableComplete;

    public bool canBeInteractedWith = true;

    /// <summary>
    /// Cleared by objects that colour themselves, before or after base.Start.
    /// </summary>
    public bool ShouldUpdateColor = true;

    [SerializeField]
    protected AudioEvent myInteractAudio;

    protected bool IsFinished;
    protected bool IsInteracting;
    protected Vector2 StartPosition;

    /// <summary>
    /// Colour multiplier while not held (1 leaves the colour as it is) and while held.
    /// </summary>
    protected float targetColorMultiplier = 1f;
    protected float maxAmplifier = 1.3f;

    private int myCurrentState;

    private Renderer tintRenderer;
    private Color restColor;
    private float colorMultiplier = 1f;

    [JSONParse]
    public int MyCurrentState
    {
        get { return myCurrentState; }
        set { myCurrentState = value; }
    }

    protected virtual void Awake()
    {
        // As in PuzzleBase, only an Id set beforehand stays the same between runs.
        if (string.IsNullOrEmpty(Id)) Id = Guid.NewGuid().ToString();
    }

    protected virtual void Start()
    {
        if (InteractablesManager.instance && InteractablesManager.instance.interactables != null
            && !InteractablesManager.instance.interactables.Contains(this))
            InteractablesManager.instance.AddInteractable(this);

        tintRenderer = GetComponent<Renderer>();
    }

    protected virtual void Update()
    {
        if (!ShouldUpdateColor || !tintRenderer) return;

        float target = IsInteracting ? maxAmplifier : targetColorMultiplier;
        if (colorMultiplier == target) return;

        SpriteRenderer sprite = tintRenderer as SpriteRenderer;
        Material material = sprite ? null : tintRenderer.material;
        if (!sprite && !material) return;

        // Leaving the rest value takes the renderer's colour as it is now, so colours set by other
        // code while at rest are kept.
        if (colorMultiplier == 1f) restColor = sprite ? sprite.color : material.color;

        colorMultiplier = Mathf.MoveTowards(colorMultiplier, target, Time.deltaTime * 2f);
        Color color = new Color(restColor.r * colorMultiplier, restColor.g * colorMultiplier, restColor.b * colorMultiplier, restColor.a);
        if (sprite) sprite.color = color;
        else material.color = color;
    }

    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Entry points for InteractionManager, which starts and ends the press.
    /// </summary>
    internal void StartInteracting(Vector2 position)
    {
        Interact(position);
    }

    internal void StopInteracting(Vector2 position)
    {
        StopInteraction(position);
    }

    protected virtual void Interact(Vector2 position)
    {
        IsInteracting = true;
        StartPosition = position;
    }

    protected virtual void StopInteraction(Vector2 position)
    {
        IsInteracting = false;
    }

    /// <summary>
    /// A false report leaves IsFinished as it is, so objects that mark themselves finished and then
    /// report false stay finished.
    /// </summary>
    public virtual void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        if (isFinished)
        {
            IsFinished = true;
            MyCurrentState = CurrentState.Completed;
        }

        if (onInteractableComplete != null) onInteractableComplete(isFinished, interactable);
    }

    public bool GetIsFinished()
    {
        return IsFinished;
    }

    public void SetIsFinished(bool isFinished)
    {
        IsFinished = isFinished;
    }

    public void CanBeInteractedWith(bool value)
    {
        canBeInteractedWith = value;
    }
}
