/*
 * Makes groups of TextMeshPro texts share one font size. AutoSizePair lets TMP auto-size textA and
 * textB, then fixes both at the smaller result. AutoSizeList waits for the end of the frame,
 * auto-sizes only the entry in texts with the widest preferred width, and copies its size to every
 * entry and to textCopyFont.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FontAutoSizePair : MonoBehaviour {

    [SerializeField] private TMP_Text textA;
    [SerializeField] private TMP_Text textB;
    [SerializeField] private List<TMP_Text> texts;
    private bool textAInitialDisabled;
    private bool textBInitialDisabled;
    [SerializeField] private TMP_Text textCopyFont;

    public void AutoSizePair () {
        // A disabled text is enabled for the measurement and disabled again afterwards, so its
        // state is kept.
        if(!textA.enabled) {
            textA.enabled = true;
            textAInitialDisabled = true;
        } else {
            textAInitialDisabled = false;
        }

        if (!textB.enabled) {
            textB.enabled = true;
            textBInitialDisabled = true;
        } else {
            textBInitialDisabled = false;
        }

        textA.enableAutoSizing = true;
        textB.enableAutoSizing = true;

        // ForceMeshUpdate runs the auto-size pass now, so fontSize holds the fitted value on the
        // next line.
        textA.ForceMeshUpdate(false, false);
        textB.ForceMeshUpdate(false, false);

        var aSize = textA.fontSize;
        var bSize = textB.fontSize;

        textA.enableAutoSizing = false;
        textB.enableAutoSizing = false;

        // For example, fitted sizes of 36 and 28 leave both texts at 28.
        textA.fontSize = Mathf.Min(aSize, bSize);
        textB.fontSize = Mathf.Min(aSize, bSize);

        if (textAInitialDisabled) {
            textA.enabled = false;
        }

        if (textBInitialDisabled) {
            textB.enabled = false;
        }
    }

    public void AutoSizeList () {
        StartCoroutine(AutoSizeListDelay());
    }

    public IEnumerator AutoSizeListDelay () {
        yield return new WaitForEndOfFrame();

        int widestText = 0;
        float widestTextWidth = 0;
        for (int i = 0; i < texts.Count; i++) {
            var currentWidth = texts[i].preferredWidth;
            // The strict comparison keeps the first of equal widths. texts needs at least one
            // entry, because index 0 is used when no width exceeds 0.
            if (currentWidth > widestTextWidth) {
                widestTextWidth = currentWidth;
                widestText = i;
            }
        }

        texts[widestText].enableAutoSizing = true;
        texts[widestText].ForceMeshUpdate(false, false);
        var fontSize = texts[widestText].fontSize;
        texts[widestText].enableAutoSizing = false;

        for (int i = 0; i < texts.Count; i++) {
            texts[i].fontSize = fontSize;
        }
        if(textCopyFont != null) {
            textCopyFont.fontSize = fontSize;
        }
    }
}
