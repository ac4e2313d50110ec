/*
 * The player's inventory: the items picked up, in the order they came in. AddInteractable keeps
 * an item once and raises OnInteractableAdded with the slot index asked for (-1: the first free
 * slot); RemoveInteractable drops a held item and raises OnInteractableRemoved. The inventory
 * visualiser shows them in its slots (UIInteractable). SelectionManager selects and deselects
 * slots through SelectItem and DeselectItem, and a short tap shows the item's description.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InventorySystem : MonoBehaviour
{
    public delegate void InteractableAdded(PickUpInteractable interactable, int index, bool description);
    public delegate void InteractableRemoved(PickUpInteractable interactable);

    public static InventorySystem instance;

    public List<PickUpInteractable> interactables = new List<PickUpInteractable>();

    public InteractableAdded OnInteractableAdded;
    public InteractableRemoved OnInteractableRemoved;

    [SerializeField]
    private InventoryVisualiser2D visualiser;

    [SerializeField]
    private TMP_Text descriptionText;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// index is the slot the item should go to, -1 for the first free one; description is passed
    /// on to the listeners. An item already held is not added again.
    /// </summary>
    public void AddInteractable(PickUpInteractable interactable, int index = -1, bool description = false)
    {
        if (interactable == null || interactables.Contains(interactable)) return;
        interactables.Add(interactable);
        if (OnInteractableAdded != null) OnInteractableAdded(interactable, index, description);
    }

    public void RemoveInteractable(PickUpInteractable interactable)
    {
        if (interactable == null || !interactables.Remove(interactable)) return;
        if (OnInteractableRemoved != null) OnInteractableRemoved(interactable);
    }

    public void SelectItem(UIInteractable item, bool showDescription)
    {
        InventoryVisualiser2D inventoryVisualiser = GetVisualiser();
        if (inventoryVisualiser) inventoryVisualiser.SelectItemInInventory(item);
        if (showDescription) ShowInteractableDescription(item);
    }

    /// <summary>
    /// hideDescription clears the shown description; it stays when another slot is selected next.
    /// </summary>
    public void DeselectItem(UIInteractable item, bool hideDescription)
    {
        InventoryVisualiser2D inventoryVisualiser = GetVisualiser();
        if (inventoryVisualiser) inventoryVisualiser.DeselectItemInInventory(item);
        if (hideDescription && descriptionText) descriptionText.text = "";
    }

    public void ShowInteractableDescription(UIInteractable item)
    {
        if (!descriptionText || !item || !item.myInteractable) return;
        descriptionText.text = item.myInteractable.GetLocalised();
    }

    public InventoryVisualiser2D GetVisualiser()
    {
        if (!visualiser) visualiser = FindObjectOfType<InventoryVisualiser2D>();
        return visualiser;
    }
}
