// Job: chapter loading (MainMenu.LoadLevel, ChapterLoad, ChapterLoadHelper, RemoveOverlay), the
// 2D-to-3D transition to the next chapter (Transition2D3DIn) and the demo's time limit (DemoPopup).
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ChapterLoadTest : EngineTest
{
    /// <summary>
    /// These fields are set by BuildChapter for the facts to use. transition stays null in the demo
    /// fact, because that branch returns before creating it.
    /// </summary>
    Transition2D3DIn transition;
    PressButtonInteractable lamp;

    /// <summary>
    /// The Play button calls LoadLevel(3). In the build list set in Scenes, index 3 is
    /// "2b-CubeEscape", yet ChapterLoader must become the active scene first.
    /// </summary>
    void BuildMenu()
    {
        Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        MainMenu menu = SettingsMenuTest.MenuScene(canvas);
        new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>();
        SettingsMenuTest.Ui<Button>("Play", canvas, new Vector2(700, 300)).onClick.AddListener(() => menu.LoadLevel(3));
    }

    /// <summary>
    /// Substring(7) removes the seven letters of "Overlay", so "OverlayChapter2" becomes the term
    /// "Overlay/Chapter2".
    /// </summary>
    static void BuildChapterLoader()
    {
        ChapterLoad loader = Rooms.ChapterLoader();
        foreach (string term in new[] { "OverlayChapter2TitlePast", "OverlayChapter2", "OverlayChapter2TitleFuture", "OverlayChapter1" })
            Set(loader, term, (LocalizedString)("Overlay/" + term.Substring(7)));
        Set(loader, "clickToContinue", (LocalizedString)"Overlay/ClickToContinue");
    }

    // The first chapter's room: its overlay, a lamp to press, the settings, and the way to the next chapter.
    void BuildChapter(bool demo)
    {
        Rooms.Camera3D();
        // The room gets a Serializer with TurnOffSerialiser set to false.
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        Transform canvas = new GameObject("HUD", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        SettingsMenuTest.SettingsPanel(canvas, canvas.gameObject);
        var overlay = new GameObject("Overlay", typeof(Canvas), typeof(CanvasGroup), typeof(Animator)).AddComponent<RemoveOverlay>();
        Set(overlay, "mixer", new AudioMixer());
        Set(overlay, "continueLbl", new GameObject("Continue", typeof(TextMeshProUGUI)).AddComponent<Localize>());
        lamp = Rooms.Box("Lamp", Vector3.zero).AddComponent<PressButtonInteractable>();
        lamp.canInteract = true;
        Set(lamp, "myInteractAudio", Rooms.Sound());
        if (demo)
        {
            // The demo popup is given a demoDuration of 3 and its own CanvasGroup, whose alpha and
            // raycast blocking the demo fact reads.
            var popup = new GameObject("DemoPopup", typeof(CanvasGroup)).AddComponent<DemoPopup>();
            Set(popup, "demoDuration", 3f);
            Set(popup, "popup", popup.GetComponent<CanvasGroup>());
            return;
        }
        foreach (string image in new[] { "GameFader", "FadeOut" }) SettingsMenuTest.Ui<Image>(image, canvas, Vector2.zero);
        var volume = new GameObject("PostFX").AddComponent<Volume>();
        volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.sharedProfile.Add<Bloom>(true);
        var beam = new GameObject("Beam", typeof(SpriteRenderer), typeof(AudioSource));
        beam.SetActive(false);
        transition = new GameObject("Transition", typeof(AudioSource)).AddComponent<Transition2D3DIn>();
        // Each pair gives a field name on the transition and the value stored in it.
        foreach (var (f, v) in new (string, object)[] { ("postFXVolume", volume), ("cube", new GameObject("Cube").transform), ("beam", beam),
            ("beamSocket", new GameObject("Socket").transform), ("previewLevel3B", new GameObject("Preview").AddComponent<SpriteRenderer>()),
            ("beamBackground", Rooms.Sound(2f)), ("beamIndividual", Rooms.Sound()), ("spritesToChange", new List<SpriteRenderer>()),
            ("vignette", SettingsMenuTest.Ui<Image>("Vignette", canvas, Vector2.zero)), ("goldenCube", new GameObject("GoldenCube").transform),
            ("master", new AudioMixer()) })
            Set(transition, f, v);
    }

    /// <summary>
    /// Scenes sets the build scene list, registers a builder for each loaded scene, loads Menu,
    /// presses Play, and waits up to 3 s for ChapterLoader to become active.
    /// </summary>
    void Scenes(bool demo)
    {
        Host.SetBuildScenes("Intro", "Menu", "2DTest", "2b-CubeEscape", "ChapterLoader", "3b-CubeEscape");
        Host.OnSceneLoad("Menu", BuildMenu);
        Host.OnSceneLoad("ChapterLoader", BuildChapterLoader);
        Host.OnSceneLoad("2b-CubeEscape", () => BuildChapter(demo));
        SceneManager.LoadScene("Menu");
        Host.Frame();
        SettingsMenuTest.Press(GameObject.Find("Play").transform);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "ChapterLoader", 3f));
    }

    static string Text(string name) { return GameObject.Find(name).GetComponent<TMP_Text>().text; }

    [Fact]
    public void PlayShowsTheTitleLoadsTheChapterAndTheTransitionLeadsToTheNext()
    {
        Scenes(false);
        Assert.Equal("The future", Text("titleLbl"));
        Assert.Equal("The first chapter", Text("subLbl"));
        Assert.True(Host.RunUntil(() => SceneManager.GetSceneByName("2b-CubeEscape").isLoaded, 3f));
        Host.Run(3f);
        // This click lands away from the lamp at the origin. Afterwards, the overlay must have
        // alpha 0 and the interaction mode must be Interacting.
        Rooms.Click(Vector3.one * 3);
        Host.Run(4f);
        Assert.Equal("2b-CubeEscape", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("ChapterLoader").isLoaded);
        Assert.Equal(0f, GameObject.Find("Overlay").GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal(E_InteractionMode.Interacting, InteractionManager.instance.GetInteractionMode());
        Rooms.Click(lamp.transform.position);
        Assert.True(lamp.currentState);

        // The transition must lead back to ChapterLoader within 20 s, with levelToLoad set to
        // "3b-CubeEscape", the title "The past", and the master mixer volume at -80.
        transition.StartTransition();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "ChapterLoader", 20f));
        Assert.Equal("3b-CubeEscape", ChapterLoadHelper.instance.levelToLoad);
        Assert.Equal("The past", Text("titleLbl"));
        Get<AudioMixer>(transition, "master").GetFloat("MasterVolume", out float master);
        Assert.Equal(-80f, master);
    }

    [Fact]
    public void TheDemoPopupStopsPlayWhenItsTimeIsUp()
    {
        Scenes(true);
        // 8 s after load plus one click, the popup is still hidden; 2 s later it is fully shown
        // and blocks raycasts.
        Host.Run(4f);
        Rooms.Click(Vector3.one * 3);
        Host.Run(4f);
        CanvasGroup popup = GameObject.Find("DemoPopup").GetComponent<CanvasGroup>();
        Assert.Equal(0f, popup.alpha);
        Host.Run(2f);
        Assert.Equal(1f, popup.alpha);
        Assert.True(popup.blocksRaycasts);
        // Even with the menu marked inactive, the lamp ignores the click and the mode stays
        // Disabled.
        InteractionManager.instance.SetMenuActive(false);
        Rooms.Click(lamp.transform.position);
        Host.Run(1f);
        Assert.False(lamp.currentState);
        Assert.Equal(E_InteractionMode.Disabled, InteractionManager.instance.GetInteractionMode());
    }
}
