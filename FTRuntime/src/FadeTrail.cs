/*
 * Fades a TrailRenderer's colours to transparent white, and can restore the colours captured in
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeTrail : MonoBehaviour {

    [SerializeField] private TrailRenderer trail;
    private Color startColor;
    private Color endColor;
    private Coroutine fade;

    private void Start() {
        startColor = trail.startColor;
        endColor = trail.endColor;
    }

    public void FadeOutTrail() {
        // Stopping any earlier fade keeps only one coroutine writing the colours.
        if (fade != null) {
            StopCoroutine(fade);
        }
        fade = StartCoroutine(FadeSeq());
    }

    private IEnumerator FadeSeq () {
        float timer = 0;
        while(timer < 1) {
            // Five times real speed gives about 0.2 s, and Color.Lerp clamps, so the last step
            // lands exactly on transparent.
            timer += Time.deltaTime * 5;
            trail.startColor = Color.Lerp(startColor, new Color(1, 1, 1, 0), timer);
            trail.endColor = Color.Lerp(endColor, new Color(1, 1, 1, 0), timer);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    public void SetStartColors () {
        // Leaves any running fade untouched.
        trail.startColor = startColor;
        trail.endColor = endColor;
    }
}
