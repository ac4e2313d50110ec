/*
 * Makes a group of renderers flicker their emission together in bursts. The first renderer's
 * emission colour, read at start, is the base for all of them. Each burst scales that base up or
 * down at random, then restores it and pauses. Clearing allowFlicker ends the loop at the start of
 * the next cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickerEmission : MonoBehaviour
{
    [SerializeField] private List<Renderer> renderersToFlicker;

    private Color startColor;

    public float minIntensity = -0.2f;
    public float maxIntensity = 0.1f;
    public float minFlickerAmount = 1;
    public float maxFlickerAmount = 4;

    public float minDelay = 3;
    public float maxDelay = 5;

    public float minInterval = 0.05f;
    public float maxInterval = 0.1f;

    public bool allowFlicker = true;

    [SerializeField] private bool flickerOnStart;

    private void Start()
    {
        startColor = renderersToFlicker[0].material.GetColor("_EmissionColor");

        if (flickerOnStart)
        {
            StartFlicker();
        }
    }

    public void StartFlicker()
    {
        StartCoroutine(FlickerLight());
    }

    IEnumerator FlickerLight()
    {
        while (allowFlicker)
        {

            float randomNmbr = Random.Range(minFlickerAmount, maxFlickerAmount);

            // The float count gives 1 to 4 steps; for example, a draw of 2.3 runs three.
            for (int i = 0; i < randomNmbr; i++)
            {
                float random = Random.Range(minIntensity, maxIntensity);


                foreach (Renderer renderer in renderersToFlicker)
                {
                    // With the default range, this scales the base by 80% to 110%.
                    renderer.material.SetColor("_EmissionColor", new Color(startColor.r, startColor.g, startColor.b, startColor.a) * (1 + random));

                }

                yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
            }

            foreach (Renderer renderer in renderersToFlicker)
            {
                renderer.material.SetColor("_EmissionColor", startColor);

            }

            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
        }
    }
}
