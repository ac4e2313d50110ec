/*
 * Shows the assigned dialogue when tapped, unless the DialogueManager is still revealing a
 * message.
 */
using UnityEngine;

public class CorruptedSoulInteractable : InteractableBase
{
    [SerializeField]
    private DialogueObject talk;

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (!DialogueManager.instance.isRevealing)
        {
            DialogueManager.instance.ShowMessage(talk);
        }
    }
}
