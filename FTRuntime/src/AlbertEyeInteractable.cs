/*
 * Shows this eye's sprite when clicked and reports the interactable finished, which feeds the
 * owning puzzle's completion count.
 */
using UnityEngine;

public class AlbertEyeInteractable : InteractableBase
{
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        this.GetComponent<SpriteRenderer>().enabled = true; 
        CompleteInteractable(true, this);
    }

   
}
