/*
 * The inventory's UI: the slots that show the held items (InventoryVisualiser2D fills and empties
 * them), a look-up of the slot showing a pickup, and a fade of the whole inventory.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InventoryVisualiser : MonoBehaviour
{
    public List<UIInteractable> inventoryRenderers;

    /// <summary>
    /// Scale of the vignette frame around the inventory, written by VignetteBehaviour.
    /// </summary>
    [HideInInspector]
    public float vignetteScaleFactor = 1f;

    /// <summary>
    /// The slot showing pickUp, or null when it is not in the inventory.
    /// </summary>
    public UIInteractable GetUIInteractableFromPickup(PickUpInteractable pickUp)
    {
        if (pickUp == null) return null;
        return inventoryRenderers.Find(slot => slot != null && slot.myInteractable == pickUp);
    }

    /// <summary>
    /// Fades every graphic of the inventory to targetAlpha over duration seconds.
    /// </summary>
    public void FadeInventory(float targetAlpha, float duration)
    {
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            graphic.DOFade(targetAlpha, duration);
    }
}
