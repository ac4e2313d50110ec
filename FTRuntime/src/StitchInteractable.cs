/*
 * When interaction is still allowed, reports completion, hides this object's skinned mesh and its
 * first child's, then blocks any further interaction.
 */
using UnityEngine;

public class StitchInteractable : InteractableBase
{
    protected override void Start()
    {
        base.Start();
    }
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (canBeInteractedWith == false) return;
        CompleteInteractable(true, this);
        GetComponent<SkinnedMeshRenderer>().enabled = false;
        transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().enabled = false;
        canBeInteractedWith = false;
    }
}
