/*
 * A clickable sprite that swaps between two sprites on each interaction and reports the new state
 * through CompleteInteractable. When multipleToggle is off, it accepts only one interaction.
 */
using UnityEngine;

public class SpriteToggle : InteractableBase
{
    [SerializeField] private bool multipleToggle;
    [SerializeField] private Sprite initialSprite;
    [SerializeField] private Sprite newSprite;
    [SerializeField] private AudioEvent releaseEvent;
    private AudioSource myAudio;

    /// <summary>
    /// True while initialSprite is shown; GetCurrentState returns this flag.
    /// </summary>
    private bool isInitialState = true;
    private SpriteRenderer mySpriteRenderer;

    protected override void Start()
    {
        base.Start();
        mySpriteRenderer = GetComponent<SpriteRenderer>();

        if (GetComponent<AudioSource>() != null)
        {
            myAudio = GetComponent<AudioSource>();
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        if (!canBeInteractedWith)
            return;

        if (!multipleToggle)
        {
            canBeInteractedWith = false;
        }

        if (isInitialState)
        {
            mySpriteRenderer.sprite = newSprite;
        }
        else
        {
            mySpriteRenderer.sprite = initialSprite;
        }

        isInitialState = !isInitialState;

        // Checked after the flip: going back to the initial sprite plays releaseEvent, and leaving
        // it plays myInteractAudio. Without an AudioSource, nothing plays.
        if (isInitialState && myAudio != null)
        {
            releaseEvent.Play(myAudio, 0f);
        }
        else if (myAudio != null)
        {
            myInteractAudio.Play(myAudio, 0f);
        }

        // Passes true when the toggle now shows newSprite.
        CompleteInteractable(!isInitialState, this);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }

    public bool GetCurrentState()
    {
        return isInitialState;
    }

    public void SetCurrentState(bool initialState)
    {
        isInitialState = initialState;
        if (isInitialState)
        {
            mySpriteRenderer.sprite = newSprite;
        }
        else
        {
            mySpriteRenderer.sprite = initialSprite;
        }

        // Trace: SetCurrentState(true) shows newSprite and leaves the flag false;
        // SetCurrentState(false) shows initialSprite and leaves it true. The flag therefore ends
        // opposite to the argument.
        isInitialState = !isInitialState;

    }
}
