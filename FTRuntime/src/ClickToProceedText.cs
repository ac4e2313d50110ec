/*
 * Runs a click-to-advance intro. Each mouse press starts SwitchText unless a step is still
 * running, which switchRoutine tracks. The first step crossfades image1 out and image2 in, and the
 * second fades image2 out and starts EndEffect. Later steps fade the current entry of tMP_Texts
 * out and the next one in; after the last entry they reveal pathText and start EndEffect.
 * EndEffect preloads build index 2 and activates it once loading is done.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClickToProceedText : MonoBehaviour {

    [SerializeField] private List<GameObject> tMP_Texts;
    private Coroutine switchRoutine;
    private int currentIndex = 0;
    private bool pathsShown = false;
    private bool pathsShown2 = false;

    [SerializeField] private TMP_Text pathText;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TMP_Text pathText2;
    [SerializeField] private Image backgroundImage2;
    [SerializeField] private Image table;
    [SerializeField] private GameObject letter1;
    [SerializeField] private GameObject letter2;
    [SerializeField] private TMP_Text finalText;
    private bool done;
    [SerializeField] private GameObject image1;
    [SerializeField] private GameObject image2;
    private int imageCount = 0;

    private void Start() {

        // Both images and the first text start invisible, and only image1 fades in, over 0.5 s.
        image1.GetComponent<Image>().canvasRenderer.SetAlpha(0);
        image1.GetComponent<Image>().canvasRenderer.SetAlpha(0);
        image2.GetComponent<Image>().canvasRenderer.SetAlpha(0);
        image1.GetComponent<Image>().CrossFadeAlpha(1, 0.5f, true);

        tMP_Texts[0].GetComponent<TMP_Text>().canvasRenderer.SetAlpha(0);
    }

    void Update() {
        if (Input.GetMouseButtonDown(0) && switchRoutine == null) {
            switchRoutine = StartCoroutine(SwitchText());
        }
    }

    private IEnumerator SwitchText() {
        if (imageCount < 1) {
            imageCount++;
            image1.GetComponent<Image>().CrossFadeAlpha(0, 0.5f, true);
            // Each 0.55 s wait outlasts the 0.5 s crossfade, so fades never overlap.
            yield return new WaitForSeconds(0.55f);
            image2.GetComponent<Image>().CrossFadeAlpha(1, 0.5f, true);
            yield return new WaitForSeconds(0.55f);
            switchRoutine = null;
            yield break;
        }

        if (imageCount < 2) {
            imageCount++;
            image2.GetComponent<Image>().CrossFadeAlpha(0, 0.5f, true);
            yield return new WaitForSeconds(0.55f);
            switchRoutine = StartCoroutine(EndEffect());
            yield return new WaitForSeconds(0.55f);
            yield break;
        }

        if (currentIndex < tMP_Texts.Count) {
            tMP_Texts[currentIndex].GetComponent<TMP_Text>().CrossFadeAlpha(0f, 0.5f, true);
            yield return new WaitForSeconds(0.55f);
        }

        currentIndex++;
        if (currentIndex < tMP_Texts.Count) {
            var nextText = tMP_Texts[currentIndex].GetComponent<TMP_Text>();
            // The colour is forced to white and the alpha zeroed so the crossfade always starts
            // from invisible.
            nextText.color = Color.white;
            nextText.canvasRenderer.SetAlpha(0);
            nextText.CrossFadeAlpha(1f, 0.5f, true);
            yield return new WaitForSeconds(0.5f);
        }
        else if (!pathsShown) {
            backgroundImage.CrossFadeAlpha(0, 0.5f, true);
            pathText.gameObject.SetActive(false);
            // Switching the object off and on again re-runs its OnDisable and OnEnable.
            pathText.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            // pathsShown keeps this reveal from running a second time.
            pathsShown = true;
            StartCoroutine(EndEffect());
            yield return new WaitForSeconds(0.5f);
        }

        switchRoutine = null;
    }

    IEnumerator EndEffect() {
        AsyncOperation load = SceneManager.LoadSceneAsync(2);
        yield return null;
        // While activation is held, Unity stops load.progress at 0.9 until allowSceneActivation is
        // set true, which is the point this loop waits for.
        load.allowSceneActivation = false;

        while(load.progress < 0.9f) {
            yield return null;
        }
        load.allowSceneActivation = true;
    }
}
