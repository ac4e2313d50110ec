/*
 * Covers the scene with an overlay at start and holds interaction in Cutscene mode. Dismissal
 * needs two things: ChapterLoadHelper must report finished loading, which sets activated, and then
 * a click must arrive. After that it fades out, ramps SFX volume up, restores interaction and, on
 * two build indexes, clears and rewrites autosaves. When auto-loading, it hides at once and skips
 * the click wait.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class RemoveOverlay : MonoBehaviour
{
    bool loadedFromLevel;

    public bool activated;

    Animator anim;

    [SerializeField]
    bool doOverlayAfterLevelLoad;
    [SerializeField]
    bool doOverlayWithoutFadeIn;
    [SerializeField]
    bool enableInteractionAfterOverlay = true;

    bool loadedFromAutoSave;

    [SerializeField]
    AudioMixer mixer;
    [SerializeField]
    Localize continueLbl;
    [SerializeField]
    LocalizedString tapToContinue;
    [SerializeField]
    LocalizedString clickToContinue;

    void Awake()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        // FinishedLoad unsubscribes itself, so activated is set only once.
        ChapterLoadHelper.instance.onFinishedLoad += FinishedLoad;
    }
    private void FinishedLoad()
    {
        ChapterLoadHelper.instance.onFinishedLoad -= FinishedLoad;
        activated = true;
    }

    IEnumerator Start()
    {
        // -80 dB mutes effects until StartUpVolume ramps them back.
        if (mixer != null) mixer.SetFloat("SFXVolume", -80);

        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            continueLbl.Term = tapToContinue.mTerm;
        }
        else
        {
            continueLbl.Term = clickToContinue.mTerm;
        }

        // && binds tighter than ||: the branch runs when the serializer exists and either AutoLoad
        // is stored as "true" or an autosave is loading.
        if (Serializer.instance && (Serializer.instance.GetSetting("AutoLoad") != null && Serializer.instance.GetSetting("AutoLoad").ToString() == "true" || Serializer.instance.IsLoadingFromAutoSave))
        {
            loadedFromAutoSave = true;
            StopAllCoroutines();

            GetComponent<CanvasGroup>().DOFade(0, 0);
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            if (TutorialManager.instance != null) TutorialManager.instance.Activate();
            // No click handler is registered on this path, so Clicked never runs.
            if (enableInteractionAfterOverlay) InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
            yield break;
        }

        anim = GetComponent<Animator>();

        if (loadedFromLevel) anim.SetTrigger("Fade");

        // Cutscene mode and the click listener take effect one frame after Start begins.
        yield return null;

        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Cutscene);

        InputProcessor.instance.onProcessClick += Clicked;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loadedFromLevel = true;
    }

    private void Clicked(Vector2 position)
    {
        // Clicks before loading finishes are ignored; unsubscribing means removal starts only
        // once.
        if (activated)
        {
            InputProcessor.instance.onProcessClick -= Clicked;

            StartCoroutine(RemoveOverlayOverTime());
        }
    }

    IEnumerator StartUpVolume()
    {
        if (mixer == null) yield break;
        mixer.SetFloat("MasterVolume", 1);
        yield return new WaitForSeconds(2.5f);

        float timer = 0;

        float targetValue = 0;

        // A missing setting leaves the target at 0, so the ramp loop is skipped.
        if (Serializer.instance.GetSetting("SFXVolume") != null) targetValue = float.Parse(Serializer.instance.GetSetting("SFXVolume").ToString());

        // The timer counts seconds against the stored volume, so a value of 0.8 ramps for about
        // 0.8 s. Each frame sets 20·log10(timer) + 5 dB; timer 0.5 gives about -1 dB.
        while (timer < targetValue)
        {
            mixer.SetFloat("SFXVolume", Mathf.Log10(timer) * 20 + 5);

            timer += Time.deltaTime;

            yield return null;
        }

        mixer.SetFloat("SFXVolume", Mathf.Log10(targetValue) * 20 + 5);
    }


    IEnumerator RemoveOverlayOverTime()
    {
        StartCoroutine(StartUpVolume());
        if (!loadedFromLevel)
        {
            anim.SetTrigger("FadeOut");
            // The CanvasGroup fade starts 0.6 s after the trigger and disables the Canvas when
            // done. Together with the 2 s wait below, interaction returns 2.6 s after the click,
            // or 2 s when loadedFromLevel is set.
            yield return new WaitForSeconds(0.6f);

            GetComponent<CanvasGroup>().DOFade(0, 2).OnComplete(DeactivateCanvas);
        }
        yield return new WaitForSeconds(2f);

        // Lets input through to the UI beneath the overlay.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        if (TutorialManager.instance != null) TutorialManager.instance.Activate();
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);

        if (FindObjectOfType<DemoPopup>() != null) FindObjectOfType<DemoPopup>().StartTimer();

        if (SceneManager.GetActiveScene().buildIndex == 3) //final 12D level
        {
            if (AchievementManager.instance != null) AchievementManager.instance.Level12DAchievement3();

            // Starts at 1, so build index 0's AutoSave folder is kept; each other scene's folder
            // is deleted recursively before a fresh autosave is written.
            for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave")) Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave", true);
            }

            Serializer.instance.SaveAutoSaveData();

        }
        else if (SceneManager.GetActiveScene().buildIndex == 6) // 13D for final level
        {
            if (AchievementManager.instance != null) AchievementManager.instance.Level13DAchievement3();

            for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave")) Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave", true);
            }

            Serializer.instance.SaveAutoSaveData();

        }
    }

    void DeactivateCanvas()
    {
        GetComponent<Canvas>().enabled = false;
    }

    IEnumerator OverlayImmediately()
    {
        GetComponent<Canvas>().enabled = true;
        GetComponent<CanvasGroup>().DOFade(1, 0);
        yield return new WaitForSeconds(2);
        // Clicks count only once the overlay has been fully shown for 2 s.
        activated = true;
    }
}
