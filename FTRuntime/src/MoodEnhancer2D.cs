/*
 * Drives screen-wide mood effects for a 2D scene: a UI vignette tint, the colour filter of a
 * post-processing Volume's ColorAdjustments, and a black overlay image used for random flickers
 * and single light bounces. Each effect is changed by a coroutine whose handle is kept in a field.
 * Starting a change stops both the running lerp and the running reset for the same target, so at
 * most one routine writes the vignette and one writes the colour filter. Other code reaches the
 * component through the static instance set in Awake. Resets return to the vignette alpha read in
 * Start and the serialized base scene colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class MoodEnhancer2D : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so the component that wakes last is the one reached.
    /// </summary>
    public static MoodEnhancer2D instance;
    
    [SerializeField] private Image vignette;
    [SerializeField] private Volume postFXVolume;

    [SerializeField] private Image flickerImg;
    private Coroutine flickerScene;
    private float baseVignetteAlpha;
    private bool flickering;

    [SerializeField] private Color baseSceneColor;
    
    private Coroutine lerpSceneRoutine;
    private Coroutine lerpVignetteRoutine;
    private Coroutine disableLerpSceneRoutine;
    private Coroutine disableLerpVignetteRoutine;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Captured before any lerp runs, so DisableVignette can restore this alpha later.
        baseVignetteAlpha = vignette.color.a;
        StartFlickerScene();
        // A 0.01s lerp sets the filter to the base colour almost at once.
        LerpSceneColor(baseSceneColor, 0.01f);
    }

    public void LerpVignette(Color colorToLerpTo, float lerpDuration = 1f)
    {
        if (lerpVignetteRoutine != null)
        {
            StopCoroutine(lerpVignetteRoutine);
        }
        if (disableLerpVignetteRoutine != null)
        {
            StopCoroutine(disableLerpVignetteRoutine);
        }
        lerpVignetteRoutine = StartCoroutine(LerpVignetteSequence(colorToLerpTo, lerpDuration));
    }

    public void LerpSceneColor(Color colorToLerpTo, float lerpDuration)
    {
        if (lerpSceneRoutine != null)
        {
            StopCoroutine(lerpSceneRoutine);
        }
        if (disableLerpSceneRoutine != null)
        {
            StopCoroutine(disableLerpSceneRoutine);
        }
        lerpSceneRoutine = StartCoroutine(LerpSceneColorSequence(colorToLerpTo, lerpDuration));
    }

    public void DisableVignette(float duration = 1f)
    {
        if (disableLerpVignetteRoutine != null)
        {
            StopCoroutine(disableLerpVignetteRoutine);
        }
        if (lerpVignetteRoutine != null)
        {
            StopCoroutine(lerpVignetteRoutine);
        }
        disableLerpVignetteRoutine = StartCoroutine(DisableVignetteLerp(duration));
    }

    public void DisableColor(float duration = 1f)
    {
        if (disableLerpSceneRoutine != null)
        {
            StopCoroutine(disableLerpSceneRoutine);
        }
        if (lerpSceneRoutine != null)
        {
            StopCoroutine(lerpSceneRoutine);
        }
        disableLerpSceneRoutine = StartCoroutine(DisableColorLerp(duration));
    }

    public void StopFlickerScene()
    {
        StopCoroutine(flickerScene);
        flickerScene = null;
        // Clears the overlay in case the flicker was stopped partway through a dip.
        flickerImg.color = new Color(0, 0, 0, 0);
        flickering = false;
    }
    
    public void StartFlickerScene()
    {
        if (flickerScene != null)
        {
            StopFlickerScene();
        }

        flickerScene = StartCoroutine(FlickerSceneSequence());
        flickering = true;
    }

    public void BounceLight()
    {
        StartCoroutine(BounceLightSequence());
    }

    private IEnumerator LerpVignetteSequence(Color colorToLerpTo, float lerpDuration)
    {
        float lerpTimer = 0f;
        Color startColor = vignette.color;
        // Color.Lerp clamps its factor, so the last pass lands exactly on the target. A duration
        // of 0 or less skips the loop and leaves the colour unchanged.
        while (lerpTimer < lerpDuration)
        {
            lerpTimer += Time.deltaTime;
            vignette.color = Color.Lerp(startColor, colorToLerpTo, lerpTimer / lerpDuration);
            yield return null;
        }
    }

    private IEnumerator FlickerSceneSequence()
    {
        yield return new WaitForSeconds(Random.Range(3f, 12f));

        while (true)
        {
            // The bound is rolled again on every check. The first dip always happens, since the
            // smallest roll is 1; a second follows with odds 2 in 3 and a third with 1 in 3, and
            // there are never more than three.
            for (int i = 0; i < Random.Range(1, 4); i++)
            {
                float val = Random.Range(0.05f, 0.2f);
                flickerImg.color = new Color(0f, 0f, 0f, val);
                yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
                flickerImg.color = new Color(0f, 0f, 0f, 0f);
                yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
            }

            yield return new WaitForSeconds(Random.Range(3f, 12f));
        }
    }

    private IEnumerator LerpSceneColorSequence(Color colorToLerpTo, float lerpDuration)
    {
        float lerpTimer = 0f;
        postFXVolume.profile.TryGet<ColorAdjustments>(out var colorAdjustment);
        // If the profile has no ColorAdjustments override, the routine ends and the colour is left
        // as is.
        if (colorAdjustment == null)
        {
            yield break;
        }

        Color startColor = colorAdjustment.colorFilter.value;
        while (lerpTimer < lerpDuration)
        {
            lerpTimer += Time.deltaTime;
            colorAdjustment.colorFilter.value = Color.Lerp(startColor, colorToLerpTo, lerpTimer / lerpDuration);
            yield return null;
        }
    }

    private IEnumerator DisableVignetteLerp(float lerpDuration)
    {
        float lerpTimer = 0f;
        Color startColor = vignette.color;
        while (lerpTimer < lerpDuration)
        {
            lerpTimer += Time.deltaTime;
            vignette.color = Color.Lerp(startColor, new Color(0f, 0f, 0f, baseVignetteAlpha), lerpTimer / lerpDuration);
            yield return null;
        }

        // Sets the end value directly, so it is exact even when the duration is 0 or less and the
        // loop never runs.
        vignette.color = new Color(0f, 0f, 0f, baseVignetteAlpha);
    }

    private IEnumerator DisableColorLerp(float lerpDuration)
    {
        float lerpTimer = 0f;
        postFXVolume.profile.TryGet<ColorAdjustments>(out var colorAdjustment);
        Color startColor = colorAdjustment.colorFilter.value;
        while (lerpTimer < lerpDuration)
        {
            lerpTimer += Time.deltaTime;
            colorAdjustment.colorFilter.value = Color.Lerp(startColor, baseSceneColor, lerpTimer / lerpDuration);
            yield return null;
        }

        // Sets the end value directly, so the base colour is reached even when the loop is
        // skipped.
        colorAdjustment.colorFilter.value = baseSceneColor;
    }

    private IEnumerator BounceLightSequence()
    {
        // A bounce ends the random flicker and does not restart it; StartFlickerScene must be
        // called to resume it.
        if (flickering)
        {
            StopFlickerScene();
        }
        
        float lerpTimer = 0f;
        Color startColor = new Color(0f, 0f, 0f, 0f);
        
        while (lerpTimer < 1f)
        {
            // Darkens to 0.4 alpha in about 1/8s; the second loop then clears it over about 0.5s.
            lerpTimer += Time.deltaTime * 8;
            flickerImg.color = Color.Lerp(startColor, new Color(0f, 0f, 0f, 0.4f), lerpTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        
        lerpTimer = 0f;
        while (lerpTimer < 1f)
        {
            lerpTimer += Time.deltaTime * 2;
            flickerImg.color = Color.Lerp(new Color(0f, 0f, 0f, 0.4f), new Color(0f, 0f, 0f, 0f), lerpTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
}
