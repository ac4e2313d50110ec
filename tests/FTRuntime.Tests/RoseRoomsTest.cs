// Job: Rose's 2D rooms (StartLetterScript): opening the envelope and the letter, setting the symbols to
// the variant's pattern opens the matchbox (the other variant's pattern brings up the incorrect-mode
// popup after 2 s), taking it and stepping back ends the start; the saved step is restored.
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds the letter room from code and then drives it with clicks, a drag and a scroll.
/// It asserts the step counter and which objects are shown. The fields hold the built objects so
/// the test body can reach them, and the rebuild after Host.Reset overwrites every one of them.
/// </summary>
public class RoseRoomsTest : EngineTest
{
    StartLetterScript letter;
    ToggleActive envelope;
    DisplaceInteractable flap;
    List<SpriteToggle> symbols;
    GameObject closedLetter, openLetter, oldBox, newBox;
    PickUp2DInteractable matchbox;
    /// <summary>
    /// Assigned inside BuildSettingsMenu. Its alpha is how the test tells the incorrect-mode popup
    /// apart: 0 while hidden, 1 once shown.
    /// </summary>
    CanvasGroup incorrectMode;

    /// <summary>
    /// Each call makes a separate GameObject with a RectTransform, so UI components such as Image,
    /// Canvas or TextMeshProUGUI get a rect to lay out in.
    /// </summary>
    static T UI<T>(string name) where T : Component => new GameObject(name, typeof(RectTransform)).AddComponent<T>();

