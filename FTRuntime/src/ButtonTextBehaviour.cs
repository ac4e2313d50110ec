/*
 * Animates a TextMeshPro label on pointer events using fixed values: alpha 1 and scale 1.2 while
 * hovered, and alpha 0.7 and scale 1 after exit. The font material's GLOW_ON keyword is turned on
 * while pressed and off on release or exit. Handlers return early while an attached Button is not
 * interactable, and OnEnable re-checks whether the mouse already hovers this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ButtonTextBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
    [SerializeField]
    Graphic targetGraphic;

    /// <summary>
    /// True only when the enable-time raycast found the pointer here; cleared on exit and disable,
    /// and never set by OnPointerEnter.
    /// </summary>
    public bool pointerOnObj;

    private void OnEnable()
    {
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            //check if mouse is over button when it becomes active again
            var pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, raycastResults);

            pointerOnObj = false;
            // Only a hit on this exact GameObject counts.
            foreach (RaycastResult result in raycastResults)
            {
                if (result.gameObject == this.gameObject)
                {
                    targetGraphic.DOFade(1, .2f);
                    targetGraphic.transform.DOScale(1.2f, 0.2f);
                    pointerOnObj = true;
                }
            }
        }
    }

    private void OnDisable()
    {
        pointerOnObj = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetComponent<Button>() != null)
        {
            if (!GetComponent<Button>().interactable)
            {
                //if button is not interactable, don't do anything
                return;
            }
        }
        targetGraphic.DOFade(1, .2f);
        targetGraphic.transform.DOScale(1.2f, 0.2f);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        if (GetComponent<Button>() != null)
        {
            if (!GetComponent<Button>().interactable)
            {
                //if button is not interactable, don't do anything
                return;
            }
        }
        // Handheld presses stand in for hover, so they raise alpha and scale; on desktop the hover
        // already did that, so pressing shrinks to scale 1 and keeps the alpha.
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {

            targetGraphic.DOFade(1, .2f);
            targetGraphic.transform.DOScale(1.2f, 0.2f);
            // targetGraphic must carry a TextMeshProUGUI, since the glow is switched on its font
            // material.
            targetGraphic.GetComponent<TextMeshProUGUI>().fontMaterial.EnableKeyword("GLOW_ON");
        }
        else
        {
            targetGraphic.transform.DOScale(1f, 0.2f);
            targetGraphic.GetComponent<TextMeshProUGUI>().fontMaterial.EnableKeyword("GLOW_ON");

        }

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (GetComponent<Button>() != null)
        {
            if (!GetComponent<Button>().interactable)
            {
                //if button is not interactable, don't do anything
                return;
            }
        }
        // Release leaves alpha unchanged, so the label stays at full alpha until the pointer
        // exits.
        targetGraphic.transform.DOScale(1f, 0.2f);
        targetGraphic.GetComponent<TextMeshProUGUI>().fontMaterial.DisableKeyword("GLOW_ON");
    }

    public void OnPointerExit(PointerEventData eventData)
    {

        if (GetComponent<Button>() != null)
        {
            if (!GetComponent<Button>().interactable)
            {
                //if button is not interactable, don't do anything
                return;
            }
        }
        targetGraphic.DOFade(0.7f, .2f);
        targetGraphic.transform.DOScale(1f, 0.2f);
        targetGraphic.GetComponent<TextMeshProUGUI>().fontMaterial.DisableKeyword("GLOW_ON");

        pointerOnObj = false;
    }
}
