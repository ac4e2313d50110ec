/*
 * Runs a loading screen for the level named by ChapterLoadHelper. It picks localized title texts,
 * loads that scene additively in the background, and then waits for a click before fading its
 * canvas out and unloading the scene it started in. Levels not in the list skip the click and
 * continue by themselves. Awake sets the texts and the autoFade flag that later steps read, and
 * Start launches the load coroutines. Update watches loadingDone, which only Transition sets.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChapterLoad : MonoBehaviour
{
    private AsyncOperation loadLevel;
    [SerializeField] CanvasGroup canvasGrp;
    [SerializeField] Localize titleLbl;
    [SerializeField] Localize subLbl;
    [SerializeField] Localize continueLbl;
    /// <summary>
    /// The scene that was active before the additive load; FadeToLevel unloads it at the end.
    /// </summary>
    Scene originalScene;
    [SerializeField] Animator anim;
    /// <summary>
    /// Set when the level is not one of the four named ones; it skips both the Fade trigger and the
    /// wait for a click.
    /// </summary>
    bool autoFade;
    string sceneToLoad;
    bool loadingDone = false;
    bool isFading = false;
    #region Variables
    [SerializeField] LocalizedString OverlayChapter2TitlePast;
    [SerializeField] LocalizedString OverlayChapter2;
    [SerializeField] LocalizedString OverlayChapter2TitleFuture;
    [SerializeField] LocalizedString OverlayChapter1;
    [SerializeField] LocalizedString tapToContinue;
    [SerializeField] LocalizedString clickToContinue;
    [SerializeField] Image loadIcon;
    #endregion

    #region Awake
    private void Awake()
    {
        SetChapterText(ChapterLoadHelper.instance.levelToLoad);
        // A zero-length fade hides the icon at once, before LoadLevelSequence fades it in to half
        // opacity.
        loadIcon.DOFade(0, 0);
    }
    #endregion

    #region Start
    void Start()
    {
        LoadLevel(ChapterLoadHelper.instance.levelToLoad);
        // Spins the icon a relative -360 degrees per second, looping forever at constant speed.
        loadIcon.transform.DOLocalRotate(new Vector3(0, 0, -360), 1,RotateMode.FastBeyond360).SetRelative(true).SetLoops(-1).SetEase(Ease.Linear);
    }
    #endregion

    #region SetChapterText
    private void SetChapterText(string levelToLoad)
    {
        if (levelToLoad == "3b-CubeEscape")
        {
            titleLbl.Term = OverlayChapter2TitlePast.mTerm;
            subLbl.Term = OverlayChapter2.mTerm;
        }
        else if (levelToLoad == "2b-CubeEscape")
        {
            titleLbl.Term = OverlayChapter2TitleFuture.mTerm;
            subLbl.Term = OverlayChapter1.mTerm;
        }
        else if (levelToLoad == "2DTest")
        {
            titleLbl.Term = OverlayChapter2TitlePast.mTerm;
            subLbl.Term = OverlayChapter1.mTerm;
        }
        else if (levelToLoad == "2DTestLevel2")
        {
            titleLbl.Term = OverlayChapter2TitleFuture.mTerm;
            subLbl.Term = OverlayChapter2.mTerm;
        }
        else {
            // Unlisted levels show no title, and autoFade makes Update fade out as soon as loading
            // finishes.
            titleLbl.GetComponent<TMP_Text>().enabled = false;
            subLbl.GetComponent<TMP_Text>().enabled = false;
            autoFade = true;
        }
        if(SystemInfo.deviceType == DeviceType.Handheld)
        {
            continueLbl.Term = tapToContinue.mTerm;
        }
        else
        {
            continueLbl.Term = clickToContinue.mTerm;
        }
    }
    #endregion

    #region LoadLevel
    public void LoadLevel(string levelToLoad)
    {
        StartCoroutine(LoadLevelSequence(levelToLoad));
    }
    IEnumerator LoadLevelSequence(string levelToLoad)
    {
        yield return new WaitForSeconds(0.5f);

        if (!autoFade)
        {
            anim.enabled = true;
            anim.SetTrigger("Fade");
        }

        loadIcon.DOFade(0.5f, 0.2f);
        StartCoroutine(Transition(levelToLoad));
        yield return new WaitForSeconds(1.5f);
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && loadingDone)
        {
            // GetSceneByName gives an invalid scene if no loaded scene has that name, so the
            // active scene is only switched when the load succeeded.
            Scene chap3Scene = SceneManager.GetSceneByName(sceneToLoad);
            if (chap3Scene.IsValid())
            {
                SceneManager.SetActiveScene(chap3Scene);
            }
            StartCoroutine(FadeToLevel());
        }

        // This starts a coroutine every frame once loading is done; isFading makes each one after
        // the first return at once.
        if(autoFade && loadingDone)
        {
            StartCoroutine(FadeToLevel());
        }
    }
    IEnumerator Transition(string sceneToTransitionTo)
    {
        sceneToLoad = sceneToTransitionTo;
        // For an empty name or "ChapterLoader" nothing loads and loadingDone stays false, so
        // Update never fades.
        if (sceneToLoad != "" && sceneToLoad != "ChapterLoader")
        {
            // Captured before the additive load so that the loader's own scene can be unloaded
            // later.
            originalScene = SceneManager.GetActiveScene();
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            loadLevel = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);

            while (!loadLevel.isDone)
            {
                yield return null;
            }

        anim.SetTrigger("ShowContinue");
            yield return null;
            ChapterLoadHelper.instance.FinishedLoadImmediately();

            // The icon stays for 2 s after the continue prompt appears, and only then are clicks
            // accepted.
            yield return new WaitForSeconds(2f);
            loadIcon.DOFade(0, 0.2f);
            loadingDone = true;
            ChapterLoadHelper.instance.FinishedLoad();
        }
        else
        {
            yield return null;
        }
    }
    IEnumerator FadeToLevel()
    {
        if (isFading) yield break;
        isFading = true;

        anim.SetTrigger("FadeOut");

        yield return new WaitForSeconds(0.6f);
        float fadeTimer = 0;
        // fadeTimer rises by twice the frame time, so the alpha goes from 1 to 0 in about 0.5 s;
        // at 60 fps that is about 30 steps of 0.033.
        while (fadeTimer < 1)
        {
            fadeTimer += Time.deltaTime * 2;
            canvasGrp.alpha = Mathf.Lerp(1, 0, fadeTimer);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        canvasGrp.alpha = 0;
        
        if (originalScene.IsValid())
        {
            yield return SceneManager.UnloadSceneAsync(originalScene);
            // Frees assets that the unloaded scene left without references.
            Resources.UnloadUnusedAssets();
        }
    }
    #endregion
}
