// Job: the computer terminal family: a saved step is restored by Initialize, and the player types the
// year and the variant's coffin code on the terminal keys; the keypad code opens the table drawer.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ComputerTerminalTest : EngineTest
{
    ComputerPuzzle terminal;
    SliderPuzzle1 slider;
    List<ButtonHoldInteractable> keys;
    List<TMP_Text> yearTexts, codeTexts;

    static TMP_Text Text(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(TextMeshPro));
        go.transform.SetParent(parent, false);
        return go.GetComponent<TMP_Text>();
    }

    static List<T> Many<T>(int n, System.Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToList();

    void BuildTerminal(int variant, int savedStep)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
            Set(tutorial, "textBackground", new GameObject("Bg").AddComponent<UnityEngine.UI.Image>());
            Set(tutorial, "TutorialCanvas", new GameObject("Canvas").AddComponent<CanvasGroup>());
            SimpleAudioEvent click = Rooms.Sound(0.1f);

            keys = Many(6, i =>
            {
                var k = Rooms.Box("Key" + i, new Vector3(i - 3, -2, 0)).AddComponent<ButtonHoldInteractable>();
                Set(k, "startPosition", k.transform.position);
                Set(k, "inPosition", k.transform.position);
                Set(k, "myInteractAudio", click);
                return k;
            });
            var power = Rooms.Box("Power", new Vector3(3, 2, 0));
            var pcLights = power.AddComponent<EnableAllPCLights>();
            power.AddComponent<FlickSwitchInteractable>();
            Set(pcLights, "lightsToEnable", new List<Renderer>());
            Set(pcLights, "screenWithFX", new GameObject("ScreenFX"));
            Set(pcLights, "zoomedNode", new GameObject("PowerZoom").AddComponent<CameraNode>());

            var painting = Rooms.Box("PaintingKnob", new Vector3(-3, 2, 0));
            painting.AddComponent<PaintingRotateInteractable>();
            var lights = painting.AddComponent<ButtonLights>();
            foreach (string f in new[] { "redButton", "greenButton" })
            {
                var b = Rooms.Box(f, new Vector3(0, 8, 0));
                b.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
                Set(lights, f, b);
            }
            Set(lights, "redLight", click);

            slider = new GameObject("Sliders", typeof(AudioSource)).AddComponent<SliderPuzzle1>();
            slider.interactables = new List<InteractableBase>();
            Set(slider, "cameraNodes", new List<CameraNode>());
            Set(slider, "batteryDoor", new GameObject("BatteryDoor").transform);
            var scroll = Rooms.Box("Scroll", new Vector3(0, 5, 0)).AddComponent<PickupScrollInteractable>();
            Rooms.Box("Paper", Vector3.zero, 0.1f, scroll.transform);
            Set(slider, "scroll", scroll);

            var go = new GameObject("Terminal", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
            terminal = go.AddComponent<ComputerPuzzle>();
            terminal.Id = "terminal";
            terminal.interactables = keys.Cast<InteractableBase>().Append(power.GetComponent<FlickSwitchInteractable>()).ToList();
            Set(terminal, "cameraNodes", new List<CameraNode>());
            terminal.localisedMessages = Many(36, i => (I2.Loc.LocalizedString)"Menu/Continue");
            foreach (string f in new[] { "computerNode", "powerButtonNode", "paintingNode", "ventCameraNode" })
                Set(terminal, f, new GameObject(f).AddComponent<CameraNode>());
            Set(terminal, "lettersPerSecond", 1000f);
            terminal.screenText = Text("Screen");
            foreach (string f in new[] { "continueText", "titleText", "textStart" }) Set(terminal, f, Text(f));
            var rows = Many(4, i => Text("Row" + i, new GameObject("Rows").transform));
            foreach (TMP_Text row in rows)
            {
                var icon = new GameObject("Icon", typeof(SpriteRenderer)).transform;
                icon.SetParent(row.transform, false);
                Text("Mark", icon);
            }
            Set(terminal, "step1001Texts", rows);
            yearTexts = Many(4, i => Text("Year" + i));
            Set(terminal, "yearTexts", yearTexts);
            var codePanel = new GameObject("CodePanel");
            codeTexts = Many(4, i => Text("Code" + i, new GameObject("CodeRow").transform));
            codeTexts.ForEach(t => { t.text = "A"; t.transform.parent.SetParent(codePanel.transform, false); });
            Set(terminal, "codeTexts", codeTexts);
            foreach (string f in new[] { "hintRenderer", "hint", "backgroundHint", "letterHint", "loadingBar", "fanImageScroll", "fanImage", "fanImage2" })
                Set(terminal, f, new GameObject(f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            Set(terminal, "coffinRenderer", new GameObject("Coffin", typeof(SpriteRenderer), typeof(AudioSource)).GetComponent<SpriteRenderer>());
            Set(terminal, "coffinImages", Many(10, i => (Sprite)null));
            foreach (string f in new[] { "loadingFill", "topCube", "bottomCube" }) Set(terminal, f, new GameObject(f).transform);
            Set(terminal, "promptAudio", new GameObject("Prompt").AddComponent<AudioSource>());
            foreach (string f in new[] { "letterPrompt", "puzzleWin", "puzzleFail", "redLight", "enterYes", "enterNo" }) Set(terminal, f, click);
            Set(terminal, "matchBox", new GameObject("MatchBox").AddComponent<Animator>());
            Set(terminal, "matchBoxNode", new GameObject("MatchBoxNode"));
            Set(terminal, "hatchSpriteRenderer", new GameObject("Hatch", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            Set(terminal, "hints", new List<GameObject> { new GameObject("Hint0") });
            Set(terminal, "sureTexts", new List<TMP_Text>());
        });
        Host.Frame();
        terminal.CurrentPuzzleStep = savedStep;
        terminal.Initialize();
        WaitForScreen();
    }

    void WaitForScreen() => Assert.True(Host.RunUntil(() => Get<bool>(terminal, "isInteractable"), 10f));

    void Press(int key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Rooms.Click(keys[key].transform.position);
            Host.Frame();
        }
    }

    [Fact]
    public void TheYearOpensTheScrollOrTheHintQuestion()
    {
        BuildTerminal(0, 2);
        // 1900 -> 1867: thousands stay, hundreds 9 -> 8, tens 0 -> 6, units 0 -> 7.
        Press(5); Press(4); Press(5); Press(4, 4); Press(5); Press(4, 3);
        Assert.Equal("1867", string.Concat(yearTexts.Select(t => t.text)));
        Press(0);
        Assert.Equal(-1616, Get<int>(terminal, "currentProgress"));
        Assert.True(Get<bool>(slider, "canPickupScroll"));

        WaitForScreen();
        Press(1); // back from the scroll to the year question
        Assert.False(Get<bool>(slider, "canPickupScroll"));
        WaitForScreen();
        Assert.Equal(1, Get<int>(terminal, "currentProgress"));

        // 1867 -> 1926 on the units, tens and hundreds.
        Press(2, 9); Press(3); Press(4, 4); Press(3); Press(2);
        Assert.Equal("1926", string.Concat(yearTexts.Select(t => t.text)));
        Press(0);
        WaitForScreen();
        Assert.Equal(3, terminal.CurrentPuzzleStep);
        Assert.Equal(2, Get<int>(terminal, "currentProgress"));
    }

    [Theory]
    [InlineData(0, "IDAV")]
    [InlineData(1, "RVDB")]
    public void TheCoffinCodeOfTheVariantOpensTheDoorList(int variant, string code)
    {
        BuildTerminal(variant, 10);
        Assert.Equal(6, Get<int>(terminal, "currentProgress"));
        Press(0); // from the coffin view to the code entry
        WaitForScreen();

        Press(0); // AAAA is wrong
        WaitForScreen();
        Assert.Equal(10, terminal.CurrentPuzzleStep);

        foreach (char c in code)
        {
            int steps = c - 'A';
            if (steps <= 13) Press(2, steps); else Press(4, 26 - steps);
            Press(5);
        }
        Assert.Equal(code, string.Concat(codeTexts.Select(t => t.text)));
        Press(0);
        Assert.True(Host.RunUntil(() => Get<int>(terminal, "currentProgress") == 1001, 5f));
        Assert.Equal(11, terminal.CurrentPuzzleStep);
    }

    [Fact]
    public void TheKeycodeOpensTheTableDrawer()
    {
        KeycodePuzzle keypad = null;
        GameObject leg = null, coal = null;
        Transform door = null;
        List<PressButtonInteractable> buttons = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            buttons = Many(9, i =>
            {
                var b = Rooms.Box("Button" + i, new Vector3(i - 4, 0, 0)).AddComponent<PressButtonInteractable>();
                b.canInteract = true;
                Set(b, "myInteractAudio", Rooms.Sound());
                return b;
            });
            keypad = new GameObject("Keypad").AddComponent<KeycodePuzzle>();
            keypad.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(keypad, "cameraNodes", new List<CameraNode>());
            leg = new GameObject("Leg"); leg.SetActive(false);
            coal = new GameObject("Coal");
            door = new GameObject("Drawer").transform;
            Set(keypad, "tableLeg", leg); Set(keypad, "coal", coal); Set(keypad, "door", door);
        });
        Host.Frame();
        foreach (int i in new[] { 1, 3, 4, 0, 5, 7 }) Rooms.Click(buttons[i].transform.position);
        Assert.False(leg.activeSelf); // 0 is pressed
        Rooms.Click(buttons[0].transform.position);
        Host.Run(1f);
        Assert.True(leg.activeSelf);
        Assert.False(coal.activeSelf);
        Assert.True(door.localPosition.y > 0.07f);
    }
}
