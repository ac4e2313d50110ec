/*
 * Drives a UI arrow that calls ProcessZoom with -1 and the current node while pressed, and with 1
 * on release; its Image fades in or out depending on canReturn. Start subscribes to the base
 * node's selection event and, 0.1 s later, clears canReturn so the arrow starts hidden and
 * inactive. SelectBaseNode, ActivateArrow and DisableArrowVisual set canReturn afterwards. While
 * the arrow is held, Update raycasts the pointer against the arrow and repeats the -1 or 1 zoom as
 * the pointer re-enters or leaves it. hoveringObject records which zoom was applied last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraZoomArrow : InteractableBase
{
    private Image myImage;
    private float currentOpacity;
    private bool isHolding;

    private bool hoveringObject;

    [SerializeField]
    private GraphicRaycaster caster;

    private bool canReturn = true;

    protected override void Start()
    {
        base.Start();
        CameraManager3D.instance.baseNode.onNodeSelected += SelectBaseNode;
        myImage = GetComponent<Image>();
        // Overrides the initial true value after a short delay, so the arrow fades out unless
        // something re-enables it.
        StartCoroutine(DisableArrow());
    }

    private IEnumerator DisableArrow()
    {
        yield return new WaitForSeconds(0.1f);
        canReturn = false;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        isHolding = true;
        hoveringObject = true;

        if (canReturn)
            CameraManager3D.instance.ProcessZoom(-1, false, false, false, CameraManager3D.instance.currentNode);
            
    }

    private void SelectBaseNode(bool isSelected, CameraNode baseNode)
    {
        // On deselection the arrow is only enabled when the camera can zoom out and zoom is not
        // locked; clearing isHolding stops Update's hover tracking.
        if (!isSelected)
        {
            if (CameraManager3D.instance.CanZoomOut && InteractionManager.instance.GetInteractionMode() != E_InteractionMode.ZoomLocked)
            {
                canReturn = true;
            }

            else
                canReturn = false;
            

            isHolding = false;
            
        }

        else
        {
            // Selecting the base node applies the +1 zoom and clears every flag, so the arrow
            // fades out and ignores releases.
            CameraManager3D.instance.ProcessZoom(1, false, true, true);
            isHolding = false;
            hoveringObject = false;
            canReturn = false;
        }
            
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        // Release acts only while canReturn is set; MoveToBaseNode runs only if the pointer is
        // still over the arrow.
        if (canReturn)
        {
            CameraManager3D.instance.ProcessZoom(1, false, true, true);
            Debug.Log("Leaving: " + canReturn);
            if (hoveringObject)
            {
                CameraManager3D.instance.MoveToBaseNode(false);
            }
            isHolding = false;
            hoveringObject = false;
        }
    }

    public void ActivateArrow()
    {
        canReturn = true;
    }

    public void DisableArrowVisual()
    {
        canReturn = false;
    }

    private void Update()
    {
        if (isHolding)
        {
            // Returning here also skips the opacity fade below while a menu is open.
            if (InteractionManager.instance != null && InteractionManager.instance.menuActive)
                return;

            if (Camera.main != null && caster != null)
            {
                PointerEventData pointer_event_data = new PointerEventData(null);
                pointer_event_data.position = InputProcessor.instance.GetPointerPosition();

                List<RaycastResult> raycast_results = new List<RaycastResult>();
                caster.Raycast(pointer_event_data, raycast_results);

                bool canLeave = false;
                // The pointer counts as over the arrow when any UI raycast hit is this GameObject.
                foreach (RaycastResult rec in raycast_results)
                {
                    if (rec.gameObject == gameObject)
                    {
                        canLeave = true;
                    }
                }

                // Zoom calls happen only when the hover state changes, so each crossing of the
                // arrow's edge triggers one ProcessZoom.
                if (!canLeave && hoveringObject)
                {
                    hoveringObject = false;
                    CameraManager3D.instance.ProcessZoom(1, false, true, true);
                }
                else if (canLeave && !hoveringObject)
                {
                    hoveringObject = true;
                    CameraManager3D.instance.ProcessZoom(-1, false, false, false, CameraManager3D.instance.currentNode);
                }
            }
        }

        if (canReturn)
        {
            // Opacity changes by 3 per second, so a full fade takes about a third of a second.
            currentOpacity = Mathf.Clamp01(currentOpacity + 3f * Time.deltaTime);
        }

        else
        {
            currentOpacity = Mathf.Clamp01(currentOpacity - 3f * Time.deltaTime);
        }

        myImage.color = new Color(1, 1, 1, currentOpacity);
    }
}
