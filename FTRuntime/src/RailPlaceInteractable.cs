/*
 * Adds no behaviour and acts exactly as its PlaceInteractable base.
 */
using UnityEngine;
using UnityEngine.UI;

public class RailPlaceInteractable : PlaceInteractable
{
}
