// Job: the cheat/debug menu and save slots (CheatCanvasBehaviour): open it, save a slot, load or
// delete a slot by press length, switch the variant, toggle the FPS counter, load a build scene.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Xunit;

public class CheatCanvasTest : EngineTest
{
    AlbertNosePuzzle puzzle;
    ButtonInteractable swab, nose;
    CheatCanvasBehaviour cheat;
    Transform levels, slots;
    GameObject fps;

    /// <summary>
    /// Builds a 100x30 UI button with a Text child, placed at `at` inside `parent`. The label text
    /// is left empty. A null parent leaves the button at the scene root, which is how the
    /// level-button template is made.
    /// </summary>
    static Button UiButton(string name, Transform parent, Vector2 at, UnityAction onClick = null)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 30);
        ((RectTransform)go.transform).anchoredPosition = at;
        var label = new GameObject("Label", typeof(RectTransform), typeof(Text));
        label.transform.SetParent(go.transform, false);
        ((RectTransform)label.transform).sizeDelta = new Vector2(100, 30);
        // The listener is only wired when one is given, so the template button made with no
        // callback does nothing when clicked.
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        return go.GetComponent<Button>();
    }

    /// <summary>
    /// Runs as the load callback for the "Room" scene. It builds the camera, the serializer, the
    /// token manager, a three-item nose puzzle and the cheat canvas. It then writes the canvas's
    /// private fields by name, so these fields must be set before the test presses any menu button.
    /// </summary>
    void BuildRoom()
    {
        Rooms.Camera3D();
        // Serialisation is switched on here because the test later expects the Save button to
        // write Puzzles.json into the slot folder.
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        new GameObject("Token").AddComponent<GameTokenManager>();
        fps = new GameObject("Graphy", typeof(Tayx.Graphy.GraphyManager));
        // The test reads this child as fps.transform.GetChild(0), so it must stay the first child
        // of the Graphy object.
        new GameObject("Fps counter").transform.SetParent(fps.transform);
        var items = new List<InteractableBase>();
        foreach (string id in new[] { "swab", "nose", "blood" })
        {
            // x is items.Count - 1, so swab, nose and blood sit at x = -1, 0 and 1, one unit apart
            // and clickable one by one.
            var it = Rooms.Box(id, new Vector3(items.Count - 1, 0, 0)).AddComponent<ButtonInteractable>();
            it.Id = id;
            it.gameObject.AddComponent<SpriteRenderer>();
            items.Add(it);
        }
        swab = (ButtonInteractable)items[0];
        nose = (ButtonInteractable)items[1];
        // The third item is disabled, so only swab and nose take part in the clicks below.
        items[2].enabled = false;
        puzzle = new GameObject("Nose Puzzle").AddComponent<AlbertNosePuzzle>();
        puzzle.Id = "nose-puzzle";
        puzzle.interactables = items;
        Set(puzzle, "cameraNodes", new List<CameraNode>());
        Set(puzzle, "swabSmall", new GameObject("SwabSmall").AddComponent<SpriteRenderer>());
        Set(puzzle, "bloodSmall", new GameObject("BloodSmall").AddComponent<SpriteRenderer>());

        // A Canvas defaults to Screen Space Overlay, so its RectTransform positions are screen
        // pixels. Press relies on this to aim the pointer.
        var canvas = new GameObject("CheatCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        // UI buttons only receive the simulated presses when an EventSystem is in the scene.
        new GameObject("EventSystem", typeof(EventSystem));
        var prefab = UiButton("LevelLoadButton", null, Vector2.zero).gameObject;
        cheat = canvas.AddComponent<CheatCanvasBehaviour>();
        // The "Cheat" button calls ToggleCheat, so each press flips the menu between open and
        // closed; the test presses it in pairs around gameplay clicks.
        UiButton("Cheat", canvas.transform, new Vector2(50, 700), cheat.ToggleCheat);
        GameObject Holder(string name) { var h = new GameObject(name, typeof(RectTransform)); h.transform.SetParent(canvas.transform, false); return h; }
        GameObject loader = Holder("Levels"), saver = Holder("Saves"), mode = Holder("Mode");
        levels = loader.transform;
        slots = saver.transform;
        // The input field is the first child of slots. Its text names the folder that Save writes,
        // and Slot skips it because it has no Text.
        var field = new GameObject("Field", typeof(RectTransform), typeof(TMP_InputField));
        field.transform.SetParent(slots, false);
        UiButton("Save", slots, new Vector2(400, 650), cheat.SaveData);
        // SetMode(1) is expected to set GameTokenManager.instance.id to 1, which the test asserts
        // right after the press.
        UiButton("Butterfly", mode.transform, new Vector2(700, 650), () => cheat.SetMode(1));
        // Each tuple pairs a private field name with its value. The "field" entry passes the
        // TMP_InputField component rather than its GameObject.
        foreach (var (f, v) in new (string, object)[] { ("loaderHolder", loader), ("saveLoaderHolder", saver), ("modeLoader", mode),
            ("levelLoadPrefab", prefab), ("levelLoadParent", levels), ("saveFileParent", slots), ("field", field.GetComponent<TMP_InputField>()) })
            Set(cheat, f, v);
    }

    /// <summary>
    /// Aims at the button's screen-space position and holds the press for `seconds` of run time. It
    /// then releases and runs one more frame so release handlers fire. The hold length picks the
    /// slot action: 0.1 s loads and 2.5 s deletes.
    /// </summary>
    static void Press(Transform button, float seconds)
    {
        Vector3 p = button.position;
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Run(seconds);
        Host.Release();
        Host.Frame();
    }

    /// <summary>
    /// Returns the first child of slots whose Text label equals name, or null when none matches.
    /// </summary>
    Transform Slot(string name)
    {
        foreach (Transform child in slots)
            if (child.GetComponentInChildren<Text>() && child.GetComponentInChildren<Text>().text == name) return child;
        return null;
    }

    // The menu's layout group stacks the buttons made at run time one under another.
    static void Stack(Transform parent, float x)
    {
        // Child i goes to (x, 600 - 40i), so child 0 is at y 600 and child 2 at y 520. The
        // 40-pixel step is larger than the 30-pixel button height, so a press lands on only one
        // button.
        for (int i = 0; i < parent.childCount; i++) ((RectTransform)parent.GetChild(i)).anchoredPosition = new Vector2(x, 600 - 40 * i);
    }

    [Fact]
    public void SlotsSaveLoadAndDeleteAndTheMenuSwitchesModeAndScene()
    {
        // The build order fixes the indices Intro 0, Menu 1, Room 2 and ChapterLoader 3, which the
        // final assertion depends on.
        Host.SetBuildScenes("Intro", "Menu", "Room", "ChapterLoader");
        Host.OnSceneLoad("Room", BuildRoom);
        Host.OnSceneLoad("ChapterLoader", () => Rooms.ChapterLoader());
        Host.Build(() => new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>());
        SceneManager.LoadScene("Room");
        Host.Frame();
        // Clicking the swab moves the puzzle to step 1; this is the progress that gets saved.
        Rooms.Click(swab.transform.position);
        Assert.Equal(1, puzzle.CurrentPuzzleStep);

        Press(cheat.transform.Find("Cheat"), 0.1f);
        Press(cheat.transform.Find("Mode/Butterfly"), 0.1f);
        Assert.Equal(1, GameTokenManager.instance.id);
        cheat.transform.Find("Saves/Field").GetComponent<TMP_InputField>().text = "Slot1";
        Press(slots.Find("Save"), 0.1f);
        // The slot folder is dataFolder/Serialization/SaveFiles/<scene name>/<slot name>.
        string slotFolder = dataFolder + "/Serialization/SaveFiles/Room/Slot1";
        Assert.True(File.Exists(slotFolder + "/Puzzles.json"));

        // Closing the menu first lets the click reach the nose, which moves the puzzle on to an
        // unsaved step 2.
        Press(cheat.transform.Find("Cheat"), 0.1f);
        Rooms.Click(nose.transform.position);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Press(cheat.transform.Find("Cheat"), 0.1f);
        // The run-time slot buttons are stacked before each press so Slot("Slot1") has a distinct
        // position to hit.
        Stack(slots, 400);
        // A short press loads the slot, which brings the puzzle back from step 2 to the saved step
        // 1.
        Press(Slot("Slot1"), 0.1f);
        Assert.Equal(1, puzzle.CurrentPuzzleStep);

        Press(cheat.transform.Find("Cheat"), 0.1f);
        Stack(slots, 400);
        // A 2.5 s hold deletes the slot, so its whole folder is expected to be gone.
        Press(Slot("Slot1"), 2.5f);
        Assert.False(Directory.Exists(slotFolder));

        Stack(levels, 100);
        // The fourth level button is expected to switch the FPS counter child off; the second is
        // expected to load build index 2.
        Press(levels.GetChild(3), 0.1f);
        Assert.False(fps.transform.GetChild(0).gameObject.activeSelf);
        Press(levels.GetChild(1), 0.1f);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2, 5f));
    }

    [Fact]
    public void DebugKeysStepToTheNextSceneAndWrapAround()
    {
        Host.SetBuildScenes("Intro", "Menu", "Room");
        foreach (string scene in new[] { "Intro", "Menu", "Room" })
            Host.OnSceneLoad(scene, () => new GameObject("Debug", typeof(LoadSceneAsync), typeof(DebugSceneProgressor)));
        SceneManager.LoadScene("Menu");
        Host.Frame();
        // Starting in Menu (index 1), Space leads to 2, then wraps from the last index back to 0.
        foreach (int expected in new[] { 2, 0 })
        {
            // Space is held for one frame and then released, giving one key-down per loop pass.
            Host.Key(KeyCode.Space, true);
            Host.Frame();
            Host.Key(KeyCode.Space, false);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == expected, 1f));
        }
    }
}
