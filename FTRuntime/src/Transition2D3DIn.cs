/*
 * Runs a timed escalation that ends by activating a preloaded scene. StartTransition launches
 * TransitionToLevel, which begins an async load held back from activation. It then runs concurrent
 * coroutines for sprite tinting, screen flicker, beams, bloom flashes and later a preview flash.
 * Their pace all reads the shared intensity field, which Update ramps up. After about ten seconds
 * it ramps bloom, fades audio and screen to black, and only then lets the scene activate. The
 * increasingBloom and fadingToBlack flags wind the looping coroutines down.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class Transition2D3DIn : MonoBehaviour
{

    
    [SerializeField] private Volume postFXVolume;
    [SerializeField] private Transform cube;
    
    [SerializeField] private GameObject beam;
    [SerializeField] private Transform beamSocket;
    [SerializeField] private SpriteRenderer previewLevel3B;

    [SerializeField] private SimpleAudioEvent beamBackground;
    [SerializeField] private SimpleAudioEvent beamIndividual;
    
    private bool transitioning = false;
    /// <summary>
    /// Held from StartTransition until FadeToBlack completes. Transition sets it before
    /// TransitionToLevel reaches its first yield, so it exists by the final line.
    /// </summary>
    private AsyncOperation loadLevel;
    private bool increasingBloom;

    private bool fadingToBlack;
    [SerializeField] private List<SpriteRenderer> spritesToChange;
    
    [SerializeField] private Image vignette;

    [SerializeField] private Transform goldenCube;

    [SerializeField] private AudioMixer master;

    private Vector3 goldenCubeStartPos;
    private bool startedTransition;
    public void StartTransition()
    {
        StartCoroutine(TransitionToLevel());
        // Enables the golden-cube shake in Update. The start position is captured here, so the
        // shake stays centred on it.
        startedTransition = true;
        goldenCubeStartPos = goldenCube.localPosition;
    }

    IEnumerator TransitionToLevel()
    {
        StartCoroutine(Transition());
        beamBackground.Play(GetComponent<AudioSource>());

        StartCoroutine(ChangeSpriteColor());
        StartCoroutine(FlickerScene());
        StartCoroutine(SpawnBeams());
        StartCoroutine(BloomFlashes());
        // 3.5 s, then another 6.55 s, so the bloom ramp begins about 10.05 s after
        // StartTransition.
        yield return new WaitForSeconds(3.5f);
        StartCoroutine(LerpPreview());
        yield return new WaitForSeconds(6.55f);

        // Yielding a coroutine's IEnumerator runs it nested. The fade to black therefore waits for
        // the bloom ramp, and scene activation waits for both.
        yield return IncreaseBloom();
        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();
        yield return FadeToBlack();

        transitioning = true;
        loadLevel.allowSceneActivation = true;
    }

    /// <summary>
    /// Shared pace value. It starts at 1.2 and, once started, grows 0.15 per second, clamped to [1,
    /// 3], so it reaches 3 after 12 s. The looping coroutines use it to shorten waits and
    /// strengthen effects.
    /// </summary>
    private float intensity = 1.2f;

    private void Update()
    {
        if (startedTransition)
        {
            intensity += 0.15f * Time.deltaTime;
            intensity = Mathf.Clamp(intensity, 1, 3);
            
            // Shake radius is 0.005 * intensity, e.g. 0.01 at intensity 2.
            goldenCube.localPosition = goldenCubeStartPos + (Vector3) Random.insideUnitCircle * .01f * (intensity / 2);
        }
    }

    IEnumerator Transition()
    {
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
        loadLevel = SceneManager.LoadSceneAsync("ChapterLoader");
        // The loader scene is requested with activation off, and the chapter name is handed over
        // through ChapterLoadHelper's instance.
        ChapterLoadHelper.instance.levelToLoad = "3b-CubeEscape";
        loadLevel.allowSceneActivation = false;
        yield return null;
    }

    IEnumerator ChangeSpriteColor()
    {
        float lerpTimer = 0;
        Color vignetteStartColor = vignette.color;
        // At 0.3 per second the tint takes about 3.3 s.
        while (lerpTimer < 1)
        {
            lerpTimer += Time.deltaTime * .3f;
            foreach (SpriteRenderer sprite in spritesToChange)
            {
                sprite.color = Color.Lerp(Color.white, new Color(1f, 0.78f, 0.6f, 1), lerpTimer);
                // The vignette is set inside the sprite loop, so with an empty list it never
                // changes.
                vignette.color = Color.Lerp(vignetteStartColor, new Color(0f, 0f, 0f, .5f), lerpTimer);
            }

            // Waiting deltaTime gives roughly one step per frame.
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    IEnumerator FadeToBlack()
    {
        StartCoroutine(ReduceVolume());
        fadingToBlack = true;
        Tweener fade = GameObject.Find("GameFader").GetComponent<Image>().DOFade(1, 2.5f);
        yield return fade.WaitForCompletion();
    }

    IEnumerator ReduceVolume()
    {
        float timer = 0f;
        while (timer < 2)
        {
            timer += Time.deltaTime;
            // Maps a linear 1→0 ramp over 2 s to decibels. Halfway gives 20*log10(0.5) ≈ -6 dB,
            // and the 0.0001 floor ends it at -80 dB instead of taking the log of zero.
            master.SetFloat("MasterVolume", Mathf.Log10(Mathf.Max(1- (timer/2f), 0.0001f)) * 20);
            yield return null;
        }
    }

    IEnumerator IncreaseBloom()
    {
        // Setting this ends the LerpPreview and BloomFlashes loops at their next cycle check.
        increasingBloom = true;
        float postFXTimer = 0;

        postFXVolume.profile.TryGet(out Bloom bloom);
        // This local intensity shadows the field. Inside this method it is the bloom's starting
        // intensity, not the shared pace value.
        float intensity = bloom.intensity.value;
        float threshold = bloom.threshold.value;
        Image fadeoutImg = GameObject.Find("FadeOut").GetComponent<Image>();

        // Stage one, about 1 s, takes the threshold to 0 and intensity to 4. Stage two, about 0.5
        // s, raises intensity from 4 to 20.
        while (postFXTimer < 1)
        {
            
            postFXTimer += Time.deltaTime * 1f;
            bloom.threshold.value = Mathf.Lerp(threshold, 0 , postFXTimer);
            bloom.intensity.value = Mathf.Lerp(intensity, 4, postFXTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        postFXTimer = 0;
        while (postFXTimer < 1)
        {
            
            postFXTimer += Time.deltaTime * 2f;
            bloom.intensity.value = Mathf.Lerp(4, 20, postFXTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }
       
        bloom.threshold.value = 0f;
        bloom.intensity.value = 20;

        fadeoutImg.color = new Color(0, 0, 0, 0);
    }

    IEnumerator LerpPreview()
    {
        // The flag is checked only between cycles, so a flash cycle already under way completes
        // after the bloom ramp begins.
        while (!increasingBloom)
        {
            float lerpTimer = 0;
            while (lerpTimer < 1)
            {
                lerpTimer += Time.deltaTime * 8f;
                previewLevel3B.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 0.7f), lerpTimer);
                
                yield return new WaitForSeconds(Time.deltaTime);
            }

            yield return new WaitForSeconds(.5f);

            lerpTimer = 0;
            while (lerpTimer < 1)
            {
                lerpTimer += Time.deltaTime * 15f;
                previewLevel3B.color = Color.Lerp(new Color(1, 1, 1, .7f), new Color(1, 1, 1, 0f), lerpTimer);
                
                yield return new WaitForSeconds(Time.deltaTime);
            }


            // The gap shrinks with intensity: 0.75 s at 1.5, 0.5 s at 3.
            yield return new WaitForSeconds(Mathf.Lerp(1, 0.5f, intensity / 3f));
        }

        previewLevel3B.color = new Color(1, 1, 1, 0f);
    }

    IEnumerator FlickerScene()
    {
        Image fadeoutImg = GameObject.Find("FadeOut").GetComponent<Image>();
        // Keeps flickering until both flags are set, which happens once FadeToBlack starts after
        // the bloom ramp.
        while (!fadingToBlack || !increasingBloom)
        {
            float randomAlpha = Random.Range(0.1f, .3f);
            float curAlpha = fadeoutImg.color.a;
            float fadeTimer = 0;
            while (fadeTimer < 1)
            {
                fadeTimer += Time.deltaTime * 10f;
                // Target alpha is a random 0.1–0.3 scaled by intensity/2, e.g. 0.2 at intensity 3
                // becomes 0.3. Each ramp takes about 0.1 s.
                fadeoutImg.color = new Color(0, 0, 0, Mathf.Lerp(curAlpha, randomAlpha * (intensity / 2), fadeTimer));
                yield return new WaitForSeconds(Time.deltaTime);
            }

            yield return new WaitForSeconds(Mathf.Lerp(.5f, 0.2f, intensity / 3f));
            fadeoutImg.color = new Color(0, 0, 0, 0);
            yield return new WaitForSeconds(Mathf.Lerp(.5f, 0.2f, intensity / 3f));
        }
    }

    IEnumerator BloomFlashes()
    {
        while (!increasingBloom)
        {
            postFXVolume.profile.TryGet(out Bloom bloom);
            // At intensity 3 a flash drops the threshold to 0.9 and sets intensity 9, then resets
            // both to 1.5 and 1 after 0.2 s.
            bloom.threshold.value = 1.5f  - 0.2f * intensity;
            bloom.intensity.value = 3f * intensity;
            yield return new WaitForSeconds(.2f);
            bloom.threshold.value = 1.5f;
            bloom.intensity.value = 1f;
            yield return new WaitForSeconds(Mathf.Lerp(0.5f, 0.2f, intensity / 3f));
        }
    }

    IEnumerator SpawnBeams()
    {
        int count = 0;
        // Never exits on its own; it runs until this component's coroutines stop.
        while (true)
        {
            count++;
            GameObject beamInstance = Instantiate(beam, beamSocket.position, Quaternion.identity);
            beamInstance.transform.eulerAngles = new Vector3(0, 0, Random.Range(-20f, 190f));

            // Only every fourth beam plays its sound.
            if (count % 4 == 0)
            {
                beamIndividual.Play(beamInstance.GetComponent<AudioSource>());
            }
            
          
            float newY = Random.Range(.7f, 1.3f);
            Sequence beamSequence = DOTween.Sequence();
            // Each scale stage lasts 2/intensity² s, e.g. 0.5 s at intensity 2.
            beamSequence.Append(beamInstance.transform.DOScaleY(newY, 2f / Mathf.Pow(intensity, 2)));
            beamSequence.Append(beamInstance.transform.DOScaleY(0f, 2f / Mathf.Pow(intensity, 2)));
            // Join runs the 0.8 s fade alongside the shrink stage rather than after it.
            beamSequence.Join(beamInstance.GetComponent<SpriteRenderer>().DOFade(0f, .8f));
            Destroy(beamInstance, 3f);
            // Spawn gap goes from 0.8 toward 0.2 s as intensity rises to 2. It is 0.44 s at the
            // starting 1.2, and 0.2 s from 2 upward because Lerp clamps.
            yield return new WaitForSeconds(Mathf.Lerp(.8f, .2f, intensity / 2f));
        }
    }
}
