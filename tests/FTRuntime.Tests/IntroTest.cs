// Job: the main menu's Play, the instructions and the intro (InstructionMenu, IntroBehaviour): the
// player picks future and butterfly, and the chapter loader is loaded with the chosen variant. Play
// puts away the bee flying across the menu.
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Loads the Menu scene, builds its UI through BuildMenu and plays Play, the instructions and the
/// intro by pressing buttons as a player would. It then checks the choices saved once ChapterLoader
/// is active.
/// </summary>
public class IntroTest : EngineTest
{
    /// <summary>
    /// BuildMenu sets this canvas, and Part uses it as the default parent.
    /// </summary>
    Transform canvas;

    /// <summary>
    /// UiButton makes a button through SettingsMenuTest.Ui. It adds a ButtonImageBehaviour aimed at
    /// the button's own Image and wires the click handler.
    /// </summary>
    Button UiButton(string name, Transform parent, Vector2 at, UnityEngine.Events.UnityAction onClick)
    {
        Button b = SettingsMenuTest.Ui<Button>(name, parent, at);
        b.gameObject.AddComponent<ButtonImageBehaviour>();
        Set(b.GetComponent<ButtonImageBehaviour>(), "targetGraphic", b.GetComponent<Image>());
        b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// Part makes a UI object holding a RectTransform and T. It parents the object to the given
    /// transform, or to the canvas when none is given, keeping local placement.
    /// </summary>
    T Part<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(parent ?? canvas, false);
        return go.GetComponent<T>();
    }

    // An intro step: a canvas group whose IntroContent fades in its buttons.
    CanvasGroup Content(string name, IntroBehaviour intro, params (string, UnityEngine.Events.UnityAction)[] buttons)
    {
        CanvasGroup group = Part<CanvasGroup>(name, intro.transform);
        group.alpha = 0;
        group.blocksRaycasts = false;
        // Buttons run from x -300 in steps of 150 at y 300, so the third would sit at 0. Their
        // Images are collected as the graphics IntroContent fades.
        var graphics = buttons.Select((b, i) => (Graphic)UiButton(b.Item1, group.transform, new Vector2(-300 + 150 * i, 300), b.Item2).GetComponent<Image>()).ToList();
        Set(group.gameObject.AddComponent<IntroContent>(), "graphics", graphics);
        return group;
    }

