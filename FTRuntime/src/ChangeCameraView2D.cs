/*
 * Runs a 2D camera view change for as long as the pointer is held on this button. Interact starts
 * the change and marks the hold. While the hold lasts, Update raycasts the pointer against the UI
 * each frame. It resets the transition when the pointer leaves the button and restarts it when the
 * pointer comes back, until StopInteraction clears the hold. An open menu blocks both the start
 * and the per-frame tracking.
 */
using System.Collections.Generic;
using UnityEngine; 
using UnityEngine.EventSystems; 
using UnityEngine.UI;

public class ChangeCameraView2D : InteractableBase
{
    public E_ViewDirection direction = E_ViewDirection.Forward;

    public Camera2DView view;

    /// <summary>
    /// Set by a successful Interact and cleared by StopInteraction; Update tracks hover only while
    /// it is set.
    /// </summary>
    private bool isHolding;


    /// <summary>
    /// Whether the pointer was over the button on the previous frame, so Update acts only when the
    /// pointer enters or leaves rather than on every frame.
    /// </summary>
    private bool hoveringObject;

    [SerializeField]
    private GraphicRaycaster caster;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        if (!canBeInteractedWith)
            return;

        if (InteractionManager.instance != null && InteractionManager.instance.menuActive)
        {
            return;
        }

        CameraManager2D.instance.StartViewChange(direction, view);
        isHolding = true;
        hoveringObject = true;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        isHolding = false;
        hoveringObject = false;
    }

    private void Update()
    {
        if (isHolding)
        {
            if (InteractionManager.instance != null && InteractionManager.instance.menuActive)
            {
                return;
            }

            if (Camera.main && caster != null)
            {
                // The event data is built without an EventSystem; only its position is filled in
                // before the raycast.
                PointerEventData pointerData = new PointerEventData(null);
                pointerData.position = InputProcessor.instance.GetPointerPosition();
                List<RaycastResult> raycastResults = new List<RaycastResult>();
                caster.Raycast(pointerData, raycastResults);

                bool hoverOverButton = false;
                foreach (RaycastResult rayResult in raycastResults)
                {
                    if (rayResult.gameObject == gameObject)
                    {
                        hoverOverButton = true;
                    }
                }

                // Leaving the button cancels the transition once; coming back below restarts it
                // with the same direction and view.
                if (!hoverOverButton && hoveringObject)
                {
                    hoveringObject = false;
                    CameraManager2D.instance.ResetTransition();

                    return;
                }

                if (hoverOverButton && !hoveringObject)
                {
                    hoveringObject = true;
                    CameraManager2D.instance.StartViewChange(direction, view);
                }
            }
        }
    }
}
