/*
 * Toggles a window piece between selected (white) and unselected (100/255 grey) on each tap. It
 * reports completion every time so the owning puzzle can recheck.
 */
using UnityEngine;

public class WindowPartInteractable : InteractableBase
{
    public bool Selected;

    protected override void Start()
    {
        // Set before base.Start so the base class already sees it during its own start-up.
        ShouldUpdateColor = false;
        base.Start();
    }
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        if (!Selected)
        {
            Selected = true;
            GetComponent<SpriteRenderer>().color = Color.white;
        }
        else
        {
            Selected = false;
            GetComponent<SpriteRenderer>().color = new Color(0.3921568627450980f, 0.3921568627450980f, 0.3921568627450980f, 1);
        }

        if (onInteractableComplete != null)
            onInteractableComplete.Invoke(true, this);
    }
}
