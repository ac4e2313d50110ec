/*
 * Each time the object is enabled, its emission either flickers off and on four or five times (80%
 * chance) or blinks slowly twenty times. A slow blink is 0.3 s dark and 0.5 s lit, so the whole
 * blink run lasts 16 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickerEmissionOnEnable : MonoBehaviour
{
    public Color emissionColor;
    private void OnEnable()
    {
        if (Random.Range(0f, 1f) < 0.8f)
        {
            StartCoroutine(FlickerOnce());
        }
        else
        {
            StartCoroutine(Blink());
        }
    }

    public IEnumerator FlickerOnce()
    {
        // The integer range excludes 6, so this is 4 or 5.
        int amountFlicker = Random.Range(4, 6);

        for (int i = 0; i < amountFlicker; i++)
        {
            GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);
            yield return new WaitForSeconds(Random.Range(0.03f, 0.205f));

            GetComponent<Renderer>().material.SetColor("_EmissionColor", emissionColor);
            yield return new WaitForSeconds(Random.Range(0.01f, 0.03f));
        }
    }

    public IEnumerator Blink()
    {
        for (int i = 0; i < 20; i++)
        {
            GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);
            yield return new WaitForSeconds(0.3f);

            GetComponent<Renderer>().material.SetColor("_EmissionColor", emissionColor);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
