/*
 * Calls PickUp on the PickUpInteractable of its own GameObject 0.2 seconds after an object is
 * placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BloodGlassPlaceInteractable : PlaceInteractable
{
    protected override void Start()
    {
        base.Start();
    }

    public override void PlaceObject(InteractableBase interactable)
    {
        base.PlaceObject(interactable);
        StartCoroutine(PickUpGlass());
    }

    private IEnumerator PickUpGlass()
    {
        yield return new WaitForSeconds(0.2f);
        GetComponent<PickUpInteractable>().PickUp();
    }
}
