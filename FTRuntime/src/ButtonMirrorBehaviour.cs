/*
 * Replays a ButtonImageBehaviour's hover, press and release animations on a second graphic; that
 * component calls Highlight, Press, Release and Dehighlight from its own pointer handlers. Start
 * must run first: originalScale stays zero until then, so earlier calls would tween the scale to
 * zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonMirrorBehaviour : MonoBehaviour
{
    [SerializeField]
    Graphic targetGraphic;

    Vector3 originalScale = Vector3.zero;
    [SerializeField]
    private Color fadeOutColor = new Color(1, 1, 1, 0.8f);
    [SerializeField]
    private Color highlightColor = Color.white;
    [SerializeField]
    private float highlightScale = 1.2f;
    private void Start()
    {
        targetGraphic.DOColor(fadeOutColor, 0.01f);
        originalScale = targetGraphic.transform.localScale;
    }
    public void Highlight()
    {
        targetGraphic.DOColor(highlightColor, .2f);
        targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);
    }
    public void Press()
    {

        // Same split as the driving button: handheld presses highlight, others drop to the resting
        // scale.
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {

            targetGraphic.DOColor(highlightColor, .2f);
            targetGraphic.transform.DOScale(originalScale * highlightScale, 0.2f);
        }
        else
        {

            targetGraphic.transform.DOScale(originalScale, 0.2f);
        }
    }

    public void Release()
    {

        targetGraphic.transform.DOScale(originalScale, 0.2f);
    }

    public void Dehighlight()
    {
        targetGraphic.DOColor(fadeOutColor, .2f);
        targetGraphic.transform.DOScale(originalScale, 0.2f);
    }

}
