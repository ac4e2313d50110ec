/*
 * Fades a panel's CanvasGroup in, then fades in a list of graphics one after another in a single
 * DOTween sequence, and switches the buttons among those graphics on or off together. Graphics
 * with no Button on themselves or their parent fade to full alpha. Button images, and graphics
 * whose parent holds a Button, stop at 0.7. Buttons are switched on only through the last list
 * entry, so the order of the serialized list decides when the buttons become usable.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntroContent : MonoBehaviour
{
    /// <summary>
    /// A graphic without its own Button always has its parent checked for one, so such entries need
    /// a parent transform.
    /// </summary>
    [SerializeField] private List<Graphic> graphics;

    /// <summary>
    /// Example with fadeDelay 1, wait 0.5, and two texts followed by a button: the panel fades from
    /// 0.5 to 1.5 s, the texts from 1.5 to 2.5 s and from 2.7 to 3.7 s, and the button from 3.9 to
    /// 4.9 s, after which the buttons are enabled.
    /// </summary>
    public void FadeInContent(float fadeDelay, float wait = 0)
    {
        Sequence sequence = DOTween.Sequence();
        // Zero-length fades snap alpha to 0 while the sequence is being built, so nothing shows
        // before its own step.
        GetComponent<CanvasGroup>().DOFade(0, 0);
        sequence.AppendInterval(wait);
        sequence.Append(GetComponent<CanvasGroup>().DOFade(1, fadeDelay));

        foreach (Graphic graphic in graphics)
        {
            graphic.DOFade(0, 0);
            if (graphic.GetComponent<Button>() == null && graphic.transform.parent.GetComponent<Button>() == null)
            {
                sequence.Append(graphic.DOFade(1, fadeDelay));
                sequence.AppendInterval(0.2f);
            }
            else
            {
                // IndexOf returns the first match. Only the last entry can enable the buttons, so
                // if the last entry is not button-like, this method never enables them.
                if (graphics.IndexOf(graphic) == graphics.Count - 1)
                {
                    if(graphic.name != "AnywhereBtn")
                    {
                        sequence.Append(graphic.DOFade(.7f, fadeDelay).OnComplete(() =>
                        {
                            EnableButtonAfterFade();
                        }));
                    }
                    else
                    {
                        // When the last entry is "AnywhereBtn", it gets no fade step, and the
                        // buttons are enabled at once while the sequence is built, not after the
                        // fades finish.
                        EnableButtonAfterFade();
                    }
                }
                else
                {
                    sequence.Append(graphic.DOFade(.7f, fadeDelay));
                    sequence.AppendInterval(0.2f);
                }
            }
        }
    }

    private void EnableButtonAfterFade()
    {
        foreach (Graphic graphic in graphics)
        {
            if (graphic.GetComponent<Button>() != null)
            {

                graphic.GetComponent<Button>().interactable = true;
                if (graphic.name != "AnywhereBtn")
                {
                    graphic.GetComponent<ButtonImageBehaviour>().enabled = true;
                }

            }
            else if (graphic.transform.parent.GetComponent<Button>() != null)
            {
                graphic.transform.parent.GetComponent<Button>().interactable = true;
                graphic.transform.parent.GetComponent<ButtonTextBehaviour>().enabled = true;
            }
        }
    }

    public void DisableButtonsInContent()
    {
        foreach (Graphic graphic in graphics)
        {
            if (graphic.GetComponent<Button>() != null)
            {

                graphic.GetComponent<Button>().interactable = false;
                if(graphic.name != "AnywhereBtn")
                {
                    graphic.GetComponent<ButtonImageBehaviour>().enabled = false;
                }

            }
            else if (graphic.transform.parent.GetComponent<Button>() != null)
            {
                graphic.transform.parent.GetComponent<Button>().interactable = false;
                graphic.transform.parent.GetComponent<ButtonTextBehaviour>().enabled = false;
            }
        }
    }
}
