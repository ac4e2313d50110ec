// Job: the computer terminal family: a saved step is restored by Initialize, and the player types the
// year and the variant's coffin code on the terminal keys; the keypad code opens the table drawer.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Terminal, keypad and fuse-switch tests. BuildTerminal puts the terminal at a saved step and
/// waits until it accepts input; Press clicks the six terminal keys by index.
/// </summary>
public class ComputerTerminalTest : EngineTest
{
    ComputerPuzzle terminal;
    SliderPuzzle1 slider;
    List<ButtonHoldInteractable> keys;
    List<TMP_Text> yearTexts, codeTexts;
    GameObject screenFX;

    /// <summary>
    /// Creates a TextMeshPro object under `parent`, or at the scene root when none is given.
    /// </summary>
    static TMP_Text Text(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(TextMeshPro));
        go.transform.SetParent(parent, false);
        return go.GetComponent<TMP_Text>();
    }

    /// <summary>
    /// Builds a list of n items from make(0) to make(n - 1).
    /// </summary>
    static List<T> Many<T>(int n, System.Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToList();

    /// <summary>
    /// Builds the room and passes the optional `more` into the same Host.Build, so extra puzzles
    /// exist alongside the terminal. After 1 s it writes savedStep, calls Initialize, and waits for
    /// the screen to accept input.
    /// </summary>
    void BuildTerminal(int variant, int savedStep, System.Action more = null)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
            Set(tutorial, "textBackground", new GameObject("Bg").AddComponent<UnityEngine.UI.Image>());
            Set(tutorial, "TutorialCanvas", new GameObject("Canvas", typeof(Animator)).AddComponent<CanvasGroup>());
            Set(tutorial, "backgroundImage", new GameObject("TutorialBg").AddComponent<UnityEngine.UI.Image>());
            Set(tutorial, "tutorialText", new GameObject("TutorialText").AddComponent<TextMeshProUGUI>());
            SimpleAudioEvent click = Rooms.Sound(0.1f);

            keys = Many(6, i =>
            {
                // Keys 0 to 5 sit at x -3 to 2. The tests use 0 to confirm and 1 to go back, and
                // use 2 to 5 to change and move between the year digits and code letters.
                var k = Rooms.Box("Key" + i, new Vector3(i - 3, -2, 0)).AddComponent<ButtonHoldInteractable>();
                Set(k, "startPosition", k.transform.position);
                // The start and in positions are the same, so a press never moves the key's
                // transform.
                Set(k, "inPosition", k.transform.position);
                Set(k, "myInteractAudio", click);
                return k;
            });
            var power = Rooms.Box("Power", new Vector3(3, 2, 0));
            var pcLights = power.AddComponent<EnableAllPCLights>();
            power.AddComponent<FlickSwitchInteractable>();
            Set(pcLights, "lightsToEnable", new List<Renderer>());
            screenFX = new GameObject("ScreenWithFX");
            screenFX.SetActive(false);
            Set(pcLights, "screenWithFX", screenFX);
            Set(pcLights, "zoomedNode", new GameObject("PowerZoom").AddComponent<CameraNode>());

            var painting = Rooms.Box("PaintingKnob", new Vector3(-3, 2, 0));
            painting.AddComponent<PaintingRotateInteractable>();
            var lights = painting.AddComponent<ButtonLights>();
            foreach (string f in new[] { "redButton", "greenButton" })
            {
                var b = Rooms.Box(f, new Vector3(0, 8, 0));
                // Each light button gets two Standard materials.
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
            // The six keys come first and the power switch is appended last as index 6;
            // ThePowerSwitchBootsTheTerminal clicks index 6.
            terminal.interactables = keys.Cast<InteractableBase>().Append(power.GetComponent<FlickSwitchInteractable>()).ToList();
            Set(terminal, "cameraNodes", new List<CameraNode>());
            terminal.localisedMessages = Many(36, i => (I2.Loc.LocalizedString)"Menu/Continue");
            // Every LocalizedString field, public or private, is set to the same key by
            // reflection.
            foreach (var f in typeof(ComputerPuzzle).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (f.FieldType == typeof(I2.Loc.LocalizedString)) f.SetValue(terminal, (I2.Loc.LocalizedString)"Menu/Continue");
            foreach (string f in new[] { "computerNode", "powerButtonNode", "paintingNode", "ventCameraNode" })
                Set(terminal, f, new GameObject(f).AddComponent<CameraNode>());
            Set(terminal, "lettersPerSecond", 1000f);
            terminal.screenText = Text("Screen");
            foreach (string f in new[] { "continueText", "titleText", "textStart" }) Set(terminal, f, Text(f));
            // Each row gets its own new "Rows" parent, and each row holds an Icon with a "Mark"
            // text.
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
            // Every code letter starts as "A", which the coffin test counts its presses from. Each
            // CodeRow parent goes under codePanel.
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
            var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
            cameras.baseNode = cameras.currentNode = new GameObject("BaseNode").AddComponent<CameraNode>();
            // The camera manager and its base node both sit at z -10.
            cameras.transform.position = cameras.baseNode.transform.position = new Vector3(0, 0, -10);
            new GameObject("ViewPoint").transform.SetParent(cameras.baseNode.transform, false);
            // The base node and the computer node each get a "ViewPoint" child.
            new GameObject("ViewPoint").transform.SetParent(Get<CameraNode>(terminal, "computerNode").transform, false);
            cameras.CameraMovement = cameras.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
            new GameObject("Shake").AddComponent<CameraShake>();
            Rooms.Box("Screen", new Vector3(0, 30, 0)).AddComponent<ScreenGlitch>();
            Set(terminal, "beginAnimation", new GameObject("Begin", typeof(Animator)));
            var startImage = new GameObject("StartImage", typeof(SpriteRenderer));
            for (int i = 0; i < 3; i++) new GameObject("Part" + i).transform.SetParent(startImage.transform);
            Set(terminal, "imageStart", startImage.GetComponent<SpriteRenderer>());
            Set(terminal, "staticNoise", click);
            Set(terminal, "backArrow", new GameObject("BackArrow", typeof(UnityEngine.UI.Image), typeof(CameraZoomArrow)));
            // Extra objects from the caller are created last, inside the same build.
            more?.Invoke();
        });
        Host.Run(1f); // the camera settles on the room
        terminal.CurrentPuzzleStep = savedStep;
        terminal.Initialize();
        WaitForScreen();
    }

    /// <summary>
    /// Fails unless the private isInteractable flag turns true within 10 s of run time.
    /// </summary>
    void WaitForScreen() => Assert.True(Host.RunUntil(() => Get<bool>(terminal, "isInteractable"), 10f));

    /// <summary>
    /// Clicks the key `times` times, with a frame after each click so every press is handled
    /// separately.
    /// </summary>
    void Press(int key, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Rooms.Click(keys[key].transform.position);
            Host.Frame();
        }
    }

    [Fact]
    public void ThePowerSwitchBootsTheTerminalToTheYearQuestion()
    {
        BuildTerminal(0, 0);
        // Clicking the power switch moves the terminal to step 1, with the computer node as the
        // camera's current node.
        Rooms.Click(terminal.interactables[6].transform.position);
        Host.Run(3f);
        Assert.Equal(1, terminal.CurrentPuzzleStep);
        Assert.Same(Get<CameraNode>(terminal, "computerNode"), CameraManager3D.instance.currentNode);
        Assert.True(screenFX.activeSelf);
        Host.Run(7f); // the boot text
        // After the boot text the progress is -12. Each later press of key 0 is followed by a wait
        // for the next progress value.
        Assert.Equal(-12, Get<int>(terminal, "currentProgress"));
        Press(0); // the cubes
        Assert.True(Host.RunUntil(() => Get<int>(terminal, "currentProgress") == -13, 10f));
        Press(0); // the introduction
        Assert.True(Host.RunUntil(() => Get<int>(terminal, "currentProgress") == 0, 10f));
        Press(0);
        Assert.True(Host.RunUntil(() => Get<int>(terminal, "currentProgress") == 1 && Get<bool>(terminal, "isInteractable"), 10f));
        Assert.Equal(2, terminal.CurrentPuzzleStep);
        // At step 2 every year digit is shown.
        Assert.All(yearTexts, t => Assert.True(t.enabled));
    }

    [Fact]
    public void TheYearOpensTheScrollOrTheHintQuestion()
    {
        BuildTerminal(0, 2);
        // 1900 -> 1867: thousands stay, hundreds 9 -> 8, tens 0 -> 6, units 0 -> 7.
        Press(5); Press(4); Press(5); Press(4, 4); Press(5); Press(4, 3);
        // The year is read by joining the four digit texts in order.
        Assert.Equal("1867", string.Concat(yearTexts.Select(t => t.text)));
        Press(0);
        // The first year gives progress -1616 and lets the scroll be picked up.
        Assert.Equal(-1616, Get<int>(terminal, "currentProgress"));
        Assert.True(Get<bool>(slider, "canPickupScroll"));

        WaitForScreen();
        Press(1); // back from the scroll to the year question
        // Going back takes the scroll permission away again.
        Assert.False(Get<bool>(slider, "canPickupScroll"));
        WaitForScreen();
        Assert.Equal(1, Get<int>(terminal, "currentProgress"));

        // 1867 -> 1926 on the units, tens and hundreds.
        Press(2, 9); Press(3); Press(4, 4); Press(3); Press(2);
        Assert.Equal("1926", string.Concat(yearTexts.Select(t => t.text)));
        // The second year leads to step 3 and progress 2 once the screen is ready.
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
        // Saved step 10 is expected to restore progress 6, the coffin view.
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
        // The right code should reach progress 1001 within 5 s and move the terminal to step 11.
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
                // Nine keypad buttons sit at x -4 to 4, all set so they accept clicks from the
                // start.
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
        // Six presses leave the leg hidden; the seventh press, on button 0 again, is expected to
        // finish the code.
        foreach (int i in new[] { 1, 3, 4, 0, 5, 7 }) Rooms.Click(buttons[i].transform.position);
        Assert.False(leg.activeSelf); // 0 is pressed
        Rooms.Click(buttons[0].transform.position);
        Host.Run(1f);
        Assert.True(leg.activeSelf);
        Assert.False(coal.activeSelf);
        // Within 1 s, the leg is shown, the coal is hidden and the drawer has moved up past 0.07.
        Assert.True(door.localPosition.y > 0.07f);
    }

    [Theory]
    [InlineData(0, new[] { true, false, true, true, false, false })]
    [InlineData(1, new[] { false, false, true, false, false, true })]
    public void TheSwitchesInTheFusePatternRevealTheFuse(int variant, bool[] pattern)
    {
        FlickSwitchPuzzle panel = null;
        List<FlickSwitchInteractable> switches = null;
        PickUpInteractable fuse = null;
        Transform keyDoor = null;
        // The switch panel is added inside BuildTerminal so it shares the terminal's scene, which
        // stands at saved step 2.
        BuildTerminal(variant, 2, () =>
        {
            SimpleAudioEvent flick = Rooms.Sound(0.1f);
            switches = Many(6, i =>
            {
                var s = Rooms.Box("Switch" + i, new Vector3(i - 2.5f, 4, 0)).AddComponent<FlickSwitchInteractable>();
                // Turning onlyOnce off lets a switch be flicked more than once.
                Set(s, "onlyOnce", false);
                return s;
            });
            var floppy = Rooms.Box("YellowFloppy", new Vector3(0, 9, 0)).AddComponent<PickUpInteractable>();
            fuse = Rooms.Box("Fuse", new Vector3(0, 10, 0)).AddComponent<PickUpInteractable>();
            Rooms.Box("FuseGlass", new Vector3(0, 10, 0), 0.1f, fuse.transform);
            panel = new GameObject("Switches", typeof(AudioSource)).AddComponent<FlickSwitchPuzzle>();
            panel.interactables = switches.Cast<InteractableBase>().ToList();
            Set(panel, "cameraNodes", new List<CameraNode>());
            Set(panel, "floppy", floppy);
            Set(panel, "fuse", fuse);
            Set(panel, "floppyAnimator", new GameObject("FloppyArm").AddComponent<Animator>());
            Set(panel, "keyDoor", keyDoor = new GameObject("KeyDoor").transform);
            foreach (string f in new[] { "up", "down", "floppyExtend", "fuseReveal" }) Set(panel, f, flick);
        });
        // The floppy was taken and the terminal allows the fuse: the switches show the floppy pattern.
        panel.CurrentPuzzleStep = 3;
        // Initialize after the step is written sets the switches to their restored positions
        // before the test reads them.
        panel.Initialize();
        Host.Frame();

        // Only switches that differ from the pattern are flicked. The fuse is checked as disabled
        // before every flick, so only the last one may reveal it.
        for (int i = 0; i < 6; i++)
            if (switches[i].CurrentState != pattern[i])
            {
                Assert.False(fuse.enabled);
                Rooms.Click(switches[i].transform.position);
            }
        Host.Run(1f);
        // All six final switch states must match the pattern exactly.
        Assert.Equal(pattern, switches.Select(s => s.CurrentState));
        Assert.True(fuse.enabled);
        Assert.Equal(4, panel.CurrentPuzzleStep);
        // The panel reaches step 4 and moves the key door to x -0.02 or below.
        Assert.True(keyDoor.localPosition.x <= -0.02f);
    }
}
