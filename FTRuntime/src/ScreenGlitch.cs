/*
 * Drives short screen glitches on this object's material. DoSmallGlitch shakes the camera and, in
 * parallel, randomizes the emission color every 0.05 s and the noise settings every 0.1 s. When it
 * ends, it puts back the values Start cached. Awake publishes the component as the static
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenGlitch : MonoBehaviour
{
    public static ScreenGlitch instance;
    float startNoise;
    Color startColor;
    Vector2 startOffset;
    Material screenMat;
    [SerializeField] List<Color> glitchColors;
    /// <summary>
    /// Shader property names used by Start and by both glitch coroutines.
    /// </summary>
    string emissisonKeyword = "Color_4DC4968A";
    string noiseStrength = "Vector1_E377AF39";
    string noiseTiling = "Vector2_3A3E292C";

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material returns a material instance for this renderer, so other renderers
        // using the same asset are not changed.
        screenMat = GetComponent<Renderer>().material;
        startNoise = screenMat.GetFloat(noiseStrength);
        startColor = screenMat.GetColor(emissisonKeyword);
        startOffset = screenMat.GetVector(noiseTiling);
    }

    public void DoSmallGlitch(List<Color> colorOptions, float duration, float multiplier = 1.0f)
    {
        StartCoroutine(SmallGlitch(colorOptions, duration, multiplier));
    }

    IEnumerator SmallGlitch(List<Color> colorOptions, float duration, float multiplier = 1.0f)
    {
        CameraShake.instance.TraumaOverTime(0.3f * multiplier, 0.3f * multiplier, duration);
        StartCoroutine(GlitchNoise(duration, multiplier));
        // Only the color coroutine is awaited; the noise coroutine ends on its own timer.
        yield return GlitchColor(colorOptions, duration, multiplier);
    }

    IEnumerator GlitchColor(List<Color> colorOptions, float duration, float multiplier = 1.0f)
    {
        float timer = 0.0f;
        // timer counts steps, not real time: a duration of 0.5 gives 10 steps of at least 0.05 s
        // each.
        while (timer < duration)
        {
            timer += 0.05f;
            // Any index can be picked because the upper bound is exclusive; colorOptions needs at
            // least one entry.
            Color tempColor = colorOptions[Random.Range(0, colorOptions.Count)];
            screenMat.SetColor(emissisonKeyword, tempColor * (Random.Range(0.3f, 1.0f)) * multiplier);
            yield return new WaitForSeconds(0.05f);
        }
        screenMat.SetColor(emissisonKeyword, startColor);
    }

    IEnumerator GlitchNoise(float duration, float multiplier = 1.0f)
    {
        float timer = 0.0f;
        while (timer < duration)
        {
            // Steps of 0.1 s: a duration of 0.5 gives 5 noise changes.
            timer += 0.1f;
            float rand = Random.Range(0.5f, 1.0f);
            screenMat.SetFloat(noiseStrength, rand * multiplier);
            screenMat.SetVector(noiseTiling, new Vector2(Random.Range(-5f, 5f) * multiplier, Random.Range(5.0f, 5.0f) * multiplier));
            yield return new WaitForSeconds(0.1f);
        }
        screenMat.SetFloat(noiseStrength, startNoise);
        screenMat.SetVector(noiseTiling, startOffset);
    }

    IEnumerator BigGlitch()
    {
        yield return null;
    }
}
