/*
 * Raycasts screen positions against the UI graphics on this GameObject to find interactables.
 * Every processed click from InputProcessor that hits an inventory slot holding an item selects it
 * through SelectionManager, and any hit interactable is also handed to InteractionManager.
 * CheckItemSwitch is called by SelectionManager to move the selected item into an empty slot under
 * the pointer.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRaycast : MonoBehaviour
{
    public static UIRaycast instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The subscription is skipped when InputProcessor.instance is absent, and then clicks never
    /// reach this component.
    /// </summary>
    private void Start()
    {
        if (InputProcessor.instance)
        {
            InputProcessor.instance.onProcessClick += ProcessClick;
        }
    }

    private void OnDestroy()
    {
        if (InputProcessor.instance)
        {
            InputProcessor.instance.onProcessClick -= ProcessClick;
        }
    }

    private void ProcessClick(Vector2 position)
    {
        // No UI hits are processed without a main camera or while a menu is open.
        if (!Camera.main || InteractionManager.instance.menuActive)
        {
            return;
        }

        var raycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();

        if (!raycaster)
        {
            return;
        }

        // The event data is built with a null EventSystem and only the screen position, which is
        // all GraphicRaycaster.Raycast needs here.
        var eventData = new UnityEngine.EventSystems.PointerEventData(null)
        {
            position = position
        };

        var hitResults = new List<UnityEngine.EventSystems.RaycastResult>();
        raycaster.Raycast(eventData, hitResults);

        InteractableBase hitBase = null;
        // When several results carry an InteractableBase, the last one in the result list is kept.
        foreach(UnityEngine.EventSystems.RaycastResult result in hitResults)
        {
            if(result.gameObject.GetComponent<InteractableBase>() != null)
            {
                hitBase = result.gameObject.GetComponent<InteractableBase>();
            }
        }
        if (hitBase)
        {
            if(hitBase is UIInteractable)
            {
                // Empty slots are not selected, but they still reach InteractionManager below.
                if(((UIInteractable)hitBase).myInteractable != null)
                SelectionManager.instance.SelectElement((UIInteractable)hitBase);
            }

        }

        if (hitBase)
        {
            InteractionManager.instance.SetInteractable(hitBase);
        }
    }

    /// <summary>
    /// Returns true only when the pointer is over an empty inventory slot and the selected item was
    /// moved there; any other hit, or no camera or raycaster, returns false and changes nothing.
    /// </summary>
    public bool CheckItemSwitch(Vector2 position, UIInteractable currentInteractable)
    {
        if (Camera.main)
        {
            var raycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();

            if (!raycaster)
            {
                return false;
            }

            var eventData = new UnityEngine.EventSystems.PointerEventData(null)
            {
                position = position
            };

            var hitResults = new List<UnityEngine.EventSystems.RaycastResult>();
            raycaster.Raycast(eventData, hitResults);

            InteractableBase hitBase = null;
            foreach (UnityEngine.EventSystems.RaycastResult result in hitResults)
            {
                if (result.gameObject.GetComponent<InteractableBase>() != null)
                {
                    hitBase = result.gameObject.GetComponent<InteractableBase>();
                }
            }
            if (hitBase)
            {
                if (hitBase is UIInteractable)
                {
                    if (((UIInteractable)hitBase).myInteractable == null)
                    {
                        // The item is read once and used for both the removal and the re-add at
                        // the empty slot's index in the visualiser's inventoryRenderers list.
                        var interactable = currentInteractable.myInteractable;
                        InventorySystem.instance.DeselectItem(currentInteractable, true);
                        InventorySystem.instance.RemoveInteractable(interactable);
                        InventorySystem.instance.AddInteractable(interactable, InventorySystem.instance.GetVisualiser().inventoryRenderers.IndexOf((UIInteractable)hitBase), true);
                        return true;
                    }

                }

            }
        }
        return false;
    }


}
