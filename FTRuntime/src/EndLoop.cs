/*
 * Plays an ending loop that swaps between a future and a past animation, each seen through its own
 * camera, while playback speeds up. Animator state-exit behaviours call EnablePast and
 * EnableFuture in turn. Swaps made at near-top speed are counted, and after loopAmount of them the
 * next past swap fades out instead of swapping. Meanwhile the outro scene loads in the background
 * and is held back until that fade ends, while blur and a black overlay build up once speed passes
 * 3.5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class EndLoop : MonoBehaviour
{
    private float speed = 1;
    public int loopAmount = 4;
    public float loopDuration = 1;
    private float maxSpeed = 4;
    public float startSpeed = 0.3f;

    private Animator selectedAnimator;
    [SerializeField] private Animator futureAnimator;
    [SerializeField] private Animator pastAnimator;

    [SerializeField] private Camera futureCam;
    [SerializeField] private Camera pastCam;
    [SerializeField] private CanvasGroup blackCube;

    [SerializeField] private SpriteRenderer outroImage;

    [SerializeField] private GameObject drosteMusic;

    private float animCurveProgress = 1;

    private bool allowOutro = false;
    private int curLoopAmount = 0;

    [SerializeField] private AnimationCurve loopAnimCurve;

    private float curBlurAmount;

    private AsyncOperation loadLevel;
    [SerializeField] private AudioMixer master;
    private void Start()
    {
        DontDestroyOnLoad(drosteMusic);

        animCurveProgress = startSpeed;


        // A loopOffset object in the scene makes the loop start on the past half.
        if (GameObject.Find("loopOffset"))
        {
            EnablePast();
        }
        else
        {
            EnableFuture();
        }

        StartCoroutine(DelayedSound());
        StartCoroutine(LoadOutro());
    }

    IEnumerator DelayedSound()
    {
        yield return new WaitForSeconds(4.5f);
        GetComponent<AudioSource>().Play();
    }
    private void Update()
    {
        if (animCurveProgress < maxSpeed)
        {
            // Climbs by maxSpeed every loopDuration seconds, so with the defaults it goes from 0.3
            // to 4 in about 0.93 s; after that Update stops writing animator speed.
            animCurveProgress += Time.deltaTime * maxSpeed / loopDuration;

            if(selectedAnimator != null)
            {
                selectedAnimator.speed = animCurveProgress;
            }

        }

        // Overlay alpha clamps at blur 1, so the overlay is fully opaque about 2.9 s in while blur
        // keeps rising to 4; both freeze once the outro is allowed.
        if(animCurveProgress > 3.5f && !allowOutro)
        {
            curBlurAmount += Time.deltaTime * 0.35f;
            curBlurAmount = Mathf.Clamp(curBlurAmount, 0, 4);
            RuntimeBeautify.TPWbeautifySettings.blurIntensity.overrideState = true;
            RuntimeBeautify.TPWbeautifySettings.blurIntensity.Override(curBlurAmount);

            blackCube.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, curBlurAmount);
        }
    }

    public void EnableFuture()
    {
        StartCoroutine(FutureSequence());
    }

    IEnumerator FutureSequence()
    {
        CheckForOutro();

        selectedAnimator = futureAnimator;
        // Update overwrites this value every frame until speed reaches maxSpeed, so the curve only
        // holds after that.
        selectedAnimator.speed = loopAnimCurve.Evaluate(animCurveProgress);


        selectedAnimator.SetTrigger("Trigger");
        futureCam.enabled = true;
        pastCam.enabled = false;
        yield return null;
    }

    public void EnablePast()
    {
        CheckForOutro();

        if(allowOutro == false)
        {
            StartCoroutine(PastSequence());
            return;
        }
        StartCoroutine(FadeToBlackAndSwitchScene());

    }
    IEnumerator PastSequence()
    {


        selectedAnimator = pastAnimator;
        selectedAnimator.speed = loopAnimCurve.Evaluate(animCurveProgress);


        selectedAnimator.SetTrigger("Trigger");
        futureCam.enabled = false;
        pastCam.enabled = true;
        yield return null;


    }

    private void CheckForOutro()
    {
        // Swaps in both directions count, so the default of 4 is two full future-past cycles.
        if (animCurveProgress > maxSpeed - 0.1f && !allowOutro)
        {
            curLoopAmount++;
            if (curLoopAmount == loopAmount)
            {
                allowOutro = true;
            }
        }
    }

    IEnumerator LoadOutro()
    {
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
        
        // Load level.
        loadLevel = SceneManager.LoadSceneAsync("ChapterLoader");
        ChapterLoadHelper.instance.levelToLoad = "4-OutroWithCredits";
        // Keeps the loaded scene inactive until FadeToBlackAndSwitchScene turns activation on,
        // four seconds after the fade starts.
        loadLevel.allowSceneActivation = false;

        yield return null;
    }

    IEnumerator ReduceVolume()
    {
        float timer = 0;

        while(timer < 2)
        {
            timer += Time.deltaTime;

            // Linear gain falls from 1 to 0 over two seconds and is turned into decibels, floored
            // at 0.0001 (-80 dB) so the log stays finite; at one second, gain 0.5 gives about -6
            // dB.
            master.SetFloat("MasterVolume", Mathf.Log10(Mathf.Max(1-(timer/2), 0.0001f)) * 20);

            yield return null;
        }
    }

    IEnumerator FadeToBlackAndSwitchScene()
    {



        yield return new WaitForSeconds(2f);
        StartCoroutine(ReduceVolume());
        yield return new WaitForSeconds(2f);
        loadLevel.allowSceneActivation = true;
    }
}
