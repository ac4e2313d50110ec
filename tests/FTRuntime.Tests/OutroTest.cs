// Job: finale, the outro (OutroBehaviour): stepped through its pages, the tree, the flowers and the
// credits to the last page, it keeps "CompletedPlaythrough", deletes the chapters' autosaves and goes back to the menu.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OutroTest : EngineTest
{
    Transform canvas;
    OutroBehaviour outro;
    List<Image> flowers;
    /// <summary>
    /// Two distinct 1×1 sprites. The final asserts check that each of them is used.
    /// </summary>
    List<Sprite> flowerSprites = new List<Sprite> { Picture(), Picture() };
    readonly Dictionary<string, Button> pageButtons = new Dictionary<string, Button>();

    /// <summary>
    /// Makes a RectTransform object under the given parent, or under the canvas when there is none.
    /// It returns an existing T if one is there (such as the RectTransform itself) and otherwise
    /// adds one.
    /// </summary>
    T Ui<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent ? parent : canvas, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    TextMeshProUGUI Label(string name, Transform parent = null)
    {
        TextMeshProUGUI text = Ui<TextMeshProUGUI>(name, parent);
        text.gameObject.AddComponent<Localize>();
        return text;
    }

    /// <summary>
    /// The sprite comes from a blank 1×1 texture.
    /// </summary>
    static Sprite Picture() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }

    /// A page of the outro: a hidden canvas group with the button that leads on, as the scene wires it.
    CanvasGroup Page(string name, UnityEngine.Events.UnityAction next, float x)
    {
        CanvasGroup page = Ui<CanvasGroup>(name);
        Set(page.gameObject.AddComponent<IntroContent>(), "graphics", new List<Graphic>());
        page.alpha = 0;
        // Only Page0 starts out interactable and blocking raycasts. Every page starts at alpha 0.
        page.interactable = page.blocksRaycasts = name == "Page0";
        // A page with no next action gets no button, so Press cannot be used on Page1 or Credits.
        if (next == null) return page;
        Button button = Ui<Image>(name + "Button", page.transform).gameObject.AddComponent<Button>();
        // Each button has its own x at y = 300, from 100 up to 1300, so a click at one button's
        // position hits only that button.
        button.transform.position = new Vector3(x, 300, 0);
        button.onClick.AddListener(next);
        pageButtons[name] = button;
        return page;
    }

    /// <summary>
    /// Clicks the page's button, then allows 2.1 seconds before the next press.
    /// </summary>
    void Press(string page) { Vector3 p = pageButtons[page].transform.position; Host.Click(p.x, p.y); Host.Run(2.1f); }

    void BuildOutro()
    {
        // Serialization is left on, so settings are written to disk.
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        new GameObject("Token").AddComponent<GameTokenManager>().id = 0;
        new GameObject("LoadHelper").AddComponent<ChapterLoadHelper>();
        new GameObject("Input").AddComponent<InputProcessor>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        var volume = new GameObject("PostFX").AddComponent<Volume>();
        volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.sharedProfile.Add<Beautify.Universal.Beautify>();
        volume.sharedProfile.Add<ColorAdjustments>();
        var mood = new GameObject("Mood").AddComponent<MoodEnhancer2D>();
        Set(mood, "vignette", Ui<Image>("Vignette"));
        Set(mood, "flickerImg", Ui<Image>("Flicker"));
        Set(mood, "postFXVolume", volume);
        new GameObject("Achievements").AddComponent<AchievementManager>();
        var trees = Ui<TreeManager>("Trees");
        Set(trees, "treePrefab", new GameObject("TreePrefab", typeof(RectTransform), typeof(Image)));
        Set(trees, "TreeSprites", new List<Sprite> { Picture() });
        // One mixer is shared by the menu and the outro's master field.
        var mixer = new AudioMixer();
        BuildMenus(mixer);

        outro = new GameObject("Outro").AddComponent<OutroBehaviour>();
        var content = new List<CanvasGroup>
        {
            Page("Page0", outro.Ready, 100), Page("Page1", null, 0), Page("Page2", outro.LoopClosed, 300),
            Page("Page3", outro.TimeDoesntExist, 500), Page("Page4", outro.SamePerson, 700), Page("Page5", outro.Hands, 900),
            Page("Credits", null, 0), Page("Page7", outro.Blossom, 1100),
        };
        Set(outro, "content", content);
        CanvasGroup last = Page("LastPage", outro.LoadMain, 1300);
        Set(outro, "lastPage", last);
        foreach (string image in new[] { "rose", "oldRose", "bigRose", "albert", "fadeIMG", "flowerBunch", "flowerBunch2", "backgroundImage", "harvey" })
            Set(outro, image, Ui<Image>(image));
        var tree = Ui<Image>("Tree");
        tree.gameObject.AddComponent<AudioSource>();
        var treeAnimator = tree.gameObject.AddComponent<Animator>();
        // The tree's Animator starts disabled.
        treeAnimator.enabled = false;
        Set(outro, "treeAnimator", treeAnimator);
        Set(outro, "treeEvent", Rooms.Sound());
        flowers = Enumerable.Range(0, 12).Select(i => Ui<Image>("Flower" + i)).ToList();
        // The outro gets its own copy of the list, holding the same twelve images the test checks.
        Set(outro, "flowers", flowers.ToList());
        Set(outro, "flowerSprites", flowerSprites);
        Set(outro, "creditsHolder", Ui<RectTransform>("CreditsRoll"));
        var bee = new GameObject("Bee");
        new GameObject("BeeBody", typeof(AudioSource)).transform.SetParent(bee.transform, false);
        bee.SetActive(false);
        Set(outro, "Bee", bee);
        var butterfly = Ui<RectTransform>("Butterfly").gameObject;
        butterfly.SetActive(false);
        Set(outro, "Butterfly", butterfly);
        // The music source is added on the outro's own object.
        Set(outro, "musicSource", outro.gameObject.AddComponent<AudioSource>());
        Set(outro, "creditMusic", Host.MakeAudioClip("credits", 60));
        Set(outro, "beeButterflyEndText", Label("EndText"));
        Set(outro, "master", mixer);
        var review = new GameObject("Review");
        Label("ReviewText", review.transform);
        Set(outro, "reviewButton", review);
    }

    /// The menu objects the outro's scene holds: the menu's fade and the settings button.
    void BuildMenus(AudioMixer mixer)
    {
        var menu = new GameObject("Menu", typeof(AudioSource)).AddComponent<MainMenu>();
        Set(menu, "fadeBlackImageOveral", Ui<Image>("MenuFade"));
        Set(menu, "mixer", mixer);
        Set(menu, "musicSlider", Ui<Slider>("Music"));
        Set(menu, "soundSlider", Ui<Slider>("Sound"));
        foreach (string o in new[] { "reviewBtn", "reviewText" }) Set(menu, o, new GameObject(o));
        foreach (string t in new[] { "creditsBtn", "creditsText", "socialContainer" }) Set(menu, t, new GameObject(t).transform);

        var settings = new GameObject("Settings").AddComponent<SettingBaseMenu>();
        var gear = Ui<Image>("SettingsButton");
        gear.gameObject.AddComponent<Button>();
        var top = Ui<Image>("TopButton");
        Set(top.gameObject.AddComponent<ButtonImageBehaviour>(), "targetGraphic", top);
        Set(settings, "topButtons", new List<RectTransform> { top.rectTransform });
        Set(settings, "settings", gear.rectTransform);
        foreach (string text in new[] { "modeText", "fullscreenText", "qualityText" })
            Set(settings, text, Label(text));
        Set(settings, "languageButtons", new List<Button>());
        Set(settings, "languages", new List<string>());
        new GameObject("Resize").AddComponent<DetectResize>();
    }

    [Fact]
    public void ThePagesTreeAndCreditsEndInTheMenuWithTheAutosavesGone()
    {
        // A fixed seed makes the flower picture choices the same on every run.
        UnityEngine.Random.InitState(7);
        Host.SetBuildScenes("Intro", "MainMenu", "ChapterLoader", "2DTest", "2DTestLevel2", "Outro");
        // Autosaves live under SaveFiles/<chapter>/AutoSave in the data folder.
        string saves = Path.Combine(dataFolder, "Serialization", "SaveFiles");
        foreach (string chapter in new[] { "2DTest", "2DTestLevel2" })
        {
            Directory.CreateDirectory(Path.Combine(saves, chapter, "AutoSave"));
            File.WriteAllText(Path.Combine(saves, chapter, "AutoSave", "Room.json"), "{}");
        }
        Host.Build(BuildOutro);
        // Nine seconds after start-up, the test expects both chapters' autosave folders to be gone
        // and the setting to be stored.
        Host.Run(9f);
        Assert.False(Directory.Exists(Path.Combine(saves, "2DTest", "AutoSave")));
        Assert.False(Directory.Exists(Path.Combine(saves, "2DTestLevel2", "AutoSave")));
        Assert.Equal("true", Serializer.instance.GetSetting("CompletedPlaythrough"));

        // Only the pages that have buttons are pressed, in content order.
        foreach (string page in new[] { "Page0", "Page2", "Page3", "Page4", "Page5", "Page7" }) Press(page);
        Host.Run(10f);
        Assert.True(Get<bool>(outro, "isScrollingCredits"));
        // Every flower of the tree blooms, in each of the flower pictures.
        Assert.All(flowers, f => Assert.Contains(f.sprite, flowerSprites));
        Assert.All(flowerSprites, s => Assert.Contains(flowers, f => f.sprite == s));

        // Holding the screen speeds the credits up.
        Host.Pointer(10, 10);
        Host.Press();
        // Waits up to 60 seconds for the last page.
        Assert.True(Host.RunUntil(() => Get<bool>(outro, "showingLastPage"), 60f));
        Host.Release();
        Host.Run(1f);

        Press("LastPage");
        Host.Run(3f);
        // The active scene is expected to be the chapter loader, with the main menu as its level
        // to load.
        Assert.Equal("ChapterLoader", SceneManager.GetActiveScene().name);
        Assert.Equal("MainMenu", ChapterLoadHelper.instance.levelToLoad);
        // The setting has to be on disk in Settings.json, not only in memory.
        Assert.Contains("\"CompletedPlaythrough\":\"true\"", File.ReadAllText(Path.Combine(saves, "Settings.json")));
    }
}
