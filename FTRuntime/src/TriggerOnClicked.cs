/*
 * Handles a one-time click. The first accepted click calls ClickNewMouse(true) and clears both the
 * collider and canBeInteractedWith before the base interaction.
 */
using UnityEngine;

public class TriggerOnClicked : InteractableBase
{
    public MouseAnimations mouseAnim;
    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position) // Called when the Interatable is clicked
    {
        if (!canBeInteractedWith)
        {
            return;
        }
        mouseAnim.ClickNewMouse(true);
        GetComponent<Collider>().enabled = false;
        canBeInteractedWith = false;
        base.Interact(position);
    }

    private void OnEnable()
    {
        // Re-arms only the flag; the collider disabled in Interact is not re-enabled in this
        // class.
        canBeInteractedWith = true;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
