/*
 * A PlaceInteractable whose start and placement steps do nothing beyond the base class.
 */
using UnityEngine;

public class ScrewdriverPlaceInteractable : PlaceInteractable {
    protected override void Start()
    {
        base.Start();
    }

    public override void PlaceObject(InteractableBase interactable)
    {
        base.PlaceObject(interactable);
       
    }
}
