/*
 * Runs an in-game settings overlay. It animates a row of tab buttons and a gear/cross toggle,
 * slides one content panel in at a time, shows at most one modal popup over a shared backdrop, and
 * applies and stores the language, quality, fullscreen and mode choices. Start reads the stored
 * settings through Serializer and sets up the labels and the language buttons. The shared state is
 * kept in a few fields. currentMenuItem's position in topButtons picks the visible panel in
 * contents. isTransitioning blocks tab switches while SwitchContents runs. currentPopup stays set
 * until a popup's fade-out completes. settingsOpen decides how popups close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;
using System.IO;

public class SettingBaseMenu : MonoBehaviour
{
    /// <summary>
    /// Tab buttons. Each one's position in this list is also the index of its panel in contents,
    /// because SwitchContents and ShowPopup index contents with
    /// topButtons.IndexOf(currentMenuItem).
    /// </summary>
    [SerializeField] private List<RectTransform> topButtons;
    [SerializeField] private RectTransform settings;
    private RectTransform currentButton;
    /// <summary>
    /// The selected tab. It must be an element of topButtons, since several methods use its
    /// position in that list as an index into contents.
    /// </summary>
    private RectTransform currentMenuItem;
    [SerializeField] private List<CanvasGroup> contents;

    [SerializeField] private GraphicRaycaster otherRaycaster, treeRaycaster, evenOtherRaycaster, introductionRaycaster;
    /// <summary>
    /// True while SwitchContents is animating. OpenMenu1 to OpenMenu4 return early while it is set,
    /// so tab clicks during a panel slide are ignored.
    /// </summary>
    private bool isTransitioning = false;

    [SerializeField] private CanvasGroup SureQuitPopup, SureResetPopup, ModePopup, LanguagePopup, CreditsPopup, BasePopup, IncorrectModePopup, ScrollPopup,
        HelpPopup, InstructionPopup;
    public CanvasGroup LoseProgressPopup;
    /// <summary>
    /// The popup being shown. ShowPopup does nothing while this is non-null, and only PopUpDone
    /// clears it after the closing fade, so a new popup cannot open while the previous one is still
    /// fading out.
    /// </summary>
    public CanvasGroup currentPopup;

    [SerializeField] private CanvasGroup settingsCanvasGroup;
    /// <summary>
    /// Set by ActivateMenu and cleared at the end of AnimateDeacitvation. ClosePopupToMain and
    /// FadeInMainLogo use it to tell whether the overlay is up.
    /// </summary>
    private bool settingsOpen = false;

    [SerializeField] private TMP_Text modeText;
    [SerializeField] private Sprite beeModeSprite, butterflyModeSprite, borderSprite, fillSprite;
    [SerializeField] private TMP_Text languageText;
    [SerializeField] private List<Button> languageButtons;
    [SerializeField] private List<string> languages;
    [SerializeField] private InstructionMenu instructions;

    [SerializeField] private Sprite gearIcon, crossIcon;

    public delegate void SettingsOpened(bool opened);
    /// <summary>
    /// Invoked with true at the start of ActivateMenu and with false at the start of
    /// DeactivateMenu, when any listener is attached.
    /// </summary>
    public SettingsOpened onSettingsOpened;

    private bool isFullscreen = false, isHighQuality = false;
    [SerializeField] private TMP_Text fullscreenText;
    [SerializeField] private LocalizedString onText, offText;
    [SerializeField] private TMP_Text qualityText;
    [SerializeField] private LocalizedString lowText, highText;
    [SerializeField] private LocalizedString beeModeText, butterflyModeText;
     [SerializeField] private Image TreeBG;
    /// <summary>
    /// Filled in Start by pairing languages[i] with languageButtons[i]. languageButtons needs at
    /// least as many entries, and a repeated language name would make Add throw.
    /// </summary>
    private Dictionary<string, Button> languageDictionary = new Dictionary<string, Button>();

    private void Start()
    {
       
      // Makes the first tab current at startup and disables its hover behaviour so it keeps its
      // selected look.
      currentMenuItem = topButtons[0];
        currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;

        // Token id 0 shows the bee mode label, and any other id shows the butterfly label.
        if (GameTokenManager.instance.id == 0)
        {
            modeText.GetComponent<Localize>().Term = beeModeText.mTerm;
        }
        else
        {
            modeText.GetComponent<Localize>().Term = butterflyModeText.mTerm;
        }

        // Stays empty when nothing is stored. In that case the lookup below finds no button and
        // nothing is highlighted.
        string languageSetting = "";
        // On first run, stores the current localization language so the setting exists for later
        // reads.
        if (Serializer.instance != null && Serializer.instance.GetSetting("Language") == null)
        {
            Serializer.instance.ChangeSetting("Language", LocalizationManager.CurrentLanguage);
        }

        if (Serializer.instance.GetSetting("Language") != null)
        {
           languageSetting = Serializer.instance.GetSetting("Language").ToString();
        }

        Button currentLanguage;
        foreach (string l in languages)
        {
            languageDictionary.Add(l, languageButtons[languages.IndexOf(l)]);
        }

        // TryGetValue leaves currentLanguage null when the stored language has no button, which
        // skips the highlight.
        languageDictionary.TryGetValue(languageSetting, out currentLanguage);

        if (currentLanguage != null)
        {
            currentLanguage.Select();
            currentLanguage.transform.DOScale(1.1f, 0.1f);
        }

        this.CheckIfHandheld();
        // Only FullScreenWindow counts as fullscreen here. Any other mode reads as windowed and
        // shows the off label.
        this.isFullscreen = Screen.fullScreenMode == FullScreenMode.FullScreenWindow;

        if (this.isFullscreen)
        {
            this.fullscreenText.GetComponent<Localize>().Term = this.onText.mTerm;
            Resolution currentRes = Screen.currentResolution;
            // Reapplies the display's current resolution in fullscreen at 60 Hz, and tells
            // DetectResize not to force a resize. The windowed branch sets that flag to true
            // instead.
            Screen.SetResolution(currentRes.width, currentRes.height, true, 60);
            FindObjectOfType<DetectResize>().forceResize = false;
        }
        else
        {
            this.fullscreenText.GetComponent<Localize>().Term = this.offText.mTerm;
            FindObjectOfType<DetectResize>().forceResize = true;
        }
        this.SetQuality();
    }

    /// <summary>
    /// Deletes each scene's AutoSave folder, starting at build index 1 so the scene at index 0 is
    /// skipped. The folder name is the scene file name without extension, so a scene at
    /// "Assets/Scenes/Forest.unity" maps to
    /// persistentDataPath/Serialization/SaveFiles/Forest/AutoSave. The deletion is recursive, and
    /// anything else inside the scene's folder is left in place.
    /// </summary>
    public void DeleteData()
    {
        for (int j = 1; j < SceneManager.sceneCountInBuildSettings; j++)
        {
            if (Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension((SceneUtility.GetScenePathByBuildIndex(j))) + "/AutoSave"))
            {
                Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension((SceneUtility.GetScenePathByBuildIndex(j))) + "/AutoSave", true);
            }
        }
    }

    /// <summary>
    /// A stored "HighQuality" value equal to "true" selects quality level 2, and any other stored
    /// value selects level 0. When nothing is stored, the level is chosen from system memory in
    /// megabytes and the choice is written back, so later launches read it. For example, 2048 MB
    /// stores "true" and uses level 2, while 1024 MB stores "false" and uses level 0.
    /// </summary>
    private void SetQuality()
    {
        if (Serializer.instance.GetSetting("HighQuality") != null)
        {
            if (Serializer.instance.GetSetting("HighQuality").ToString() == "true")
            {
                isHighQuality = true;
                QualitySettings.SetQualityLevel(2);
                this.qualityText.GetComponent<Localize>().Term = this.highText.mTerm;
            }
            else
            {
                isHighQuality = false;
                QualitySettings.SetQualityLevel(0);
                this.qualityText.GetComponent<Localize>().Term = this.lowText.mTerm;
            }
        }
        else
        {
            if (SystemInfo.systemMemorySize > 1500)
            {
                Serializer.instance.ChangeSetting("HighQuality", "true");
                isHighQuality = true;
                QualitySettings.SetQualityLevel(2);
                this.qualityText.GetComponent<Localize>().Term = this.highText.mTerm;
            }
            else
            {
                Serializer.instance.ChangeSetting("HighQuality", "false");
                QualitySettings.SetQualityLevel(0);
                isHighQuality = false;
                this.qualityText.GetComponent<Localize>().Term = this.lowText.mTerm;
            }
        }
    }


    #region HandheldAlterations
    [SerializeField] private List<RectTransform> handheldMenuButtons;
    [SerializeField] private GameObject exitButton;

    /// <summary>
    /// On handheld devices, hides the exit button and the first handheld menu button, then moves
    /// every remaining button up by 36.4 units to close the gap. It is called from Start only, so
    /// the shift happens once per instance.
    /// </summary>
    void CheckIfHandheld()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            exitButton.SetActive(false);
            handheldMenuButtons[0].gameObject.SetActive(false);
            for (int i = 1; i < handheldMenuButtons.Count; i++)
            {
                handheldMenuButtons[i].anchoredPosition += new Vector2(0, 36.4f);
            }
        }
    }
    #endregion



    /// <summary>
    /// Scrolled upward by Update while isMovingCredits is true. OpenCreditPopup resets its starting
    /// position.
    /// </summary>
    [SerializeField] private RectTransform creditHolder;
    private bool isMovingCredits = false;
    private Vector2 startScale;

    /// <summary>
    /// Enabled both when the overlay opens and when a popup is shown.
    /// </summary>
    [SerializeField] private List<Canvas> menuCanvases;

    [SerializeField] private AchievementVisualiser achievementVis;
    [SerializeField] private Localize chapterText;
    [SerializeField] private LocalizedString chapter1, chapter2;

    /// <summary>
    /// menuIndex chooses the tab and panel shown on opening, so it must be valid for both
    /// topButtons and contents.
    /// </summary>
    public void ActivateMenu(int menuIndex = 0)
    {
        if (onSettingsOpened != null)
        {
            onSettingsOpened(true);
        }
        // In build index 1 the mode option is hidden. The reset option takes its slot and the
        // quality option sits 40 units below that slot.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            modeOption.gameObject.SetActive(false);
            qualityOption.transform.localPosition = modeOption.transform.localPosition - new Vector3(0, 40, 0);
            resetOption.transform.localPosition = modeOption.transform.localPosition;
        }
        foreach (RectTransform button in topButtons)
        {
            Component but = button;
            but.GetComponent<ButtonImageBehaviour>().EnableImageBehaviour();
            but.GetComponent<Button>().interactable = true;
        }
        foreach (Canvas canvas in this.menuCanvases)
        {
            canvas.enabled = true;
        }
        otherRaycaster.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

        settingsCanvasGroup.interactable = true;
        settingsCanvasGroup.blocksRaycasts = true;

        // Hides every panel first. SwitchContents(-1, index) then fades in only the chosen one.
        foreach(CanvasGroup content in contents)
        {
            content.alpha = 0;
        }

        currentMenuItem = topButtons[menuIndex];
        currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;
        currentMenuItem.GetComponent<Image>().DOFade(1, 0.2f);
        currentMenuItem.DOScale(1.2f, 0.2f);

       
        StartCoroutine(AnimateAcitvation());
        settingsOpen = true;
        if (InteractionManager.instance != null)
        {
            InteractionManager.instance.SetMenuActive(true);
        }
        // In scenes past build index 1, the tree background flashes black for 0.2 s and then turns
        // white over 0.5 s. DOKill first stops any fade left running by DeactivateMenu.
        if (SceneManager.GetActiveScene().buildIndex > 1)
        {
            TreeBG.DOKill();
            Sequence sequence = DOTween.Sequence();
            sequence.Append(TreeBG.DOColor(Color.black, 0.2f).SetEase(Ease.OutCirc));
            sequence.Append(TreeBG.DOColor(Color.white, 0.5f).SetEase(Ease.OutCirc));
        }
        // Stops pending tweens on the toggle, such as the rotation back from DeactivateMenu,
        // before rotating it to 180 degrees.
        settings.DOKill();
        settings.GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.2f).SetEase(Ease.OutCirc);
        settings.DORotate(new Vector3(0, 0, 180), 0.5f).SetEase(Ease.OutCirc);
        StartCoroutine(SwitchContents(-1, topButtons.IndexOf(currentMenuItem)));
        // Swaps the gear for the cross icon and settles it at scale 1.25.
        StartCoroutine(ChangeIcon(crossIcon, 1.25f));
    }

    [SerializeField] private Transform modeOption, qualityOption, resetOption;
    [SerializeField] private VersionText versionNmbr;
    /// <summary>
    /// Going windowed uses half of Screen.currentResolution, so 1920x1080 becomes a 960x540 window.
    /// Going fullscreen uses the full resolution. The vignette is rescaled afterwards because the
    /// screen size changes in either case.
    /// </summary>
    public void ToggleFullScreen()
    {
        isFullscreen = !isFullscreen;

        if (isFullscreen)
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            this.fullscreenText.GetComponent<Localize>().Term = this.onText.mTerm;
            Resolution currentRes = Screen.currentResolution;
            Screen.SetResolution(currentRes.width, currentRes.height, true, 60);
            FindObjectOfType<DetectResize>().forceResize = false;
        }
        else
        {
            Resolution currentRes = Screen.currentResolution;
            Screen.fullScreenMode = FullScreenMode.Windowed;
            Screen.SetResolution(currentRes.width/2, currentRes.height/2, false, 60);
            this.fullscreenText.GetComponent<Localize>().Term = this.offText.mTerm;
            FindObjectOfType<DetectResize>().forceResize = true;
        }
        FindObjectOfType<VignetteBehaviour>().RescaleVignette();
    }

    /// <summary>
    /// Flips between quality levels 2 and 0 and updates the label. It writes the setting only when
    /// a value already exists, and SetQuality in Start stores one when none is present.
    /// </summary>
    public void ToggleQuality()
    {
        isHighQuality = !isHighQuality;

        if (isHighQuality)
        {
            QualitySettings.SetQualityLevel(2);
            this.qualityText.GetComponent<Localize>().Term = this.highText.mTerm;
            if(Serializer.instance.GetSetting("HighQuality") != null)
            {
                Serializer.instance.ChangeSetting("HighQuality", "true");
            }
        }
        else
        {
            QualitySettings.SetQualityLevel(0);
            this.qualityText.GetComponent<Localize>().Term = this.lowText.mTerm;
            if (Serializer.instance.GetSetting("HighQuality") != null)
            {
                Serializer.instance.ChangeSetting("HighQuality", "false");
            }
        }
    }

    /// <summary>
    /// Raises up to five tabs to y 85, one every 0.035 s, for a staggered rise. Tabs after index 4
    /// are not moved.
    /// </summary>
    IEnumerator AnimateAcitvation()
    {
        for (int i = 0; i < 5; i++)
        {
            if (topButtons.Count > i)
            {
                topButtons[i].DOAnchorPosY(85, 0.4f).SetEase(Ease.InOutCubic);
            }
            yield return new WaitForSeconds(0.035f);
        }
        yield break;
    }

    /// <summary>
    /// The toggle button is made non-interactable here. ChangeIcon enables it again once the gear
    /// sprite has been swapped back in, about 0.1 s later.
    /// </summary>
    public void DeactivateMenu()
    {
        if (onSettingsOpened != null)
        {
            onSettingsOpened(false);
        }
        otherRaycaster.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        this.versionNmbr.UnfadeVersioNumber();
        settings.GetComponent<Button>().interactable = false;

        settingsCanvasGroup.interactable = false;
        settingsCanvasGroup.blocksRaycasts = false;

        StartCoroutine(AnimateDeacitvation());

        if (InteractionManager.instance != null)
        {
             InteractionManager.instance.SetMenuActive(false);
        }

        // In scenes past build index 1, the background flashes black and then fades to
        // transparent. DisableCanvases is called one second after that fade.
        if (SceneManager.GetActiveScene().buildIndex > 1)
        {
            TreeBG.DOKill();
            Sequence sequence = DOTween.Sequence();
            sequence.Append(TreeBG.DOColor(Color.black, 0.2f).SetEase(Ease.OutCirc));
            sequence.Append(TreeBG.DOColor(new Color(0, 0, 0, 0), 0.5f).SetEase(Ease.OutCirc));
            sequence.AppendInterval(1.0f).OnComplete(() => this.DisableCanvases());
        }

        settings.DOKill();
        settings.DOScale(1, 0.08f).SetEase(Ease.OutCirc);
        settings.DORotate(new Vector3(0, 0, 0), 0.8f).SetEase(Ease.OutCirc);

        // Returns the selected tab to normal scale and 0.6 alpha. DOKill first stops any scale or
        // fade still running from a tab switch.
        currentMenuItem.DOKill();
        currentMenuItem.DOScale(1, 0.08f).SetEase(Ease.OutCirc);
        currentMenuItem.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0.6f), 0.08f).SetEase(Ease.OutCirc);

        // Passing -1 as the new index makes SwitchContents slide the current panel down and fade
        // it out without showing another.
        StartCoroutine(SwitchContents(topButtons.IndexOf(currentMenuItem), -1));
        achievementVis.HideAchievementLabel();

        StartCoroutine(ChangeIcon(gearIcon));
    }

    private void DisableCanvases()
    {
    }

    /// <summary>
    /// Shrinks the toggle to zero over 0.1 s, swaps the sprite while it is invisible, and grows it
    /// back to the given scale. It re-enables the button at the end in every case.
    /// </summary>
    IEnumerator ChangeIcon(Sprite newIcon, float scale = 1)
    {
        this.settings.DOScale(0, 0.1f).SetEase(Ease.OutCirc);

        yield return new WaitForSeconds(0.1f);

        this.settings.GetComponent<Image>().sprite = newIcon;
        this.settings.DOScale(scale, 0.1f).SetEase(Ease.OutCirc);

        settings.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Lowers the tabs to y -85 in reverse order, from index 5 down to 0, so it covers up to six
    /// buttons where activation covers five. settingsOpen turns false only after this loop, about
    /// 0.18 s later.
    /// </summary>
    IEnumerator AnimateDeacitvation()
    {
        for (int i = 5; i >= 0; i--)
        {
            if (topButtons.Count > i)
            {
                topButtons[i].DOAnchorPosY(-85, 0.3f).SetEase(Ease.InOutCubic);
            }
            yield return new WaitForSeconds(0.03f);
        }
        settingsOpen = false;
        yield break;
    }

    /// <summary>
    /// A lastIndex of -1 means the overlay is opening, so the new panel rises from y -200. A
    /// newIndex of -1 means it is closing, so the old panel sinks to y -200. At most one of them
    /// may be -1. In a switch, moving to a higher index sends the old panel up to y 300 and brings
    /// the new one in from y -300, and a lower index does the reverse. For example, going from 0 to
    /// 2 moves panel 0 to y 300 while panel 2 starts at y -300 and slides to 0.
    /// </summary>
    IEnumerator SwitchContents(int lastIndex, int newIndex)
    {
        isTransitioning = true;
        achievementVis.HideAchievementLabel();
        versionNmbr.UnfadeVersioNumber();

        if (lastIndex == -1)
        {
            contents[newIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -200);
            contents[newIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.OutCirc);
            contents[newIndex].DOFade(1, 0.5f).SetEase(Ease.OutCirc);
            yield return new WaitForSeconds(0.5f);
            contents[newIndex].interactable = true;
            contents[newIndex].blocksRaycasts = true;

        }
        else if (newIndex == -1)
        {
            // Only the alpha fade is awaited (0.2 s) before input is turned off. The 0.5 s slide
            // keeps running after the coroutine moves on.
            contents[lastIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -200), 0.5f).SetEase(Ease.OutCirc);
            contents[lastIndex].DOFade(0, 0.2f).SetEase(Ease.OutCirc);
            yield return new WaitForSeconds(0.2f);
            contents[lastIndex].interactable = false;
            contents[lastIndex].blocksRaycasts = false;
        }
        else
        {
            // The outgoing panel stops taking input at once, so it cannot be clicked while it
            // fades.
            contents[lastIndex].interactable = false;
            contents[lastIndex].blocksRaycasts = false;
            if (lastIndex < newIndex)
            {
                contents[lastIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 300), 0.5f).SetEase(Ease.OutCirc);
            }
            else
            {
                contents[lastIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -300), 0.5f).SetEase(Ease.OutCirc);
            }
            contents[lastIndex].DOFade(0, 0.2f).SetEase(Ease.OutCirc);
            // The incoming panel starts moving 0.1 s after the outgoing one begins fading, so the
            // two animations overlap.
            yield return new WaitForSeconds(0.1f);

            if (lastIndex < newIndex)
            {
                contents[newIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300);
            }
            else
            {
                contents[newIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
            }
            contents[newIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.OutCirc);
            contents[newIndex].DOFade(1, 0.5f).SetEase(Ease.OutCirc);
            yield return new WaitForSeconds(0.5f);
            // The new panel accepts input only after its 0.5 s slide and fade have finished.
            contents[newIndex].interactable = true;
            contents[newIndex].blocksRaycasts = true;
        }

        isTransitioning = false;
        // Re-enables every tab except the current one, which stays locked so it cannot be
        // reselected.
        foreach (RectTransform button in topButtons)
        {
            if(currentMenuItem != button)
            {
                button.GetComponent<Button>().interactable = true;
                button.GetComponent<ButtonImageBehaviour>().EnableImageBehaviour();
            }
        }
        yield return null;
    }

    /// <summary>
    /// OpenMenu1 to OpenMenu4 share one pattern. SwitchContents starts before currentMenuItem is
    /// reassigned, because it needs the old index. Every tab is dimmed and locked, and the new
    /// current tab is brightened and enlarged to 1.2. SwitchContents unlocks the other tabs when it
    /// finishes.
    /// </summary>
    public void OpenMenu1()
    {
        if (isTransitioning)
        {
            return;
        }
        if (currentMenuItem != topButtons[0])
        {
            StartCoroutine(SwitchContents(topButtons.IndexOf(currentMenuItem), 0));
            foreach (RectTransform button in topButtons)
            {
                button.GetComponent<Image>().DOFade(0.6f, 0.2f);
                button.DOScale(1, 0.2f);
                button.GetComponent<ButtonImageBehaviour>().enabled = false;
                button.GetComponent<Button>().interactable = false;
            }
            currentMenuItem = topButtons[0];
            currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;
        currentMenuItem.GetComponent<Button>().interactable = false;
            currentMenuItem.GetComponent<Image>().DOFade(1, 0.2f);
            currentMenuItem.DOScale(1.2f, 0.2f);
        }
    }
    public void OpenMenu2()
    {
        if (isTransitioning)
        {
            return;
        }
        if (currentMenuItem != topButtons[1])
        {
            StartCoroutine(SwitchContents(topButtons.IndexOf(currentMenuItem), 1));
            // The panel at index 1 also resets the instructions view each time it is opened.
            this.instructions.ResetIntroduction(true, true, true);
            foreach (RectTransform button in topButtons)
            {
                button.GetComponent<Image>().DOFade(0.6f, 0.2f);
                button.DOScale(1, 0.2f);
                button.GetComponent<ButtonImageBehaviour>().enabled = false;
                button.GetComponent<Button>().interactable = false;
            }
            currentMenuItem = topButtons[1];
            currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;
            currentMenuItem.GetComponent<Button>().interactable = false;
            currentMenuItem.GetComponent<Image>().DOFade(1, 0.2f);
            currentMenuItem.DOScale(1.2f, 0.2f);
        }
    }
    public void OpenMenu3()
    {
        if (isTransitioning)
        {
            return;
        }
        if (currentMenuItem != topButtons[2])
        {
            // Refreshes the achievement highlights, when an AchievementVisualiser exists, before
            // the panel at index 2 slides in.
            if (FindObjectOfType<AchievementVisualiser>() != null)
            {
                FindObjectOfType<AchievementVisualiser>().UpdateHighlights();
            }
            StartCoroutine(SwitchContents(topButtons.IndexOf(currentMenuItem), 2));
            foreach (RectTransform button in topButtons)
            {
                button.GetComponent<Image>().DOFade(0.6f, 0.2f);
                button.DOScale(1, 0.2f);
                button.GetComponent<ButtonImageBehaviour>().enabled = false;
                button.GetComponent<Button>().interactable = false;
            }
            currentMenuItem = topButtons[2];
            currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;
            currentMenuItem.GetComponent<Button>().interactable = false;
            currentMenuItem.GetComponent<Image>().DOFade(1, 0.2f);
            currentMenuItem.DOScale(1.2f, 0.2f);
        }
    }
    public void OpenMenu4()
    {
        if (isTransitioning)
        {
            return;
        }
        if (currentMenuItem != topButtons[3])
        {
            StartCoroutine(SwitchContents(topButtons.IndexOf(currentMenuItem), 3));
            foreach (RectTransform button in topButtons)
            {
                button.GetComponent<Image>().DOFade(0.6f, 0.2f);
                button.DOScale(1, 0.2f);
                button.GetComponent<ButtonImageBehaviour>().enabled = false;
                button.GetComponent<Button>().interactable = false;
            }
            currentMenuItem = topButtons[3];
            currentMenuItem.GetComponent<ButtonImageBehaviour>().enabled = false;
            currentMenuItem.GetComponent<Button>().interactable = false;
            currentMenuItem.GetComponent<Image>().DOFade(1, 0.2f);
            currentMenuItem.DOScale(1.2f, 0.2f);
            // The panel at index 3 also fades in the version number. SwitchContents and ShowPopup
            // fade it back out.
            versionNmbr.FadeInVersionNumber();
        }
    }
    /// <summary>
    /// The fifth tab opens the quit confirmation popup instead of switching panels.
    /// </summary>
    public void OpenMenu5()
    {
        ShowPopup(SureQuitPopup);
    }
    public void OpenMenuInstructions()
    {
        this.instructions.ResetIntroduction(true, true, true);
    }

    public void ShowResetPopup()
    {
        
        this.ShowPopup(SureResetPopup);
    }

    public void ShowIncorrectModePopup()
    {
        ShowPopup(IncorrectModePopup, true);
    }

    public void ShowNewGameProgressLostPopup()
    {
        ShowPopup(LoseProgressPopup, true);
    }

    /// <summary>
    /// Build indices 2 and 5 show the chapter1 term, and 3 and 6 show chapter2. Any other scene
    /// keeps whatever term the label last had.
    /// </summary>
    public void ShowHelpPopup()
    {
        Scene currentScene = SceneManager.GetActiveScene();

        if (currentScene.buildIndex == 5 || currentScene.buildIndex == 2)
        {
            this.chapterText.Term = chapter1.mTerm;
        }
        else if (currentScene.buildIndex == 6 || currentScene.buildIndex == 3)
        {
            this.chapterText.Term = chapter2.mTerm;
        }

        this.ShowPopup(HelpPopup, true);
    }

    public void ShowInstructionPopup()
    {
        this.ShowPopup(InstructionPopup, true);
        this.OpenMenuInstructions();
    }

    /// <summary>
    /// scrollIndex is zero-based, while ScrollManager receives it plus one, so 0 becomes 1.
    /// </summary>
    public void ShowScrollPopup(int scrollIndex)
    {
        ScrollManager.instance.SetScroll(scrollIndex + 1);
        this.ShowPopup(ScrollPopup);
    }

    /// <summary>
    /// Does nothing while a popup is shown or still fading out. With completeFadeButtons the tabs
    /// fade to 0, and otherwise to 0.1. The toggle and exit buttons fade out and lock. The current
    /// panel fades out, and the shared backdrop and the popup become visible and clickable. The
    /// popup itself appears at full alpha at once, while the backdrop fades in over 0.5 s.
    /// </summary>
    void ShowPopup(CanvasGroup popup, bool completeFadeButtons = false)
    {
        if (currentPopup != null) { return; }

        foreach (Canvas canvas in this.menuCanvases)
        {
            canvas.enabled = true;
        }

        this.versionNmbr.UnfadeVersioNumber();
        foreach (RectTransform button in topButtons)
        {
           if(!completeFadeButtons)
           {
                button.GetComponent<Image>().DOFade(0.1f, 0.2f);
           }
           else
           { 
                button.GetComponent<Image>().DOFade(0, 0.2f);
           }
        }
        settings.GetComponent<Graphic>().DOFade(0, 0.5f);
        settings.GetComponent<Button>().interactable = false;

        exitButton.GetComponent<Graphic>().DOFade(0, 0.5f);
        exitButton.GetComponent<Button>().interactable = false;

        // Stops any panel tween still running, such as a SwitchContents fade-in, so it cannot
        // override this fade-out.
        contents[topButtons.IndexOf(currentMenuItem)].DOKill();

        contents[topButtons.IndexOf(currentMenuItem)].DOFade(0, 0.1f).SetEase(Ease.OutCirc);
        BasePopup.DOFade(1, 0.5f);
        BasePopup.blocksRaycasts = true;
        BasePopup.interactable = true;
        currentPopup = popup;
        currentPopup.alpha = 1;
        currentPopup.blocksRaycasts = true;
        currentPopup.interactable = true;
    }

    /// <summary>
    /// Fades the intro logo back in only when an IntroBehaviour exists and the settings overlay is
    /// closed.
    /// </summary>
    public void FadeInMainLogo()
    {
        IntroBehaviour introBehav = FindObjectOfType<IntroBehaviour>();
        if (introBehav != null && settingsOpen == false)
        {
            introBehav.FadeLogo(1, false);
        }
    }

    /// <summary>
    /// With the overlay open, this hands off to ClosePopup, which also restores the tabs and the
    /// panel. Otherwise it only hides the popup and the backdrop and brings back the toggle and
    /// exit buttons.
    /// </summary>
    public void ClosePopupToMain()
    {
        if (settingsOpen)
        {
            ClosePopup();
            return;

        }
        if (currentPopup == null)
            return;

        BasePopup.DOFade(0, 0.5f);
        BasePopup.blocksRaycasts = false;
        BasePopup.interactable = false;
       
        currentPopup.DOFade(0, 0.5f).OnComplete(() => PopUpDone());
        currentPopup.blocksRaycasts = false;
        currentPopup.interactable = false;

        settings.GetComponent<Graphic>().DOFade(1, 0.5f);
        settings.GetComponent<Button>().interactable = true;

        exitButton.GetComponent<Graphic>().DOFade(1, 0.5f);
        exitButton.GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// Credits scrolling is stopped before the null check, so it stops even when no popup is shown.
    /// Popups are recognised by GameObject name: "CreditPopup" closes in 0.2 s instead of 0.5 s and
    /// fades the version number in, and "InstructionPopup" resets the instructions. The current tab
    /// returns to full alpha, the others to 0.6, and the current panel fades back in.
    /// </summary>
    public void ClosePopup()
    {
        isMovingCredits = false;
        if (currentPopup == null)
            return;

        float fadeTime = 0.5f;
        if (currentPopup.name == "CreditPopup")
        {
            fadeTime = 0.2f;
            this.versionNmbr.FadeInVersionNumber();
        }

        if (currentPopup.name == "InstructionPopup")
        {
            this.instructions.ResetIntroduction(true, true, true);
        }

        foreach (RectTransform button in topButtons)
        {
            if(currentMenuItem != button)
            {
                button.GetComponent<Image>().DOFade(0.6f, 0.2f);
            }
            else
            {
                button.GetComponent<Image>().DOFade(1f, 0.2f);
            }

        }
        contents[topButtons.IndexOf(currentMenuItem)].DOKill();
        contents[topButtons.IndexOf(currentMenuItem)].DOFade(1, 0.5f).SetEase(Ease.OutCirc);

        BasePopup.DOFade(0, fadeTime);
        BasePopup.blocksRaycasts = false;
        BasePopup.interactable = false;

        // currentPopup stays set until this fade completes, so ShowPopup stays blocked for the
        // whole fade.
        currentPopup.DOFade(0, fadeTime).OnComplete(() => PopUpDone());
        currentPopup.blocksRaycasts = false;
        currentPopup.interactable = false;


        settings.GetComponent<Graphic>().DOFade(1, 0.5f);
        settings.GetComponent<Button>().interactable = true;

        exitButton.GetComponent<Graphic>().DOFade(1, 0.5f);
        exitButton.GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// The only place currentPopup is cleared, which allows the next ShowPopup.
    /// </summary>
    void PopUpDone()
    {
        currentPopup = null;
    }

    /// <summary>
    /// Seeds the stored language if it is missing, then enlarges the matching button to 1.2 before
    /// showing the popup. Start used 1.1.
    /// </summary>
    public void OpenLanguagePopup()
    {
        if (Serializer.instance.GetSetting("Language") == null)
        {
            Serializer.instance.ChangeSetting("Language", LocalizationManager.CurrentLanguage);
        }
        string languageSetting = Serializer.instance.GetSetting("Language").ToString();
        Button currentLanguageButton;
        languageDictionary.TryGetValue(languageSetting, out currentLanguageButton);

        if (currentLanguageButton != null)
        {
            currentLanguageButton.Select();
            currentLanguageButton.transform.DOScale(1.2f, 0.1f);
        }

        ShowPopup(LanguagePopup);
    }

    public void OpenChangeMode()
    {
        ShowPopup(ModePopup);
    }

    /// <summary>
    /// Puts the credits at y -950 and starts the Update scroll before showing the popup.
    /// </summary>
    public void OpenCreditPopup()
    {
        this.creditHolder.anchoredPosition = new Vector2(0, -950);
        this.isMovingCredits = true;
        ShowPopup(CreditsPopup, true);
    }

    private void Update()
    {
        if (isMovingCredits)
        {
            // Moves 75 units per second. Going from -950 to past 3000 covers 3950 units, about
            // 52.7 s, after which the popup closes by itself.
            this.creditHolder.anchoredPosition += Time.deltaTime * 75 * Vector2.up;
            if (this.creditHolder.anchoredPosition.y > 3000)
            {
                this.ClosePopup();
            }
        }
    }


    /// <summary>
    /// Flips token id 0 to 1 and any other value to 0, closes the popup and fades the MainMenu.
    /// DelayLoad waits 0.5 s, the length of that fade, before loading build index 5.
    /// </summary>
    public void ChangeMode()
    {
        if(GameTokenManager.instance.id == 0)
        {
            GameTokenManager.instance.SetTokenID(1);
        }
        else
        {
            GameTokenManager.instance.SetTokenID(0);
        }
        ClosePopup();
        FindObjectOfType<MainMenu>().Fade(1, 0.5f);
        StartCoroutine(DelayLoad());
    }
    IEnumerator DelayLoad()
    {
        yield return new WaitForSeconds(0.5f);
        FindObjectOfType<MainMenu>().LoadLevel(5);
        yield break;
    }

    /// <summary>
    /// Applies the given id directly. 0 shows the bee label and any other value shows the butterfly
    /// label.
    /// </summary>
    public void SelectMode(int mode)
    {
        GameTokenManager.instance.SetTokenID(mode);
        this.ClosePopup();

        if (mode == 0)
        {
            modeText.GetComponent<Localize>().Term = beeModeText.mTerm;
        }
        else
        {
            modeText.GetComponent<Localize>().Term = butterflyModeText.mTerm;
        }

    }

    /// <summary>
    /// The previously stored language's button is found and shrunk to scale 1 before the setting is
    /// overwritten, because after the write the old name is no longer available. The new language
    /// is then applied to LocalizationManager, stored, and its button selected and enlarged to 1.2.
    /// </summary>
    public void SelectLanguage(string language)
    {
        if (Serializer.instance.GetSetting("Language") == null)
        {
            Serializer.instance.ChangeSetting("Language", LocalizationManager.CurrentLanguage);
        }

        string languageSetting = Serializer.instance.GetSetting("Language").ToString();

        Button currentLanguageButton;
        languageDictionary.TryGetValue(languageSetting, out currentLanguageButton);
        if (currentLanguageButton != null)
        {
                currentLanguageButton.transform.DOScale(1f, 0.1f);
        }

        LocalizationManager.CurrentLanguage = language;
        if (Serializer.instance != null)
        {
            Serializer.instance.ChangeSetting("Language", language);
        }

        languageDictionary.TryGetValue(language, out currentLanguageButton);

        if (currentLanguageButton != null)
        {
            currentLanguageButton.Select();
            currentLanguageButton.transform.DOScale(1.2f, 0.1f);
        }
    }


    /// <summary>
    /// Works out the screen diagonal in inches from pixel size divided by dpi and treats 6.5 inches
    /// or more as a tablet. For example, 2048x1536 at 264 dpi gives 7.76 by 5.82 inches, a diagonal
    /// of about 9.7, so the result is true. A dpi of 0 makes the division infinite, which also
    /// returns true.
    /// </summary>
    public bool IsDeviceTablet()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        if (diagonalInches >= 6.5f)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    
    /// <summary>
    /// DOKill first stops any fade-in still running, such as the one from ClosePopup, so it cannot
    /// bring the button back after this fade-out.
    /// </summary>
    public void FadeOutSettingBtn()
    {
        this.settings.GetComponent<Graphic>().DOKill();
        this.settings.GetComponent<Graphic>().DOFade(0, 0.5f);
        this.settings.GetComponent<Button>().interactable = false;
    }
}