    /// <summary>
    /// Builds a world object at the given position with a collider, a sprite renderer and an audio
    /// source, then adds T. The box size of 0.5 reaches only 0.25 units either side of the centre,
    /// so clicks must land close to the position.
    /// </summary>
    static T Sprite<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource));
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        return go.AddComponent<T>();
    }

    // The level's settings menu, whose popups the room may bring up.
    void BuildSettingsMenu()
    {
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        new GameObject("Resize").AddComponent<DetectResize>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        var menu = new GameObject("Settings Menu").AddComponent<SettingBaseMenu>();
        var top = UI<Image>("Top Button");
        // The top button's ButtonImageBehaviour gets the same Image it sits on as its
        // targetGraphic.
        Set(top.gameObject.AddComponent<ButtonImageBehaviour>(), "targetGraphic", top);
        Set(menu, "topButtons", new List<RectTransform> { top.rectTransform });
        Set(menu, "settings", UI<Image>("Settings").gameObject.AddComponent<Button>().GetComponent<RectTransform>());
        Set(menu, "exitButton", UI<Image>("Exit").gameObject.AddComponent<Button>().gameObject);
        Set(menu, "contents", new List<CanvasGroup> { UI<CanvasGroup>("Content") });
        Set(menu, "menuCanvases", new List<Canvas> { UI<Canvas>("Menu Canvas") });
        // Each of the three labels is a TextMeshProUGUI with a Localize on the same object; the
        // menu field receives its TMP_Text.
        foreach (string text in new[] { "modeText", "fullscreenText", "qualityText" })
            Set(menu, text, UI<TextMeshProUGUI>(text).gameObject.AddComponent<Localize>().GetComponent<TMP_Text>());
        // Each term is cast from a string under the "Menu/" prefix; for example, "beeModeText"
        // becomes "Menu/beeModeText".
        foreach (string term in new[] { "beeModeText", "butterflyModeText", "onText", "offText", "lowText", "highText" })
            Set(menu, term, (LocalizedString)("Menu/" + term));
        // Empty lists: this room's menu has no language choices or language buttons.
        Set(menu, "languages", new List<string>());
        Set(menu, "languageButtons", new List<Button>());
        var version = new GameObject("Version").AddComponent<VersionText>();
        Set(version, "_text", UI<TextMeshProUGUI>("Version Text"));
        Set(menu, "versionNmbr", version);
        Set(menu, "BasePopup", UI<CanvasGroup>("Base Popup"));
        // The assignment inside the call keeps the popup in the field, and alpha 0 starts it
        // hidden.
        Set(menu, "IncorrectModePopup", incorrectMode = UI<CanvasGroup>("Incorrect Mode"));
        incorrectMode.alpha = 0;
    }

    /// <summary>
    /// Writes variant to GameTokenManager.id before the puzzle is built; the test data pairs each
    /// variant with its own symbol pattern. When savedStep is above zero, the step is written after
    /// the first frame and Initialize is called, as when a save is restored.
    /// </summary>
    void BuildLetterRoom(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            BuildSettingsMenu();
            var tutorial = new GameObject("Tutorial", typeof(CanvasGroup)).AddComponent<TutorialManager>();
            Set(tutorial, "textBackground", UI<Image>("Hint Background"));
            Set(tutorial, "TutorialCanvas", tutorial.GetComponent<CanvasGroup>());

            // The letter object also carries the desk Camera2DView, and that view is the camera
            // manager's startView.
            letter = new GameObject("Letter Puzzle", typeof(AudioSource)).AddComponent<StartLetterScript>();
            var desk = letter.gameObject.AddComponent<Camera2DView>();
            desk.transform.position = cam.transform.position;
            // The room view goes to the letter as newView and, like the desk view, sits at the
            // camera's position.
            var room = new GameObject("Room View").AddComponent<Camera2DView>();
            room.transform.position = cam.transform.position;
            var cameras = cam.gameObject.AddComponent<CameraManager2D>();
            Set(cameras, "startView", desk);
            Set(cameras, "curve", new AnimationCurve());
            Set(cameras, "curveBack", new AnimationCurve());
            Set(cameras, "fadeImage", UI<Image>("Fade"));
            // Each arrow field gets its own Image object; the field names keep their mixed
            // capitals.
            foreach (string arrow in new[] { "rightArrow", "leftArrow", "UpArrow", "DownArrow" })
                Set(cameras, arrow, UI<Image>(arrow).gameObject);

            closedLetter = new GameObject("Closed Letter");
            oldBox = new GameObject("Old Box");
            (openLetter = new GameObject("Open Letter")).SetActive(false);
            (newBox = new GameObject("New Box", typeof(AudioSource))).SetActive(false);
            matchbox = Sprite<PickUp2DInteractable>("Matchbox", new Vector3(0, 2.5f, 0));
            matchbox.RenderersToDisable = new List<Renderer>();

            // The flap starts disabled and is listed in the envelope's newStateInteractables; the
            // test drags it only after clicking the envelope. It moves up from y -2 towards its
            // maximum at y -1.
            flap = Sprite<DisplaceInteractable>("Flap", new Vector3(0, -2, 0));
            flap.enabled = false;
            flap.moveDirection = Vector2.up;
            flap.maximumDisplacement = new Vector3(0, -1, 0);
            Set(flap, "goalValue", 1f);
            envelope = Sprite<ToggleActive>("Envelope", new Vector3(2, -2, 0));
            // Fills six empty lists, the Renderers, Colliders and Objects lists for both
            // initialState and newState.
            foreach (string state in new[] { "initialState", "newState" })
            {
                Set(envelope, state + "Renderers", new List<SpriteRenderer>());
                Set(envelope, state + "Colliders", new List<Collider>());
                Set(envelope, state + "Objects", new List<GameObject>());
            }
            Set(envelope, "initialStateInteractables", new List<InteractableBase>());
            Set(envelope, "newStateInteractables", new List<InteractableBase> { flap });
            Set(envelope, "myInteractAudio", Rooms.Sound());
            // Nine symbols in a row; index i sits at x = i - 4, so they span x -4 to 4.
            // multipleToggle is set on each.
            symbols = Enumerable.Range(0, 9).Select(i =>
            {
                var s = Sprite<SpriteToggle>("Symbol" + i, new Vector3(i - 4, 0, 0));
                Set(s, "multipleToggle", true);
                Set(s, "myInteractAudio", Rooms.Sound());
                Set(s, "releaseEvent", Rooms.Sound());
                return s;
            }).ToList();

            letter.interactables = new List<InteractableBase> { flap, envelope };
            letter.interactables.AddRange(symbols);
            letter.Id = "start-letter";
            Set(letter, "cameraNodes", new List<CameraNode>());
            // The field names stand as the script declares them, including "openletter" in lower
            // case.
            foreach (var (field, value) in new (string, object)[] { ("closedLetter", closedLetter), ("openletter", openLetter),
                ("newView", room), ("oldBox", oldBox), ("newBox", newBox), ("matchbox", matchbox) })
                Set(letter, field, value);
            Set(letter, "baseText", UI<TextMeshProUGUI>("Base Text"));
            Set(letter, "yearText", UI<TextMeshProUGUI>("Year Text"));
            Set(letter, "myInteractAudio", Rooms.Sound());
            Set(letter, "openBox", Rooms.Sound());
        });
        // One frame runs after the build before any saved step is applied.
        Host.Frame();
        if (savedStep > 0)
        {
            letter.CurrentPuzzleStep = savedStep;
            letter.Initialize();
        }
    }

    /// <summary>
    /// Pattern numbers run 2 to 10 and map to symbols[i - 2]; for example, 10 clicks symbols[8] at
    /// x 4. Each number is clicked once per call.
    /// </summary>
    void Toggle(params int[] indexes)
    {
        foreach (int i in indexes) Rooms.Click(symbols[i - 2].transform.position);
    }

    /// <summary>
    /// Each variant's pattern is the other variant's otherPattern, so both rows test the right and
    /// the wrong pattern.
    /// </summary>
    [Theory]
    [InlineData(0, new[] { 2, 4, 6, 8, 10 }, new[] { 3, 4, 5, 7, 9, 10 })]
    [InlineData(1, new[] { 3, 4, 5, 7, 9, 10 }, new[] { 2, 4, 6, 8, 10 })]
    public void TheLetterTheSymbolsAndTheMatchbox(int variant, int[] pattern, int[] otherPattern)
    {
        BuildLetterRoom(variant);
        Rooms.Click(envelope.transform.position);
        Host.Run(1f);
        Assert.Equal(1, letter.CurrentPuzzleStep);
        Assert.Equal(38.45241f, closedLetter.transform.position.x, 3);

        // Presses on the flap's screen point and moves the pointer up Screen.height / 80 per frame
        // for 20 frames, a quarter of the screen height in all.
        Vector3 p = Camera.main.WorldToScreenPoint(flap.transform.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 1; i <= 20; i++) { Host.Pointer(p.x, p.y + Screen.height / 80f * i); Host.Frame(); }
        Host.Release();
        Host.Run(0.5f);
        Assert.Equal(2, letter.CurrentPuzzleStep);
        Assert.True(openLetter.activeSelf);

        // With the wrong pattern the popup is still hidden at 1.5 s and shown by 2.5 s, and the
        // old box stays.
        Toggle(otherPattern);
        Host.Run(1.5f);
        Assert.Equal(0f, incorrectMode.alpha);
        Host.Run(1f);
        Assert.Equal(1f, incorrectMode.alpha);
        Assert.True(oldBox.activeSelf);

        // The wrong pattern is clicked a second time before the right one, so the right one is
        // reached from that state.
        Toggle(otherPattern);
        Toggle(pattern);
        Host.Run(0.5f);
        Assert.Equal(3, letter.CurrentPuzzleStep);
        Assert.True(newBox.activeSelf);
        Assert.False(oldBox.activeSelf);

        // Taking the matchbox gives step 4. One frame of downward scroll, then scroll reset to 0,
        // gives step 5.
        Rooms.Click(matchbox.transform.position);
        Host.Run(0.5f);
        Assert.Equal(4, letter.CurrentPuzzleStep);
        Host.Scroll(-1);
        Host.Frame();
        Host.Scroll(0);
        Host.Run(1f);
        Assert.Equal(5, letter.CurrentPuzzleStep);

        // Errors are checked before Host.Reset starts the second build.
        Assert.Empty(Host.Errors);
        Host.Reset();
        // Rebuilt at step 5, the room must show the finished state straight away, with the
        // matchbox's component and its sprite renderer disabled.
        BuildLetterRoom(variant, savedStep: 5);
        Assert.False(envelope.GetCurrentState());
        Assert.True(openLetter.activeSelf);
        Assert.True(newBox.activeSelf);
        Assert.False(matchbox.enabled);
        Assert.False(matchbox.GetComponent<SpriteRenderer>().enabled);
    }
}
