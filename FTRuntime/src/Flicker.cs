/*
 * Loops forever: three random intensity offsets of up to ±0.1 around the starting value, each held
 * for 0.1 to 0.3 s, then the base intensity restored for 1 to 3 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flicker : MonoBehaviour {

    Light lightToFlicker;

    float startIntensity;

    private void Start() {
        lightToFlicker = GetComponent<Light>();
        // Captured once so the offsets never accumulate.
        startIntensity = lightToFlicker.intensity;
        StartCoroutine(FlickerLight());
    }

    IEnumerator FlickerLight () {
        while(true) {
            for (int i = 0; i < 3; i++) {
                float randomFlicker = Random.Range(-0.1f, 0.1f);
                lightToFlicker.intensity = startIntensity + randomFlicker;

                yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
            }
            lightToFlicker.intensity = startIntensity;

            yield return new WaitForSeconds(Random.Range(1f, 3f));
        }
    }
}
