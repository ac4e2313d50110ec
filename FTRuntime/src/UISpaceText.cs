/*
 * Shows a line of text in a UI bubble and then hides it again. ShowText sizes the background to
 * the laid-out text and starts RevealText, whose coroutine is kept in textShowing. While
 * textShowing is set, further calls start nothing and only set interrupted, which cuts the closing
 * hold short. A camera view change, heard through CameraManager2D if one exists at Start, stops
 * the reveal and fades out at once unless ViewOverride is set. The end of a full reveal clears
 * ViewOverride.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISpaceText : MonoBehaviour
{
    public static UISpaceText instance;
    [SerializeField]
    private TMPro.TMP_Text talkText;

    [SerializeField]    
    private RectTransform background;

    public Coroutine textShowing = null;

    public bool ViewOverride = false;

    private bool interrupted = false;

    private void Awake() {
        instance = this;
    }

    private void Start() {
        if(CameraManager2D.instance != null) {
            CameraManager2D.instance.onViewChanged += CheckView;
        }
    }

    private void CheckView(Camera2DView view) {
        if(textShowing != null && !ViewOverride) {
            StopCoroutine(textShowing);
            talkText.DOColor(new Color(1, 1, 1, 0), 0.1f).SetEase(Ease.OutCirc);
            background.DOScaleX(0, 0.1f).SetEase(Ease.OutCirc);            
            textShowing = null;
            interrupted = false;
           
        }
    }

    public void ShowText(string text, bool fasterText = false) {
        // With nothing showing, an empty string still sets interrupted, so the next text skips its
        // 3-second hold.
        if ((textShowing == null) && (text != "")) {
            talkText.text = text;
            // All characters are made visible before the mesh update so textBounds measures the
            // whole text; extents of 100 by 15 give a 220 by 40 background.
            talkText.maxVisibleCharacters = talkText.text.Length;
            talkText.ForceMeshUpdate();           
            background.sizeDelta = new Vector2(talkText.textBounds.extents.x * 2 + 20, talkText.textBounds.extents.y * 2 + 10);
            textShowing = StartCoroutine(RevealText(text, fasterText));
        }
        else {
            interrupted = true;
        }

    }

    IEnumerator RevealText(string textString, bool fasterText = false){
        background.DOKill();
        talkText.DOKill();
        talkText.maxVisibleCharacters = 0;
        background.DOScaleX(1, 0.2f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);
        talkText.DOColor(Color.white, 0.2f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);

        int currentCount = 0;

        // One character per step: 40 characters take 2 s, or 0.8 s with fasterText.
        while (currentCount < textString.Length) {
            talkText.maxVisibleCharacters = ++currentCount;
            if (!fasterText)
                yield return new WaitForSeconds(0.05f);
            else
                yield return new WaitForSeconds(0.02f);
        }

        talkText.text = textString;

        yield return new WaitForSeconds(1f);

        for (float timer = 0; timer < 3; timer += Time.deltaTime) {
            if (interrupted)
                break;
            yield return null;
        }

        talkText.DOColor(new Color(1,1,1,0), 0.4f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);
        background.DOScaleX(0, 0.2f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(0.2f);

        interrupted = false;
        textShowing = null;
        ViewOverride = false;
    }
}
