/*
 * Plays a one-shot transition on the first click after the overlay is active. It jumps the camera
 * to a fixed pose, sets a strong bloom, and eases it back to threshold 1.5 and intensity 1. Click
 * gating and auto-load skipping match Transition2D3DOut, except that a missing RemoveOverlay here
 * lets the click through. ChangeSpriteColor and FlickerScene are separate coroutines working on
 * the same fields.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using System.Collections;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Transition3D2DOut : MonoBehaviour
{
    
    [SerializeField] private Volume postFXVolume;
    [SerializeField] private List<SpriteRenderer> spritesToChange;
    [SerializeField] private Image vignette;
    [SerializeField] private Transform cube;
    [SerializeField] private Transform cam;
    
    [SerializeField] private RemoveOverlay overlay;
    private void Start()
    {
        InputProcessor.instance.onProcessClick += Clicked;
    }

    private void Clicked(Vector2 position)
    {
        // A scene without RemoveOverlay proceeds on the first click. A scene that has one waits
        // until it is activated and keeps the subscription.
        if (FindObjectOfType<RemoveOverlay>() != null && FindObjectOfType<RemoveOverlay>().activated == false)
            return;

        InputProcessor.instance.onProcessClick -= Clicked;
        if (Serializer.instance)
        {
            object autoSaveV = Serializer.instance.GetSetting("AutoLoad");
            if(((autoSaveV != null) && autoSaveV.ToString() == "true") || Serializer.instance.IsLoadingFromAutoSave)
                return;
        }
        
        StartTransitionOut();
    }
    
    private void StartTransitionOut()
    {
        cam.transform.position = new Vector3(-10f, -.22f, 0.75f);
        postFXVolume.profile.TryGet(out Bloom bloom);
        bloom.threshold.value = 0.75f;
        bloom.intensity.value = 7;
        // The bloom starts at threshold 0.75 and intensity 7 and holds through the 1 s wait at the
        // top of DecreaseBloom.
        StartCoroutine(DecreaseBloom());
    }
    
    IEnumerator ChangeSpriteColor()
    {
        float lerpTimer = 0;
        while (lerpTimer < 1)
        {
            lerpTimer += Time.deltaTime * 0.3f;
            foreach (SpriteRenderer sprite in spritesToChange)
            {
                // Tints from a blue-green toward white while the vignette fades from black to
                // clear over about 3.3 s. With an empty list the vignette is not touched.
                sprite.color = Color.Lerp(new Color(0.25f, 0.41f, 0.43f), Color.white, lerpTimer);
                vignette.color = Color.Lerp(Color.black, new Color(0f, 0f, 0f, 0), lerpTimer);

            }

            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    IEnumerator DecreaseBloom()
    {
        yield return new WaitForSeconds(1f);
        postFXVolume.profile.TryGet(out Bloom bloom);
        float postFXTimer = 0;
        float bloomIntens = bloom.intensity.value;
        float bloomThres = bloom.threshold.value;
        while (postFXTimer < 1)
        {
            // At 0.6 per second the ease back takes about 1.7 s. Start values are read after the
            // wait, so whatever the bloom holds then is the origin.
            postFXTimer += Time.deltaTime * 0.6f;
            bloom.threshold.value = Mathf.Lerp(bloomThres, 1.5f , postFXTimer);
            bloom.intensity.value = Mathf.Lerp(bloomIntens, 1, postFXTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }

    }

    /// <summary>
    /// Fixed at 3, so flicker alphas are the random 0.1–0.3 times 1.5, i.e. 0.15–0.45.
    /// </summary>
    private float intensity = 3;
    IEnumerator FlickerScene()
    {
        Image fadeoutImg = GameObject.Find("FadeOut").GetComponent<Image>();
        // Exactly four flickers, each a ~0.1 s darken, a 0.1–0.2 s hold and a 0.1–0.3 s clear gap.
        for (int i = 0; i < 4; i++)
        {
            float randomAlpha = Random.Range(0.1f, .3f);
            float curAlpha = fadeoutImg.color.a;
            float fadeTimer = 0;
            while (fadeTimer < 1)
            {
                fadeTimer += Time.deltaTime * 10f;
                fadeoutImg.color = new Color(0, 0, 0, Mathf.Lerp(curAlpha, randomAlpha * (intensity / 2), fadeTimer));
                yield return new WaitForSeconds(Time.deltaTime);
            }

            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            fadeoutImg.color = new Color(0, 0, 0, 0);
            yield return new WaitForSeconds(Random.Range(.1f, .3f));
        }
    }

}
