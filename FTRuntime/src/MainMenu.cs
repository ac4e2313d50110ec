/*
 * Runs the main menu. On start it restores the saved volumes and language from the Serializer and
 * maps the sliders to mixer decibels. It opens and closes the settings panel with half-second
 * coroutines and blocks overlapping transitions while one runs. Levels load through a
 * "ChapterLoader" scene, which receives the target scene name through ChapterLoadHelper. The menu
 * can also delete autosave data, play sound events on one AudioSource, and open external store and
 * social pages chosen by platform or language.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private Image fadeBlackImageOveral;
    [SerializeField] private Image fadeBlackImage;

    [SerializeField] private SettingBaseMenu settingsBaseMenu;

    [SerializeField] private AudioMixer mixer;

    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider soundSlider;

    [SerializeField] private SimpleAudioEvent selectSound;
    [SerializeField] private SimpleAudioEvent soundEffectTestSound;
    [SerializeField] private SimpleAudioEvent cogSoundEffect;

    [SerializeField] private SimpleAudioEvent instructionSoundEffect;
    [SerializeField] private SimpleAudioEvent forestSoundEffect;
    [SerializeField] private SimpleAudioEvent menuSwitchSoundEffect;
    [SerializeField] private SimpleAudioEvent introSoundEffect;

    private AudioSource myAudio;

    /// <summary>
    /// Flips only when a MoveSettings coroutine ends, 0.5 s after the toggle.
    /// </summary>
    private bool settingsShowing;
    /// <summary>
    /// Non-null while a settings transition runs. Escape, ToggleSettings and OpenAchievements do
    /// nothing during that time.
    /// </summary>
    private Coroutine movingSettings;
    private AsyncOperation levelLoading;
    /// <summary>
    /// Keeps a second LoadLevel from starting until the first one has allowed activation.
    /// </summary>
    private bool loadingLevel = false;

    [SerializeField] private LocalizedString facebookURL;
    [SerializeField] private LocalizedString twitterURL;
    [SerializeField] private LocalizedString discordURL;

    [SerializeField] private GameObject reviewBtn;
    [SerializeField] private GameObject reviewText;

    [SerializeField] private Transform creditsBtn;
    [SerializeField] private Transform creditsText;

    [SerializeField] private Transform socialContainer;

    /// <summary>
    /// Flipped by a UI toggle. ResetAutoSaveData reads it and then clears it.
    /// </summary>
    private bool clearAchievements = false;

    void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // Settings are restored only when a Serializer exists. Stored values come back as objects,
        // so they are converted through ToString before parsing.
        if (Serializer.instance != null)
        {
            if (Serializer.instance.GetSetting("MusicVolume") != null)
            {
                musicSlider.value = float.Parse(Serializer.instance.GetSetting("MusicVolume").ToString());
            }
            if (Serializer.instance.GetSetting("SFXVolume") != null)
            {
                soundSlider.value = float.Parse(Serializer.instance.GetSetting("SFXVolume").ToString());
            }

            // A saved language takes priority. Without one, the current language is written so the
            // next start finds a value.
            if (Serializer.instance.GetSetting("Language") != null)
            {
                LocalizationManager.CurrentLanguage = Serializer.instance.GetSetting("Language").ToString();
            }
            else
            {
                Serializer.instance.ChangeSetting("Language", LocalizationManager.CurrentLanguage);
            }
        }

        // Converts the linear slider value to decibels: 1 gives 0 dB and 0.1 gives -20 dB. Sound
        // effects get 5 dB added, so 1 gives +5 dB.
        mixer.SetFloat("MusicVolume", Mathf.Log10(musicSlider.value) * 20);
        mixer.SetFloat("SFXVolume", Mathf.Log10(soundSlider.value) * 20 + 5);

        // On devices that are not handheld, the review entry is hidden and the credits button
        // moves into its place. The credits text is aligned to the button's new height, and the
        // social container moves to y 0.
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            reviewBtn.SetActive(false);
            reviewText.SetActive(false);
            creditsBtn.transform.localPosition = reviewBtn.transform.localPosition;
            creditsText.transform.localPosition = new Vector2(creditsText.localPosition.x, creditsBtn.localPosition.y);
            socialContainer.localPosition = new Vector2(socialContainer.localPosition.x, 0);
            
        }

        fadeBlackImageOveral.DOFade(0, 0.5f);
    }


    void Update()
    {
        // Escape is ignored during a settings transition. An open popup is closed first; only with
        // no popup open does Escape toggle the settings panel.
        if (Input.GetKeyDown(KeyCode.Escape) && movingSettings == null)
        {
            if (settingsBaseMenu.currentPopup != null)
            {
                settingsBaseMenu.ClosePopupToMain();
                // Checks currentPopup after ClosePopupToMain has run; when it is
                // LoseProgressPopup, the main logo fades back in.
                if(settingsBaseMenu.currentPopup == settingsBaseMenu.LoseProgressPopup)
                {
                    settingsBaseMenu.FadeInMainLogo();
                }
            }
            else
            {
                ToggleSettings();
            }
        }
    }
    /// <summary>
    /// Opening activates menu 0 and fades a black overlay to 0.45 alpha over 0.25 s. Closing fades
    /// the overlay to 0 over 0.2 s. Either way settingsShowing changes only after 0.5 s.
    /// </summary>
    public void ToggleSettings()
    {
        if(movingSettings != null)
        {
            return;
        }

        PlayCogSoundEffect();

        if (!settingsShowing)
        {
            settingsBaseMenu.ActivateMenu(0);
            fadeBlackImage.gameObject.SetActive(true);
            fadeBlackImage.color = Color.black;
            // CrossFadeAlpha animates the canvas renderer's alpha, so that alpha is set to 0 first
            // to make the fade start from transparent.
            fadeBlackImage.canvasRenderer.SetAlpha(0);
            fadeBlackImage.CrossFadeAlpha(0.45f, 0.25f, true);
        }
        else
        {
            settingsBaseMenu.DeactivateMenu();
            fadeBlackImage.CrossFadeAlpha(0, 0.2f, true);
        }
        // settingsShowing still holds its value from before this toggle, so it picks the
        // direction: up when closed, down when open.
        if (movingSettings == null && !settingsShowing)
            movingSettings = StartCoroutine(MoveSettingsUp());
        else if (movingSettings == null && settingsShowing)
            movingSettings = StartCoroutine(MoveSettingsDown());
    }

    /// <summary>
    /// Only opens the panel, on menu 2. The overlay goes fully black when the scene has no
    /// IntroBehaviour, and to 0.45 otherwise. If settings are already showing, nothing changes.
    /// </summary>
    public void OpenAchievements()
    {
        if (movingSettings != null)
        {
            return;
        }

        if (!settingsShowing)
        {
            settingsBaseMenu.ActivateMenu(2);
            fadeBlackImage.gameObject.SetActive(true);
            fadeBlackImage.color = Color.black;
            fadeBlackImage.canvasRenderer.SetAlpha(0);

            if (FindObjectOfType<IntroBehaviour>() == null)
            {
                fadeBlackImage.CrossFadeAlpha(1, 0.25f, true);
            }
            else
            {
                fadeBlackImage.CrossFadeAlpha(0.45f, 0.25f, true);
            }
        }
        if (movingSettings == null && !settingsShowing)
            movingSettings = StartCoroutine(MoveSettingsUp());
    }

    /// <summary>
    /// Only a delay: it marks the panel shown and clears the guard after 0.5 s.
    /// </summary>
    IEnumerator MoveSettingsUp()
    {
        yield return new WaitForSeconds(.5f);
        settingsShowing = true;
        movingSettings = null;

    }
    IEnumerator MoveSettingsDown()
    {
        yield return new WaitForSeconds(.5f);
        settingsShowing = false;
        movingSettings = null;
    }

    public void MusicVolumeChanged(Slider slider)
    {
        mixer.SetFloat("MusicVolume", Mathf.Log10(slider.value) * 20);
        if (Serializer.instance != null)
        {
            // The raw slider value is saved, not the decibel value, so Start can put the slider
            // back where it was.
            Serializer.instance.ChangeSetting("MusicVolume", slider.value);
        }

    }
    public void SoundVolumeChanged(Slider slider)
    {
        mixer.SetFloat("SFXVolume", Mathf.Log10(slider.value) * 20 + 5);
        if (Serializer.instance != null)
        {
            Serializer.instance.ChangeSetting("SFXVolume", slider.value);
        }
    }
    public void SetLanguage(string language)
    {
        LocalizationManager.CurrentLanguage = language;
        if (Serializer.instance != null)
        {
            Serializer.instance.ChangeSetting("Language", language);
        }
    }
    public void QuitApplication()
    {
        Application.Quit();
    }

    public void ClearAchievementsToggle()
    {
        clearAchievements = !clearAchievements;
    }
    /// <summary>
    /// Closes the popup. Then, for every build index except 0, it recursively deletes
    /// persistentDataPath/Serialization/SaveFiles/&lt;scene file name&gt;/AutoSave. Achievements
    /// are cleared only when the toggle was set, and the toggle is reset. Build index 1 is loaded
    /// last.
    /// </summary>
    public void ResetAutoSaveData()
    {
        FindObjectOfType<SettingBaseMenu>().ClosePopup();

        for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
            {
                Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave", true);
            }
        }
        
        if (clearAchievements && AchievementManager.instance != null)
        {
            AchievementManager.instance.ClearAllAchievements();
            clearAchievements = false;
        }

        LoadLevel(1);
    }
    /// <summary>
    /// Fades the overlay to black over 0.5 s and hides the settings button. It hands the target
    /// scene's name to ChapterLoadHelper and loads "ChapterLoader" with activation held back until
    /// the coroutine releases it.
    /// </summary>
    public void LoadLevel(int index)
    {
        if (loadingLevel)
        {
            return;
        }

        fadeBlackImageOveral.DOFade(1, 0.5f);
        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();

        loadingLevel = true;
        string scenePath = SceneUtility.GetScenePathByBuildIndex(index);
        // Removes the six-character ".unity" extension, then everything up to the last slash:
        // "Assets/Scenes/Level.unity" becomes "Assets/Scenes/Level", and then "Level".
        string sceneName = scenePath.Substring(0, scenePath.Length - 6).Substring(scenePath.LastIndexOf('/') + 1);
        
        ChapterLoadHelper.instance.levelToLoad = sceneName;

        levelLoading = SceneManager.LoadSceneAsync("ChapterLoader");
        levelLoading.allowSceneActivation = false;
        StartCoroutine(LoadLevelEnum());

    }

    IEnumerator LoadLevelEnum()
    {
        // While activation is held back, progress stops at 0.9, so 0.9 means the scene is ready to
        // activate.
        while (levelLoading.progress < 0.9f)
        {
            yield return null;
        }

        levelLoading.allowSceneActivation = true;
        // Reset only after activation is allowed, so repeated LoadLevel calls are ignored for the
        // whole load.
        loadingLevel = false;
    }
    #region SoundEffects

    /// <summary>
    /// Every sound event plays on the one AudioSource read in Start, so these methods only work
    /// after Start has run.
    /// </summary>
    public void PlayCogSoundEffect()
    {
        cogSoundEffect.Play(myAudio, 0f);
    }

    public void PlaySoundEffectTest()
    {
        soundEffectTestSound.Play(myAudio, 0f);
    }
    public void PlaySelectSound()
    {
        selectSound.Play(myAudio, 0f);
    }

    public void PlayInstructionSound()
    {
        instructionSoundEffect.Play(myAudio, 0f);
    }

    public void PlayIntroSound()
    {
        introSoundEffect.Play(myAudio, 0f);
    }

    public void PlayForestSound()
    {
        forestSoundEffect.Play(myAudio, 0f);
    }

    public void PlayMenuSwitchSound()
    {
        menuSwitchSoundEffect.Play(myAudio, 0f);
    }
    #endregion

    #region OpenSocial
    /// <summary>
    /// The link comes from a localized string, so it can differ by current language.
    /// </summary>
    public void OpenFacebook()
    {
        Application.OpenURL(facebookURL);
    }
    public void OpenTwitter()
    {
        Application.OpenURL(twitterURL);
    }
    public void OpenInstagram()
    {
        Application.OpenURL("https://www.instagram.com/examplestudio/");
    }
    public void OpenDiscord()
    {
        Application.OpenURL(discordURL);
    }

    /// <summary>
    /// Android and iPhone players get their mobile store pages. Every other platform, including the
    /// editor, gets the desktop store page.
    /// </summary>
    public void OpenStorePage()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://apps.apple.com/us/developer/example-studio/id000000000");
        }
        else
        {
            Application.OpenURL("https://store.steampowered.com/franchise/examplestudio");
        }
    }

    public void LeaveReview()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ExampleStudio.ThePastWithin");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://apps.apple.com/us/app/the-past-within/id0000000000/");
        }
        else
        {
            Application.OpenURL("https://store.steampowered.com/app/0000000/The_Past_Within/");
        }
    }
    #endregion


    #region Debug
    /// <summary>
    /// Closes the popup. Only when the active scene has build index 2, 3, 5 or 6 does it delete the
    /// top-level files in each scene's AutoSave folder; the folders and any subfolders stay. It
    /// then reloads the active scene through LoadLevel.
    /// </summary>
    public void ResetChapter()
    {
        FindObjectOfType<SettingBaseMenu>().ClosePopup();

        Scene scene = SceneManager.GetActiveScene();
        if(scene.buildIndex == 5 || scene.buildIndex == 2)
        {
            for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
                {
                    var files = Directory.GetFiles(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave");
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }
            }
        }
        else if(scene.buildIndex == 6 || scene.buildIndex == 3)
        {
            for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
                {
                    var files = Directory.GetFiles(Application.persistentDataPath + "/Serialization/SaveFiles/" + System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave");
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        LoadLevel(scene.buildIndex);
    }

    #endregion

    /// <summary>
    /// Starts a tween of the overlay toward the given alpha. It is not blocked by loadingLevel, so
    /// it can run alongside a level-load fade.
    /// </summary>
    public void Fade(float alpha, float duration)
    {
        fadeBlackImageOveral.DOFade(alpha, duration);
    }
}
