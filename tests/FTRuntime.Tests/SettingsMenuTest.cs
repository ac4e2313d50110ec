// Job: the settings menu (MainMenu, SettingBaseMenu): music and sound volume to the mixer and the
// settings file, a second language for every Localize label, and the fullscreen toggle (the game
// starts fullscreen), the volumes and language kept for the next start; the language toggle steps
// through the languages.
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu is built from code, driven by slider values and button clicks, and its result is read
/// from the mixer, the localized labels, the screen mode and Settings.json.
/// </summary>
public class SettingsMenuTest : EngineTest
{
    AudioMixer mixer;
    Slider music, sound;
    Localize label;
    Button french, fullscreen;
    Localize fullText;

    /// <summary>
    /// Creates a UI object with a RectTransform, an Image and T, 100 by 30 in size. SetParent with
    /// false keeps anchoredPosition relative to the parent rather than the world.
    /// </summary>
    internal static T Ui<T>(string name, Transform parent, Vector2 at) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(T));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 30);
        ((RectTransform)go.transform).anchoredPosition = at;
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Creates a TextMeshProUGUI with a Localize whose Term is set to the given term.
    /// </summary>
    internal static Localize Label(string name, Transform parent, string term)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Localize));
        go.transform.SetParent(parent, false);
        go.GetComponent<Localize>().Term = term;
        return go.GetComponent<Localize>();
    }

    /// The menu scene's camera, managers, canvas, MainMenu and SettingBaseMenu, built inside Host.Build.
    internal static MainMenu MenuScene(Transform canvas)
    {
        Rooms.Camera3D();
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        new GameObject("Token").AddComponent<GameTokenManager>();
        new GameObject("EventSystem", typeof(EventSystem));
        var menu = new GameObject("Menu", typeof(AudioSource)).AddComponent<MainMenu>();
        SettingBaseMenu settings = SettingsPanel(canvas, menu.gameObject);
        Slider music = Ui<Slider>("Music", canvas, new Vector2(100, 500)), sound = Ui<Slider>("Sound", canvas, new Vector2(100, 450));
        // Both sliders are set to 1 before the listeners are added, so that first assignment does
        // not reach the menu. Later changes call MusicVolumeChanged or SoundVolumeChanged with the
        // slider itself.
        music.value = sound.value = 1;
        music.onValueChanged.AddListener(_ => menu.MusicVolumeChanged(music));
        sound.onValueChanged.AddListener(_ => menu.SoundVolumeChanged(sound));
        // Each tuple names a MainMenu field and the object to put in it; review, credits and
        // social get bare GameObjects or transforms.
        foreach (var (f, v) in new (string, object)[] { ("fadeBlackImageOveral", Ui<Image>("Fade", canvas, Vector2.zero)),
            ("fadeBlackImage", Ui<Image>("Dim", canvas, Vector2.zero)), ("settingsBaseMenu", settings), ("mixer", new AudioMixer()),
            ("musicSlider", music), ("soundSlider", sound), ("reviewBtn", new GameObject("Review")), ("reviewText", new GameObject("ReviewText")),
            ("creditsBtn", new GameObject("Credits").transform), ("creditsText", new GameObject("CreditsText").transform),
            ("socialContainer", new GameObject("Social").transform) })
            Set(menu, f, v);
        // The label read by the language check: its text is expected to be "Jouer" in French.
        Label("PlayLabel", canvas, "Menu/Play");
        return menu;
    }

    /// The settings panel a menu or a room holds, with its language, fullscreen and cog buttons.
    internal static SettingBaseMenu SettingsPanel(Transform canvas, GameObject on)
    {
        // Two language buttons are placed at x 300 and 450. Each closure captures its own loop
        // variable, so the French button calls SelectLanguage("French").
        new GameObject("Resize").AddComponent<DetectResize>();
        new GameObject("Vignette").AddComponent<VignetteBehaviour>().setScalingFactor = false;
        var settings = on.AddComponent<SettingBaseMenu>();
        var languages = new List<string> { "English", "French" };
        var buttons = new List<Button>();
        foreach (string l in languages)
        {
            Button b = Ui<Button>(l, canvas, new Vector2(300 + 150 * buttons.Count, 300));
            b.onClick.AddListener(() => settings.SelectLanguage(l));
            buttons.Add(b);
        }
        // The fullscreen button calls ToggleFullScreen directly, with no other handler.
        Ui<Button>("Fullscreen", canvas, new Vector2(300, 200)).onClick.AddListener(settings.ToggleFullScreen);
        var top = Ui<Button>("General", canvas, new Vector2(300, 700)).gameObject.AddComponent<ButtonImageBehaviour>();
        // The text labels are built with empty terms. The On/Off/Low/High and mode strings are
        // LocalizedString casts under "Settings/".
        foreach (var (f, v) in new (string, object)[] { ("topButtons", new List<RectTransform> { (RectTransform)top.transform }),
            ("settings", Ui<Button>("Cog", canvas, new Vector2(50, 700)).transform), ("exitButton", Ui<Button>("Exit", canvas, new Vector2(50, 650)).gameObject),
            ("modeText", Label("ModeLabel", canvas, "").GetComponent<TMP_Text>()), ("fullscreenText", Label("FullLabel", canvas, "").GetComponent<TMP_Text>()),
            ("qualityText", Label("QualityLabel", canvas, "").GetComponent<TMP_Text>()), ("languages", languages), ("languageButtons", buttons),
            ("onText", (LocalizedString)"Settings/On"), ("offText", (LocalizedString)"Settings/Off"), ("lowText", (LocalizedString)"Settings/Low"),
            ("highText", (LocalizedString)"Settings/High"), ("beeModeText", (LocalizedString)"Settings/BeeMode"),
            ("butterflyModeText", (LocalizedString)"Settings/ButterflyMode") })
            Set(settings, f, v);
        return settings;
    }

    /// <summary>
    /// After the build, the fields are read back through Get and through Find by name. Find only
    /// sees direct children, which works because Ui and Label parent to the canvas.
    /// </summary>
    void BuildMenu()
    {
        Host.Build(() =>
        {
            Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
            MainMenu menu = MenuScene(canvas);
            mixer = Get<AudioMixer>(menu, "mixer");
            music = Get<Slider>(menu, "musicSlider");
            sound = Get<Slider>(menu, "soundSlider");
            french = canvas.Find("French").GetComponent<Button>();
            fullscreen = canvas.Find("Fullscreen").GetComponent<Button>();
            label = canvas.Find("PlayLabel").GetComponent<Localize>();
            fullText = canvas.Find("FullLabel").GetComponent<Localize>();
        });
        Host.Frame();
    }

    /// <summary>
    /// Clicks at the component's transform x and y as pointer coordinates, then runs one frame so
    /// the click is handled.
    /// </summary>
    internal static void Press(Component ui)
    {
        Host.Click(ui.transform.position.x, ui.transform.position.y);
        Host.Frame();
    }

    /// <summary>
    /// Returns the mixer's named float; GetFloat's bool result is ignored.
    /// </summary>
    static float Db(AudioMixer m, string name) { m.GetFloat(name, out float v); return v; }

    [Fact]
    public void VolumesLanguageAndFullscreenAreKeptForTheNextStart()
    {
        // Five languages are expected from localization, in this order.
        Assert.Equal(new[] { "English", "French", "German", "Spanish", "Dutch" }, LocalizationManager.GetAllLanguages());
        BuildMenu();
        music.value = 0.5f;
        sound.value = 0.25f;
        Press(french);
        Press(fullscreen);
        // The expected -6.02 equals 20·log10(0.5), the music slider's value.
        Assert.Equal(-6.02f, Db(mixer, "MusicVolume"), 2);
        Assert.Equal(-7.04f, Db(mixer, "SFXVolume"), 2);
        Assert.Equal("Jouer", label.GetComponent<TMP_Text>().text);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal("Désactivé", fullText.GetComponent<TMP_Text>().text);
        // The settings file is written during the session, before any restart.
        string file = File.ReadAllText(dataFolder + "/Serialization/SaveFiles/Settings.json");
        Assert.Contains("\"MusicVolume\":0.5", file);
        Assert.Contains("\"SFXVolume\":0.25", file);
        Assert.Contains("\"Language\":\"French\"", file);

        // After the reset the data path is pointed back at the same folder, so the second menu
        // reads the Settings.json written above.
        Host.Reset();
        Host.PersistentDataPath = dataFolder;
        BuildMenu();
        Assert.Equal(0.5f, music.value);
        Assert.Equal(0.25f, sound.value);
        Assert.Equal(-6.02f, Db(mixer, "MusicVolume"), 2);
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal("Jouer", label.GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void TheLanguageToggleMovesToTheNextLanguageEveryThreeSeconds()
    {
        // Only the ToggleLanguage component exists. It moves to French after 3.1 s and to German 3
        // s later, following the order of the language list.
        Host.Build(() => new GameObject("Toggle").AddComponent<ToggleLanguage>());
        Host.Run(3.1f);
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Host.Run(3f);
        Assert.Equal("German", LocalizationManager.CurrentLanguage);
    }
}
