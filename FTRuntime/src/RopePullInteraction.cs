/*
 * Acts as its ButtonInteractable base except on press, where the empty Interact override skips the
 * base behaviour.
 */
using UnityEngine;

public class RopePullInteraction : ButtonInteractable
{
    public Light Light;
    public Animator Animator;

    public DialogueObject electricityDialogue;
    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {

    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }
}
