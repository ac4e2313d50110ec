/*
 * Plays a scripted lightning-strike cutscene that ends by switching to the next chapter scene.
 * StartLightningSequence launches LightningSequence. That coroutine starts a background scene load
 * held back from activation, then runs a camera zoom, a charge-up, the strike aftermath and a
 * screen-out transition in order. BloomFlashes and LerpPreview run alongside as loops and share
 * two fields with the rest: intensity, which LerpPreview raises each cycle to quicken both loops,
 * and increasingBloom, which Transition sets to end both. The load is activated only at the end of
 * Transition, after the screen has faded to black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LightningBolt : MonoBehaviour
{

    public float fadeSpeed = 10;

    public GameObject introStrikes;
    public GameObject introChargeUpBolt;
    public List<ParticleSystem> chargeUpStatic;
    public GameObject preImpactBolt;
    public ParticleSystem preImpactStatic;
    public GameObject lightningBolt;
    public GameObject boltImpact;
    public ParticleSystem aftermathStatic;

    public GameObject computerScreen;

    public Image whiteFrame;
    public AnimationCurve screenDeloadCurve;
    public Material screenMat;

    public Volume postFXVolume;
    
    [SerializeField] Animator paperAnimator;
    [SerializeField] Animator chessCoverAnimator;
    [SerializeField] Animator fuseVentAnimator;
    [SerializeField] Animator matchesAnimator;

    /// <summary>
    /// Starts at 1 and grows by 0.5 per LerpPreview cycle. BloomFlashes and LerpPreview divide it
    /// by 3 as a lerp factor, so their waits stop shrinking once it reaches 3.
    /// </summary>
    private float intensity = 1f;
    
    public TMP_Text thanksText;
    private AsyncOperation load;

    /// <summary>
    /// Set only in Transition and used as the exit condition of the BloomFlashes and LerpPreview
    /// loops. Those loops stop at their next loop check, not at once.
    /// </summary>
    private bool increasingBloom = false;

    public void StartLightningSequence()
    {
        
        StartCoroutine(LightningSequence());
    }
    
    public IEnumerator LightningSequence()
    {
        printerReceipt.SetActive(false);
        computerScreen.SetActive(true);
        
        CameraShake.instance.TraumaOverTime(0.1f, 0.4f, 12);
        
        //-- Load the next chapter in background & prevent scene activation --//
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
        // With allowSceneActivation false, the load stops at 0.9 progress and the new scene stays
        // inactive until Transition allows it, so the cutscene plays on the current scene.
        load = SceneManager.LoadSceneAsync("ChapterLoader");
        load.allowSceneActivation = false;
        // Hands ChapterLoadHelper the level name; it is set before the single-frame yield below.
        ChapterLoadHelper.instance.levelToLoad = "2DTestLevel2";
        yield return null;

        //-- FOV zoom-in --//
        StartCoroutine(FOVTransition());

        //-- Small delay before starting main sequence --//
        yield return new WaitForSeconds(2.5f);

        //-- Screen light-up --//
        StartCoroutine(BloomFlashes());
        // ChargeUp takes about 0.3 + 8×0.4 + 0.8 + 0.05 = 4.35s, while BloomFlashes keeps pulsing
        // until Transition flips increasingBloom.
        yield return ChargeUp();

        //-- Computer gets struck by lightning --//
        yield return Aftermath();

        yield return new WaitForSeconds(1f);

        //-- Screen transition --//
        yield return Transition();
    }
    
    private IEnumerator BloomFlashes()
    {
        // Each cycle is a 0.2s random bright pulse, then a rest at threshold 5 and intensity 0.05.
        // The rest shortens from 0.5s at intensity 1 to 0.3s once intensity reaches 3, because
        // Mathf.Lerp clamps its factor.
        while (!increasingBloom)
        {
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(Random.Range(0.4f, 0.6f));
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(Random.Range(0.08f, 0.15f));
            yield return new WaitForSeconds(0.2f);

            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(5f);
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(0.05f);
            yield return new WaitForSeconds(Mathf.Lerp(0.6f, 0.3f, intensity / 3));
        }
    }

    private IEnumerator ChargeUp()
    {
        GetComponents<AudioSource>()[1].PlayOneShot(stinger2);
        
        StartCoroutine(FindObjectOfType<ComputerPuzzle>().TransitionAnimation());
        
        introStrikes.SetActive(true);
        introChargeUpBolt.SetActive(true);
        
        yield return new WaitForSeconds(0.3f);

        // Eight steps 0.4s apart ramp every static system's emission rate from 0 to 7, about 3.2s
        // in all.
        for (int i = 0; i < 8; i++)
        {
            foreach (ParticleSystem particles in chargeUpStatic)
            {
                particles.gameObject.SetActive(true);
                particles.emissionRate = i;
            }

            yield return new WaitForSeconds(0.4f);
        }
        
        yield return new WaitForSeconds(0.8f);
        
        // The animators are enabled only here, so these props do not animate before the charge-up
        // ends; the three triggers then fire in the same frame.
        matchesAnimator.enabled = true;
        paperAnimator.enabled = true;
        chessCoverAnimator.enabled = true;
        fuseVentAnimator.enabled = true;

        matchesAnimator.SetTrigger("MoveMatches");
        chessCoverAnimator.SetTrigger("BlowChessCover");
        fuseVentAnimator.SetTrigger("BlowVentTable");
        
        computerScreen.SetActive(true);
        computerScreen.GetComponent<MeshRenderer>().material = screenMat;
        
        yield return new WaitForSeconds(0.05f);

        // The paper's trigger fires 0.05s after the other props.
        paperAnimator.SetTrigger("FlyEnd");
        
        introStrikes.SetActive(false);
    }

    private IEnumerator Aftermath()
    {
        GetComponent<AudioSource>().PlayOneShot(stinger);
        // An emission colour above 1 pushes the screen brighter than white. Transition later sets
        // it back to plain white.
        computerScreen.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(1.91f, 1.91f, 1.91f, 1f) * 1f);
        whiteFrame.transform.parent.gameObject.SetActive(true);
        // Fades the white overlay to 0.8 alpha over 0.2s; 0.1s later a 0.4s fade back to clear
        // starts, giving a short flash.
        DOTweenModuleUI.DOFade(whiteFrame, 0.8f, 0.2f);
        yield return new WaitForSeconds(0.1f);
        DOTweenModuleUI.DOFade(whiteFrame, 0f, 0.4f);
        
        aftermathStatic.gameObject.SetActive(true);
        // Five 0.5s steps grow the emission rate from 0 to 4 and the start size from 0 to 0.5
        // (i/8), about 2.5s in all.
        for (int i = 0; i < 5; i++)
        {
            aftermathStatic.emissionRate = i;
            aftermathStatic.startSize = i/8f;
            yield return new WaitForSeconds(0.5f);
        }
    }

    [SerializeField] Camera cam;
    [SerializeField] AnimationCurve FOVCurve;
    [SerializeField] AnimationCurve camCurve;
    [SerializeField] SpriteRenderer preview2D;
    
    private IEnumerator LerpPreview()
    {
        // Set before the first yield, so FOVTransition's per-frame check starts only one copy of
        // this routine.
        previewing2D = true;

        while (!increasingBloom)
        {
            float lerpTimer = 0f;
            while (lerpTimer < 1.0f)
            {
                // At intensity 1 the step is 4×deltaTime, so the fade-in takes about 0.25s. The
                // fade-out below uses 15 and runs nearly twice as fast.
                lerpTimer += Time.deltaTime * 8 * (intensity / 2);
                preview2D.color = Color.Lerp(new Color(0.9f, 0.9f, 0.9f, 0f), new Color(0.9f, 0.9f, 0.9f, 0.7f), lerpTimer);
                yield return new WaitForSeconds(Time.deltaTime);
            }
            
            yield return new WaitForSeconds(0.5f);
            
            lerpTimer = 0f;
            while (lerpTimer < 1.0f)
            {
                lerpTimer += Time.deltaTime * 15 * (intensity / 2);
                preview2D.color = Color.Lerp(new Color(0.9f, 0.9f, 0.9f, 0.7f), new Color(0.9f, 0.9f, 0.9f, 0f), lerpTimer);
                yield return new WaitForSeconds(Time.deltaTime);
            }

            intensity += 0.5f;
            // After the first cycle intensity is 1.5, giving Lerp(1, 0.3, 0.5) = 0.65s. From
            // intensity 3 on, the gap stays at 0.3s.
            yield return new WaitForSeconds(Mathf.Lerp(1f, 0.3f, intensity / 3));
        }
        
        // Reached only once increasingBloom ends the loop, and leaves the preview fully
        // transparent.
        preview2D.color = new Color(1, 1, 1, 0);
    }
    
    private IEnumerator FOVTransition()
    {
        float FOVTimer = 0;
        // The starting FOV is read from ConstantFOV before it and CameraManager3D are disabled, so
        // neither of them overrides the zoom below.
        float curFOV = cam.GetComponent<ConstantFOV>().CalculateFieldOfView();
        float targetFOV = 47.3f;
        cam.GetComponent<ConstantFOV>().enabled = false;
        CameraManager3D.instance.enabled = false;

        // The camera's grandparent is the object that moves, not the camera itself.
        Transform camParent = cam.transform.parent.transform.parent;
        Debug.Log(camParent.name);

        Vector3 camStartPos = camParent.transform.localPosition;
        Vector3 camTargetPos = new Vector3(2.79f, 0.36f, -0.0049f);

        while (FOVTimer < 1f)
        {
            // Near the end of the zoom (timer past 0.9, about 3.6s in), the 2D preview pulse is
            // started once.
            if (FOVTimer > 0.9f && !previewing2D)
            {
                StartCoroutine(LerpPreview());
            }
            
            // At 0.25 per second the zoom lasts about 4s. Both curves shape FOV and position from
            // this same timer.
            FOVTimer += Time.deltaTime * 0.25f;
            cam.fieldOfView = Mathf.Lerp(curFOV, targetFOV, FOVCurve.Evaluate(FOVTimer));
            camParent.transform.localPosition = Vector3.Lerp(camStartPos, camTargetPos, camCurve.Evaluate(FOVTimer));
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    [SerializeField] private AudioClip stinger;
    [SerializeField] private AudioClip stinger2;

    [SerializeField] GameObject printerReceipt;

    [SerializeField] AudioMixer master;
    
    private IEnumerator ReduceVolume()
    {
        float timer = 0f;
        while (timer < 2f)
        {
            timer += Time.deltaTime;
            // Converts a linear gain falling from 1 to 0 over 2s into decibels. At 1s it gives
            // 20·log10(0.5) ≈ -6 dB. The 0.0001 floor keeps log10 off zero, so the volume ends at
            // -80 dB.
            master.SetFloat("MasterVolume",Mathf.Log10(Mathf.Max(1f - timer/2f, 0.0001f))*(20f));
            yield return null;
        }
    }
    
    private bool previewing2D;
    private IEnumerator Transition()
    {
        // The volume fade runs in parallel with the bloom ramps below.
        StartCoroutine(ReduceVolume());
        
        increasingBloom = true;
        
        float postFXTimer = 0;
        computerScreen.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(1, 1, 1, 1f) * 1f);
        // About 1.25s at 0.8 per second: threshold goes from 5 to 0 and intensity from 0.05 to 4,
        // flooding the view with bloom.
        while (postFXTimer < 1f)
        {
            postFXTimer += Time.deltaTime * 0.8f;
            
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(Mathf.Lerp(5f, 0f, postFXTimer));
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(Mathf.Lerp(0.05f, 4f, postFXTimer));
            
            yield return new WaitForSeconds(Time.deltaTime);
        }

        var fadeImg = FindObjectOfType<FadeImage>().GetComponent<Image>();
        postFXTimer = 0;
        // A second 1.25s pass pushes bloom from 4 to 20 while the FadeImage goes from clear to
        // black.
        while (postFXTimer < 1f)
        {
            postFXTimer += Time.deltaTime * 0.8f;
            
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(Mathf.Lerp(4f, 20f, postFXTimer));
            
            fadeImg.color = Color.Lerp(new Color(0f, 0f, 0f, 0), Color.black, postFXTimer);

            yield return new WaitForSeconds(Time.deltaTime);
        }
        
        // Once the screen is black, bloom is reset to the same resting values BloomFlashes uses
        // between pulses.
        RuntimeBeautify.TPWbeautifySettings.bloomThreshold.overrideState = true;
        RuntimeBeautify.TPWbeautifySettings.bloomIntensity.overrideState = true;
        RuntimeBeautify.TPWbeautifySettings.bloomThreshold.Override(5f);
        RuntimeBeautify.TPWbeautifySettings.bloomIntensity.Override(0.05f);

        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();
        
        // An async load with activation held reports progress only up to 0.9, so reaching 0.9
        // means loading is done; allowing activation then switches the scene.
        while (load.progress < 0.9f)
        {
            yield return null;
        }
        
        load.allowSceneActivation = true;
    }
}
