/*
 * Flickers a volumetric light beam in one of two modes. With flickerOnEnable, each enable flickers
 * the beam on and starts a random flicker loop that OnDisable stops. Otherwise, Start hides the
 * beam until the first processed click, which flickers it on after 0.6 s and starts the same loop.
 * flickerSequence keeps the loop from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VLB;

public class VolumetricLightEffect : MonoBehaviour
{
    VolumetricLightBeam beam;
    [SerializeField] bool activeFlickering = true;
    Coroutine flickerSequence;
    float baseIntensity;
    [SerializeField] bool flickerOnEnable = true;

    private void Awake()
    {
        beam = GetComponent<VolumetricLightBeam>();
    }

    private void Start()
    {
        if (!flickerOnEnable)
        {
            // The handler unsubscribes itself on its first call, so only one click starts the
            // beam.
            InputProcessor.instance.onProcessClick += StartLightBeam;
            beam.enabled = false;
        }
        // OnEnable runs before Start, but Flicker waits at least 3 s before it uses baseIntensity.
        baseIntensity = beam.intensityGlobal;
    }

    public void StartLightBeam(Vector2 position)
    {
        InputProcessor.instance.onProcessClick -= StartLightBeam;
        StartCoroutine(FlickerOnce(0.6f));
        if(flickerSequence == null)
        {
            flickerSequence = StartCoroutine(Flicker());
        }
    }

    IEnumerator Flicker()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(3f, 15f));

            // Gives 2 to 4 dips, because the int upper bound is exclusive.
            int amountFlicker = Random.Range(2, 5);
            for (int i = 0; i < amountFlicker; i++)
            {
                beam.intensityGlobal = Random.Range(0.2f, 1.2f);
                yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));
                beam.intensityGlobal = baseIntensity;
                yield return new WaitForSeconds(Random.Range(0.01f, 0.03f));
            }
        }
    }

    private void OnEnable()
    {
        if (flickerOnEnable)
        {
            StartCoroutine(FlickerOnce());
            if (flickerSequence == null)
            {
                flickerSequence = StartCoroutine(Flicker());
            }
        }
    }

    private void OnDisable()
    {
        if (flickerOnEnable && flickerSequence != null)
        {
            StopCoroutine(flickerSequence);
            flickerSequence = null;
        }
    }

    public IEnumerator FlickerOnce(float delay = 0.0f)
    {
        yield return new WaitForSeconds(delay);

        // Gives 4 or 5 off/on toggles, and each one ends with the beam enabled.
        int amountFlicker = Random.Range(4, 6);
        for (int i = 0; i < amountFlicker; i++)
        {
            beam.enabled = false;
            yield return new WaitForSeconds(Random.Range(0.03f, 0.205f));
            beam.enabled = true;
            yield return new WaitForSeconds(Random.Range(0.01f, 0.03f));
        }
    }
}
