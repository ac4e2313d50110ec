/*
 * Controls a title overlay. Start paints the Image black, disables the CameraManager3D singleton
 * and fades in the texts under the first child over 1.2 s. When startOnTap is set, the first mouse
 * press runs StartSequence, which clears the overlay and re-enables the camera manager.
 * StartSequenceEnd does the same after a one-second wait. EndSequence fades back to black, zooms
 * in, then loads build index 4.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeOnStart : MonoBehaviour {

    public static FadeOnStart instance;

    [SerializeField] private bool startOnTap = true;

    private CameraManager3D cameraManager;

    private bool hasStarted;
    private bool hasEnded;

    private void Awake() {
        instance = this;
    }

    void Start() {
        GetComponent<Image>().color = Color.black;
        // Cached here, so the sequences that re-enable it need Start to have run first.
        cameraManager = CameraManager3D.instance;
        cameraManager.enabled = false;

        foreach (TMP_Text tMP_Text in transform.GetChild(0).GetComponentsInChildren<TMP_Text>()) {
            tMP_Text.GetComponent<CanvasRenderer>().SetAlpha(0);
            if (tMP_Text.GetComponent<TMP_Text>()) {
                tMP_Text.GetComponent<TMP_Text>().CrossFadeAlpha(1, 1.2f, true);
            }
        }
    }

    private void Update() {
        // GetMouseButton is true while the button is held, and hasStarted limits this to a single
        // run.
        if(Input.GetMouseButton(0) && !hasStarted && startOnTap) {
            hasStarted = true;
            StartCoroutine(StartSequence());
            return;
        }
    }

    public IEnumerator StartSequence() {
        GetComponent<Image>().CrossFadeAlpha(0, 1f, true);
        foreach (TMP_Text tMP_Text in GetComponentsInChildren<TMP_Text>()) {
            tMP_Text.CrossFadeAlpha(0, 0.2f, true);
        }
        cameraManager.enabled = true;
        yield return new WaitForSeconds(1f);
    }

    public IEnumerator StartSequenceEnd() {
        yield return new WaitForSeconds(1f);
        GetComponent<Image>().CrossFadeAlpha(0, 1f, true);
        cameraManager.enabled = true;
    }

    public IEnumerator EndSequence() {
        yield return new WaitForSeconds(.6f);

        GetComponentInParent<Canvas>().enabled = true;
        GetComponent<Image>().CrossFadeAlpha(1, .4f, true);
        float timer = 0;
        while(timer < .8f) {
            // The timer grows at 1.5 times real speed, so over about 0.53 s the view narrows from
            // 60 toward 16 degrees.
            Camera.main.fieldOfView = 60 - (timer * 55);
            timer += Time.deltaTime * 1.5f;
            yield return null;
        }
        yield return new WaitForSeconds(.8f);
        Camera.main.fieldOfView = 60;
        SceneManager.LoadScene(4);
        yield return null;
    }
}