    void BuildMenu()
    {
        canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        MainMenu menu = SettingsMenuTest.MenuScene(canvas);
        // The Instagram button is placed at (900, 1000) and wired to the menu's OpenInstagram.
        UiButton("Instagram", canvas, new Vector2(900, 1000), menu.OpenInstagram);
        new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>();
        // One AudioSource serves as both level and menu music.
        var music = new GameObject("Music", typeof(AudioSource)).AddComponent<MusicManager>();
        Set(music, "levelMusic", music.GetComponent<AudioSource>());
        Set(music, "menuMusic", music.GetComponent<AudioSource>());
        // The single 4x4 sprite is reused for the trees and for all device sprites.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var trees = Part<TreeManager>("Trees");
        Set(trees, "TreeSprites", new List<Sprite> { sprite });
        Set(trees, "treePrefab", Part<Image>("TreePrefab", trees.transform).gameObject);

        var intro = Part<IntroBehaviour>("Intro");
        intro.GetComponent<RectTransform>().anchoredPosition = new Vector2(960, 540);
        intro.gameObject.AddComponent<CanvasGroup>();
        // Time and Animal get no buttons of their own; their choices are the Past, Future, Bee and
        // Butterfly buttons set as fields below. ReadyCheck offers Ready and NotYet.
        var contents = new List<CanvasGroup> { Content("Welcome", intro, ("Begin", intro.Progress)), Content("Time", intro),
            Content("TimeChosen", intro, ("Right", intro.ProgressTime)), Content("CanHear", intro, ("Yes", intro.ProgressCanHear)),
            Content("Animal", intro), Content("AnimalCheck", intro, ("Sure", intro.AnimalCheckDone)),
            Content("ReadyCheck", intro, ("Ready", intro.LastCheck), ("NotYet", intro.NotReadyAtEnd)), Content("Final", intro, ("Go", intro.LoadLevel)),
            Content("Loading", intro) };
        // Each pair assigns a value to the intro field with that name. The four choice buttons sit
        // directly under the intro, outside any content group.
        foreach (var (f, v) in new (string, object)[] { ("logoGroup", Part<CanvasGroup>("Logo")), ("CubeGroup", Part<CanvasGroup>("CubeGroup")),
            ("fadeDelay", 0.3f), ("cube", Part<Image>("Cube").transform), ("content", contents), ("intro", intro.GetComponent<CanvasGroup>()),
            ("PastButton", UiButton("Past", intro.transform, new Vector2(300, 400), intro.ChosePast)),
            ("FutureButton", UiButton("Future", intro.transform, new Vector2(500, 400), intro.ChoseFuture)),
            ("BeeButton", UiButton("Bee", intro.transform, new Vector2(300, 500), intro.ChoseBee)),
            ("ButterflyButton", UiButton("Butterfly", intro.transform, new Vector2(500, 500), intro.ChoseButterfly)),
            ("CantHear", Content("CantHear", intro)), ("DontTrust", Content("DontTrust", intro)),
            ("NotReady", Content("NotReady", intro, ("ReadyNow", intro.LastCheck))), ("myAudio", intro.gameObject.AddComponent<AudioSource>()) })
            Set(intro, f, v);
        // Each of the six text fields gets a Localize on its own TextMeshProUGUI.
        foreach (string label in new[] { "timeChosenText", "canHearText", "chooseAnimalText", "sureAnimalText", "readyText", "notReadyText" })
            Set(intro, label, Part<TextMeshProUGUI>(label).gameObject.AddComponent<Localize>());
        // Every button under the intro starts non-interactable. The choice buttons are then made
        // interactable but disabled, so Tap must wait until the intro enables them.
        foreach (Button b in intro.GetComponentsInChildren<Button>()) b.interactable = false;
        foreach (string b in new[] { "Past", "Future", "Bee", "Butterfly" }) { Button choice = intro.transform.Find(b).GetComponent<Button>(); choice.enabled = false; choice.interactable = true; }

        var steps = Part<InstructionMenu>("Instructions");
        steps.gameObject.AddComponent<CanvasGroup>();
        // Rect makes an Image with a Fill child Image and returns the outer rect.
        RectTransform Rect(string name) { Image i = Part<Image>(name, steps.transform); Part<Image>("Fill", i.transform); return i.rectTransform; }
        // Step makes an instructions button with a ButtonTextBehaviour aimed at its Label text.
        Button Step(string name, Vector2 at, UnityEngine.Events.UnityAction onClick)
        {
            Button b = SettingsMenuTest.Ui<Button>(name, steps.transform, at);
            Set(b.gameObject.AddComponent<ButtonTextBehaviour>(), "targetGraphic", Part<TextMeshProUGUI>("Label", b.transform));
            b.onClick.AddListener(onClick);
            return b;
        }
        // There are five step groups, each with an InstructionFlow and its own Talk text. They
        // match the five dots and the five Next presses in the test.
        var flows = Enumerable.Range(0, 5).Select(i => Part<CanvasGroup>("Step" + i, steps.transform)).ToList();
        foreach (CanvasGroup f in flows) f.gameObject.AddComponent<InstructionFlow>().talkText = Part<TextMeshProUGUI>("Talk", f.transform);
        foreach (var (f, v) in new (string, object)[] { ("canvasContents", flows), ("background", Part<CanvasGroup>("Background")),
            ("dotImages", Enumerable.Range(0, 5).Select(i => Part<Image>("Dot" + i)).ToList()), ("intro", intro),
            ("playButton", UiButton("Play", canvas, new Vector2(700, 300), steps.StartNewGame).gameObject),
            ("continueButton", Part<Button>("Continue").gameObject), ("fadeImg", Part<CanvasGroup>("FadeImg")),
            ("dotParent", Rect("Dots")), ("backButton", Step("Back", new Vector2(600, 950), steps.Back)),
            ("nextButton", Step("Next", new Vector2(750, 950), steps.SelectNext)), ("stepText", Part<TextMeshProUGUI>("StepText")),
            ("deviceSprites", Enumerable.Repeat(sprite, 4).ToList()), ("deviceSpritesTurned", Enumerable.Repeat(sprite, 4).ToList()) })
            Set(steps, f, v);
        // Twelve decorative rects are each made with Rect and assigned to the field of that name.
        foreach (string r in new[] { "device1", "device2", "loading1", "loading2", "logo1", "logo2", "cloud1", "cloud2", "cloud3", "cloud4", "innerCloud1", "innerCloud2" })
            Set(steps, r, Rect(r));

        // The bee flies across the menu; the butterfly, not flying, is inactive.
        var animals = Part<BeeButterflyMainMenu>("Animals");
        // Animal makes the animal under the Animals object with an Image child carrying an
        // AudioSource. The animal is active only if it is flying.
        GameObject Animal(string name, bool flying)
        {
            var animal = Part<RectTransform>(name, animals.transform).gameObject;
            Part<Image>(name + "Image", animal.transform).gameObject.AddComponent<AudioSource>();
            animal.SetActive(flying);
            return animal;
        }
        Set(animals, "bee", Animal("FlyingBee", true));
        Set(animals, "butterfly", Animal("FlyingButterfly", false));
        Set(steps, "beeButterflyAnim", animals);
    }

