/*
 * Fades the serialized text to half opacity or to full transparency, each tween lasting half a
 * second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    [SerializeField]
    private TMPro.TMP_Text _text;

    public void FadeInVersionNumber()
    {
        _text.DOFade(0.5f, 0.5f);
    }
    public void UnfadeVersioNumber()
    {
        _text.DOFade(0f, 0.5f);
    }
}
