/*
 * Slides a button between two local positions while it is held. Pressing marks it pushed and
 * reports it complete. Releasing reports it incomplete and plays an optional release sound. Update
 * eases a 0 to 1 blend toward the pushed or released end each frame.
 */
using UnityEngine;

public class ButtonHoldInteractable : InteractableBase
{
    [SerializeField]
    private Vector3 startPosition;
    [SerializeField]
    private Vector3 inPosition;
    [SerializeField]
    private AudioEvent releaseEvent;
    private float lerpValue;
    private bool isPushed;

    private AudioSource myAudio;

    protected override void Start()
    {
        base.Start();

        myAudio = GetComponent<AudioSource>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (myAudio)
        {
            myInteractAudio.Play(myAudio);
        }
        isPushed = true;
        CompleteInteractable(true, this);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        CompleteInteractable(false, this);
        if (myAudio && releaseEvent != null)
            releaseEvent.Play(myAudio);
        isPushed = false;
    }

    protected override void Update()
    {
        base.Update();

        if (isPushed)
            lerpValue += (1 - lerpValue) * Time.deltaTime * 8f;
        else
            lerpValue += (0 - lerpValue) * Time.deltaTime * 8f;

        this.transform.localPosition = Vector3.Lerp(startPosition, inPosition, lerpValue);
    }

    /// <summary>
    /// Only clears the pushed state: the button slides back out, but no CompleteInteractable(false)
    /// or release sound is sent.
    /// </summary>
    public void Stop()
    {
        isPushed = false;
    }
}
