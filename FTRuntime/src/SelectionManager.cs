/*
 * Tracks the one selected interactable, either an inventory slot or a scene object, and decides
 * what a tap or drag does with it. SelectElement subscribes this component to the InputProcessor
 * release and click events, and DeselectElement unsubscribes them and clears the selection. On
 * release, OnClickRelease first tries moving the item to an empty inventory slot through
 * UIRaycast. If the press was long or far, it tries placing the item on a matching
 * PlaceInteractable; a short tap instead toggles the selection or shows the item's description.
 * OnProcessClick does the same switch-then-place work when the next click arrives while the
 * selection is still held.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionManager : MonoBehaviour
{
    public static SelectionManager instance;
    public InteractableBase SelectedElement;

    /// <summary>
    /// Set when the element already selected is selected again, so that a short tap on it, seen in
    /// OnClickRelease, deselects it instead of keeping it.
    /// </summary>
    private bool potentialDeselect;

    private void Awake()
    {
        instance = this;
    }

    public void SelectElement(InteractableBase interactable)
    {
        if (interactable == SelectedElement)
        {
            potentialDeselect = true;
        }
        else
        {
            potentialDeselect = false;
        }
        InputProcessor.instance.onProcessClick -= OnProcessClick;
        // Clears the previous selection first; the flag passed down is true when the new element
        // is also an inventory item, and DeselectElement hands InventorySystem its negation.
        DeselectElement(interactable is UIInteractable);
        SelectedElement = interactable;

        // DeselectElement has just removed both handlers, so these additions leave exactly one
        // subscription each and repeated selections never stack handlers.
        InputProcessor.instance.onClickRelease += OnClickRelease;
        InputProcessor.instance.onProcessClick += OnProcessClick;
        if (SelectedElement is UIInteractable)
        {
            InventorySystem.instance.SelectItem((UIInteractable)SelectedElement, false);
        }
    }

    public void DeselectElement(bool otherUIInteractable = false)
    {
        if (SelectedElement is UIInteractable)
        {
            InventorySystem.instance.DeselectItem((UIInteractable)SelectedElement, !otherUIInteractable);
        }

        InputProcessor.instance.onProcessClick -= OnProcessClick;
        InputProcessor.instance.onClickRelease -= OnClickRelease;
        SelectedElement = null;
    }

    /// <summary>
    /// The checks run in a fixed order: item switch, then drag or long-press placement, then the
    /// short-tap toggle; each exit unsubscribes both handlers except the short tap that keeps the
    /// selection.
    /// </summary>
    private void OnClickRelease(Vector2 position, float duration, float distance)
    {
        if (SelectedElement != null && SelectedElement is UIInteractable 
            && UIRaycast.instance.CheckItemSwitch(position, (UIInteractable) SelectedElement))
        {
            DeselectElement();
            InputProcessor.instance.onClickRelease -= OnClickRelease;
            InputProcessor.instance.onProcessClick -= OnProcessClick;

            return;
        }
        
        // A press counts as a drag or hold when it lasts at least 0.2 seconds or travels a tenth
        // of the screen width, e.g. 108 pixels on a 1080-pixel-wide screen.
        if (duration >= 0.2f || distance >= Screen.width / 10f)
        {
            if (SelectedElement != null && SelectedElement is UIInteractable
            && UIRaycast.instance.CheckItemSwitch(position, (UIInteractable)SelectedElement))
            {
                DeselectElement();
                InputProcessor.instance.onClickRelease -= OnClickRelease;
                InputProcessor.instance.onProcessClick -= OnProcessClick;

                return;
            }

            PlaceInteractable[] hitBaxes = CameraRaycast.instance.CheckPlacable(position);

            bool done = false;

            // Releasing over nothing placeable ends the selection.
            if (hitBaxes == null || hitBaxes.Length == 0)
            {
                DeselectElement();
                InputProcessor.instance.onClickRelease -= OnClickRelease;
                InputProcessor.instance.onProcessClick -= OnProcessClick;

                return;
            }

            foreach (PlaceInteractable placeInteractable in hitBaxes)
            {
                // Only the first hit spot whose ObjectName equals the selected item's Name
                // receives it; the others are ignored.
                if (SelectedElement is UIInteractable && ((UIInteractable)SelectedElement).myInteractable != null &&
                    placeInteractable != null &&
                    placeInteractable.ObjectName == ((UIInteractable)SelectedElement).myInteractable.Name)
                {
                    placeInteractable.PlaceObject(((UIInteractable)SelectedElement).myInteractable);
                    // KeepSelected spots become the new selection themselves, which also
                    // re-subscribes the input handlers through SelectElement.
                    if (!placeInteractable.KeepSelected)
                    {
                        DeselectElement();
                    }
                    else
                    {
                        SelectElement(placeInteractable);
                    }

                  
                    done = true;

                    break;
                }
            }

            if (!done)
            {
                DeselectElement();
                InputProcessor.instance.onClickRelease -= OnClickRelease;
                InputProcessor.instance.onProcessClick -= OnProcessClick;

                return;
            }
        }
        else
        {
            // A second short tap on the same element toggles it off.
            if (potentialDeselect)
            {
                potentialDeselect = false;
                DeselectElement();
                InputProcessor.instance.onClickRelease -= OnClickRelease;
                InputProcessor.instance.onProcessClick -= OnProcessClick;
                return;
            }
            // A short tap keeps the selection but drops the release handler, so the item stays
            // selected and the next click is handled by OnProcessClick.
            InputProcessor.instance.onClickRelease -= OnClickRelease;
            if (SelectedElement is UIInteractable)
            {
                InventorySystem.instance.ShowInteractableDescription((UIInteractable)SelectedElement);
            }
        }
    }

    /// <summary>
    /// Handles the click that follows a short-tap selection; the placeable hits are gathered before
    /// the item-switch check.
    /// </summary>
    private void OnProcessClick(Vector2 position)
    {
        if (SelectedElement == null)
        {
            return;
        }
        PlaceInteractable[] hitBaxes = CameraRaycast.instance.CheckPlacable(position);

        // If the item moved to an empty slot, the selection is ended and both handlers are removed.
        if (SelectedElement != null && SelectedElement is UIInteractable
            && UIRaycast.instance.CheckItemSwitch(position, (UIInteractable)SelectedElement))
        {
            DeselectElement();
            InputProcessor.instance.onClickRelease -= OnClickRelease;

            return;
        }

        if( hitBaxes == null )
        {
            return;
        }

        foreach (PlaceInteractable placeInteractable in hitBaxes)
        {
            if (SelectedElement is UIInteractable && ((UIInteractable)SelectedElement).myInteractable != null &&
                placeInteractable != null &&
                placeInteractable.ObjectName == ((UIInteractable)SelectedElement).myInteractable.Name)
            {
                placeInteractable.PlaceObject(((UIInteractable)SelectedElement).myInteractable);
                    
                // On a KeepSelected spot the loop stops and the item stays selected; otherwise the
                // selection ends after the first match.
                if (placeInteractable.KeepSelected)
                {
                    break;
                }
                DeselectElement();
                return;
            }
        }
    }
}
