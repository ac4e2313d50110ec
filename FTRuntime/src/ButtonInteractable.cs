/*
 * A one-shot button: each interaction completes the interactable with false and plays the interact
 * sound, when one is set, on this object's AudioSource.
 */
using UnityEngine;

public class ButtonInteractable : InteractableBase
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        CompleteInteractable(false, this);

        if (myInteractAudio)
            myInteractAudio.Play(GetComponent<AudioSource>());
    }

}