    // The player waits until the button can be pressed, then presses it.
    void Tap(string path)
    {
        // The path is a GameObject name looked up with GameObject.Find.
        Button b = GameObject.Find(path).GetComponent<Button>();
        // Waits up to 15 s until the button is interactable, enabled and its Image takes raycasts.
        // The path is the failure message.
        Assert.True(Host.RunUntil(() => b.IsInteractable() && b.enabled && b.GetComponent<Image>().raycastTarget, 15f), path);
        // Another 1.2 s passes before the press.
        Host.Run(1.2f);
        SettingsMenuTest.Press(b);
    }

    [Fact]
    public void TheIntroChoosesFutureAndButterflyAndLoadsTheChapter()
    {
        Host.SetBuildScenes("Intro", "Menu", "2DTest", "2b-CubeEscape", "ChapterLoader");
        // BuildMenu runs each time the Menu scene loads.
        Host.OnSceneLoad("Menu", BuildMenu);
        // When ChapterLoader loads it gets one swap entry holding a bee term and a butterfly term,
        // written into SwapLabel.
        Host.OnSceneLoad("ChapterLoader", () =>
        {
            var swap = new GameObject("Swap").AddComponent<BeeButterflyTextSwap>();
            var entry = new TextSwapContainer { beeTerm = "Settings/BeeMode", butterflyTerm = "Settings/ButterflyMode" };
            entry.textToset = new GameObject("SwapLabel", typeof(TextMeshProUGUI)).AddComponent<Localize>();
            swap.swapContainer = new List<TextSwapContainer> { entry };
        });
        SceneManager.LoadScene("Menu");
        Host.Frame();
        Tap("Instagram");
        // Host records the addresses the game opens, so this checks the Instagram button opened
        // its address.
        Assert.Contains("https://www.instagram.com/examplestudio/", Host.OpenedUrls);

        GameObject bee = GameObject.Find("FlyingBee");
        Tap("Play");
        // Within one second of Play, the flying bee must be inactive.
        Assert.True(Host.RunUntil(() => !bee.activeSelf, 1f));
        // Five Next presses walk through the five instruction steps.
        for (int i = 0; i < 5; i++) Tap("Next");
        // Picks Future and Butterfly, answers the checks, then chooses NotYet at the ready check.
        foreach (string step in new[] { "Begin", "Future", "Right", "Yes", "Butterfly", "Sure", "NotYet" }) Tap(step);
        Host.Run(2f);
        // NotYet keeps the game in the Menu scene with NotReady fully shown and Final hidden,
        // compared to two decimal places.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, GameObject.Find("NotReady").GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal(0f, GameObject.Find("Final").GetComponent<CanvasGroup>().alpha, 2);
        Tap("ReadyNow");
        Tap("Go");

        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "ChapterLoader", 5f));
        // Choosing Future leaves the IsPast setting at "0".
        Assert.Equal("0", Serializer.instance.GetSetting("IsPast").ToString());
        Assert.Equal(1, GameTokenManager.instance.id);
        // Choosing Future and Butterfly makes 2b-CubeEscape the level the chapter loader will
        // load.
        Assert.Equal("2b-CubeEscape", ChapterLoadHelper.instance.levelToLoad);
        Host.Frame();
        // One frame later the swap label shows the localised butterfly term.
        Assert.Equal("Butterfly mode", GameObject.Find("SwapLabel").GetComponent<TMP_Text>().text);
    }
}
