/*
 * Waits for a click after the overlay is activated. Unless the game is auto-loading, it then plays
 * a bloom fade-out with camera shake, driven through RuntimeBeautify's settings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;

public class Transition2D3DOut : MonoBehaviour
{

    [SerializeField] private Volume postFXVolume;
    [SerializeField] private Camera cam;
    
    [SerializeField] private RemoveOverlay chapterOverlay;
    [SerializeField] private AnimationCurve bloomCurve;
  
    private void Start()
    {
        InputProcessor.instance.onProcessClick += Clicked;
    }

    private void Clicked(Vector2 position)
    {
        // Before the overlay is active the click is ignored, and the handler stays subscribed for
        // the next one.
        if (FindObjectOfType<RemoveOverlay>().activated == false)
            return;
      
        // Unsubscribing first makes this one-shot, even when the auto-load check below skips the
        // transition.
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
        StartCoroutine(BloomDecrease());
    }

    IEnumerator BloomDecrease()
    {
        yield return new WaitForSeconds(.5f);

        float postFXTimer = 0;
        CameraShake.instance.TraumaOverTime(.3f, .2f, 2.5f);
        while (postFXTimer < 1)
        {
            postFXTimer += Time.deltaTime * 1.5f;
            // The curve maps time to a blend: a curve value of 0 keeps 1.4 and a value of 1 gives
            // 0. At 1.5 per second the loop lasts about 0.67 s.
            float intens = Mathf.Lerp(1.4f, 0, bloomCurve.Evaluate(postFXTimer));
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(0);
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(intens);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
        RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
        RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(5);
        RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(0.05f);
    }
}
