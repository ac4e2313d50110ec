/*
 * Animates a button's graphic with DOTween in response to pointer events: it brightens and
 * enlarges the graphic on hover or on a handheld press, shrinks it on press or release, and fades
 * it back on exit. Each step is forwarded to an optional ButtonMirrorBehaviour so a second graphic
 * follows along. Every pointer handler returns early while an attached Button is not interactable.
 * Start records the graphic's resting scale, which later scale targets multiply. HighLightButton
 * and StopHighLight run a separate pulsing color loop through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonImageBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
    [SerializeField]
    Graphic targetGraphic;
    public bool dontScaleDownOnClick;
    public bool dontDehighlightOnRelease;

    /// <summary>
    /// Set between pointer down and up; lets OnPointerExit keep the highlight while the button is
    /// held.
    /// </summary>
    bool isPressed;
    [SerializeField]
    ButtonMirrorBehaviour mirrorBehaviour;

    /// <summary>
    /// Stays Vector3.one until Start copies the real scale; OnEnable runs before Start, so the
    /// first enable scales from one rather than from the authored scale.
    /// </summary>
    private Vector3 originalScale = Vector3.one;

    [SerializeField]
    private Color fadeOutColor = new Color(1, 1, 1, 0.8f);
    [SerializeField]
    private Color highlightColor = Color.white;
    [SerializeField]
    private float highlightScale = 1.2f;
    [SerializeField]
    private bool useOriginalScale = true;

    Coroutine highlightRoutine = null;


    public bool pointerOnObj;

    public bool isHighlighting;

    private void OnEnable()
    {
        // Hover cannot be detected on handheld devices, so this check only runs elsewhere.
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            //check if mouse is over button when it becomes active again
            var pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, raycastResults);

            pointerOnObj = false;
            // Only a hit on this exact GameObject counts, not a hit on a child.
            foreach (RaycastResult result in raycastResults)
            {
                if (result.gameObject == this.gameObject)
                {
                    targetGraphic.DOColor(highlightColor, .2f);
                    if (useOriginalScale)
                    {
                        targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);
                    }
                    else
                    {

                        // The float overload sets all three axes to highlightScale, e.g. 1.2,
                        // ignoring the stored scale.
                        targetGraphic.transform.DOScale(highlightScale, 0.2f);
                    }

                    pointerOnObj = true;
                }
            }
        }
    }

    private void Start()
    {

        //store the original scale of the graphic
        originalScale = targetGraphic.transform.localScale;

        // A non-interactable Button skips the initial fade, leaving the graphic at its authored
        // color.
        if (GetComponent<Button>() != null)
        {
            if (!GetComponent<Button>().interactable)
            {
                //if button is not interactable, don't do anything
                return;
            }
        }
        //start fade out
        targetGraphic.DOColor(fadeOutColor, 0.01f);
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
        targetGraphic.DOColor(highlightColor, .2f);
        targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);

        if (mirrorBehaviour != null)
        {
            mirrorBehaviour.Highlight();
        }
        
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

        isPressed = true;
        // Touch screens have no hover, so the press itself highlights and enlarges; on desktop the
        // hover already did that, so pressing drops back to the resting scale.
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {

            targetGraphic.DOColor(highlightColor, .2f);
            targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);
            if (mirrorBehaviour != null)
            {
                mirrorBehaviour.Press();
            }
        }
        else
        {
            targetGraphic.transform.DOScale(originalScale, 0.2f);
            if (mirrorBehaviour != null)
            {
                mirrorBehaviour.Press();
            }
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

        isPressed = false;
        // Example: with a resting scale of 1 and highlightScale 1.2, release returns to 1.2 when
        // dontScaleDownOnClick is set, else to 1.
        if (dontScaleDownOnClick)
        {

            targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);
        }
        else
        {

            targetGraphic.transform.DOScale(originalScale, 0.2f);
        }

        // Only this flag fades the color here; without it the color stays until OnPointerExit.
        if (dontDehighlightOnRelease)
        {
            targetGraphic.DOColor(fadeOutColor, .2f);
        }
        if (mirrorBehaviour != null)
        {
            mirrorBehaviour.Release();
        }
        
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

        // While the button is held with dontDehighlightOnRelease set, leaving keeps the highlight,
        // and the release fades it instead.
        if (dontDehighlightOnRelease && isPressed) return;
        targetGraphic.DOColor(fadeOutColor, .2f);
        targetGraphic.transform.DOScale(originalScale, 0.2f);

        if (mirrorBehaviour != null)
        {
            mirrorBehaviour.Dehighlight();
        }
        
    }

    /// <summary>
    /// Resets to the faded resting look before enabling, so the OnEnable check can re-highlight if
    /// the pointer is already over the button.
    /// </summary>
    public void EnableImageBehaviour()
    {
        targetGraphic.DOColor(fadeOutColor, .2f);
        targetGraphic.transform.DOScale(originalScale, 0.2f);
        this.enabled = true;
    }

    public void HighLightButton()
    {
        isHighlighting = true;
        highlightRoutine = StartCoroutine(Highlight());
    }

    /// <summary>
    /// Does nothing unless HighLightButton started a loop; afterwards the color settles on
    /// highlightColor rather than the faded color.
    /// </summary>
    public void StopHighLight()
    {
        if (isHighlighting && highlightRoutine != null)
        {
            StopCoroutine(highlightRoutine);
            isHighlighting = false;
            targetGraphic.DOKill();
            targetGraphic.DOColor(highlightColor, .2f);
        }
    }

    /// <summary>
    /// Pulses between white at alpha 0.3 and highlightColor, half a second each way, until
    /// isHighlighting is cleared.
    /// </summary>
    IEnumerator Highlight()
    {
        
        targetGraphic.DOKill();
        while (isHighlighting)
        {
            targetGraphic.DOColor(new Color(1f, 1f, 1f, 0.3f), 0.5f);
            yield return new WaitForSeconds(0.5f);
            targetGraphic.DOColor(highlightColor, 0.5f);
            yield return new WaitForSeconds(0.5f);

        }
    }
}
