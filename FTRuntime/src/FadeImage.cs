/*
 * Fades an Image and an optional child TMP_Text through their CanvasRenderer alpha, reached
 * through a static instance set in Awake. Fade resets the colours and starts from invisible.
 * FlashBlack and FlashWhite are coroutines that callers must pass to StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FadeImage : MonoBehaviour {

    public static FadeImage instance;
    private void Awake() {
        instance = this;
    }

    public void Fade(float targetAlpha, float duration, bool ignoreTimeScale = true) {
        GetComponent<Image>().color = Color.black;
        if (GetComponentInChildren<TMP_Text>()) {
            GetComponentInChildren<TMP_Text>().color = Color.white;
        }
        // The alpha is zeroed first, so every Fade starts from invisible regardless of targetAlpha
        // or the current state.
        GetComponent<Image>().canvasRenderer.SetAlpha(0);
        if (GetComponentInChildren<TMP_Text>()) {
            GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0);
        }

        GetComponent<Image>().CrossFadeAlpha(targetAlpha, duration, ignoreTimeScale);
        if (GetComponentInChildren<TMP_Text>()) {
            GetComponentInChildren<TMP_Text>().CrossFadeAlpha(targetAlpha, duration, ignoreTimeScale);
        }
    }

    public IEnumerator FlashBlack() {
        // Keeps whatever colour the Image already has, rising to opaque over 0.4 s and fading out
        // over the next 0.4 s.
        GetComponent<Image>().canvasRenderer.SetAlpha(0);
        GetComponent<Image>().CrossFadeAlpha(1, 0.4f, true);
        yield return new WaitForSeconds(0.4f);
        GetComponent<Image>().CrossFadeAlpha(0, 0.4f, true);
    }

    public IEnumerator FlashWhite() {
        GetComponent<Image>().color = Color.white;
        GetComponent<Image>().canvasRenderer.SetAlpha(0);
        GetComponent<Image>().CrossFadeAlpha(1, 0.1f, true);
        yield return new WaitForSeconds(0.1f);
        GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
    }
}
