// Job: the player-select dialogue (PlayerSelectManager): the player goes through its questions with
// the continue, yes and no buttons, picks the butterfly, and the level it loaded behind is entered,
// also after a "no" to being ready.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives PlayerSelectManager through its scene load by clicking real UI buttons, and checks the
/// chosen token and the level that loads.
/// </summary>
public class PlayerSelectTest : EngineTest
{
    /// <summary>
    /// Buttons are keyed by the manager field they fill, so Press can look them up by the same
    /// name.
    /// </summary>
    readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    void BuildDialogue()
    {
        Rooms.Camera3D();
        new GameObject("Token").AddComponent<GameTokenManager>();
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        Rooms.Cameras3D(Rooms.Node("Base"));
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        // The full-screen fade image has raycastTarget off, so it does not swallow clicks meant
        // for the buttons.
        new GameObject("Fade", typeof(RectTransform), typeof(Image), typeof(FadeImage)).GetComponent<Image>().raycastTarget = false;

        var dialogue = new GameObject("PlayerSelect").AddComponent<PlayerSelectManager>();
        TMP_Text Text(string name) => new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        // These strings are both the button object names and the PlayerSelectManager fields that
        // Set writes them into.
        string[] names = { "playerSelectButton", "continueButton", "yesButton", "noButton", "beeButton", "butterflyButton" };
        for (int i = 0; i < names.Length; i++)
        {
            // Each button sits 200 px right of the one before, starting at x = 300, so every click
            // lands on one button only.
            Button b = SettingsMenuTest.Ui<Button>(names[i], canvas, new Vector2(300 + 200 * i, 300));
            Text("Label").transform.SetParent(b.transform, false);
            // The label stops catching raycasts, so a press reaches the Button under it.
            b.GetComponentInChildren<TMP_Text>().raycastTarget = false;
            // Only playerSelectButton starts active; the rest appear as the dialogue shows them,
            // which Press waits for.
            b.gameObject.SetActive(i == 0);
            Set(dialogue, names[i], b);
            buttons[names[i]] = b;
        }
        buttons["playerSelectButton"].onClick.AddListener(() => dialogue.PlayerSelected(false));
        buttons["beeButton"].onClick.AddListener(() => dialogue.ItemSelect(0));
        buttons["butterflyButton"].onClick.AddListener(() => dialogue.ItemSelect(1));

        foreach (string f in new[] { "roseReveal", "bee", "butterfly", "rose" })
            Set(dialogue, f, new GameObject(f).AddComponent<SpriteRenderer>());
        Set(dialogue, "infoText", Text("Info"));
        Set(dialogue, "startText", Text("Start"));
        Set(dialogue, "playerSelectImage", new GameObject("PlayerImage", typeof(RectTransform)).AddComponent<Image>());
        // There are fifteen localised strings, all the same key.
        Set(dialogue, "localisedStrings", Enumerable.Repeat((I2.Loc.LocalizedString)"Menu/Continue", 15).ToList());
        Set(dialogue, "cameraPositions", Enumerable.Range(0, 6).Select(i => Rooms.Node("Position" + i)).ToList());
        Set(dialogue, "ComputerNode", Rooms.Node("Computer"));
        Set(dialogue, "thingsToDisable", new List<GameObject>());
    }

    // The player reads the line to its end, then presses the button.
    void Press(string name)
    {
        // This fails with the button's name if the button is not shown within 10 s. The following
        // 3 s give the line time to finish before the press.
        Assert.True(Host.RunUntil(() => buttons[name].gameObject.activeInHierarchy, 10f), name);
        Host.Run(3f);
        SettingsMenuTest.Press(buttons[name]);
    }

    // A "no" to being ready brings up the memory, and "continue" asks again.
    [Theory]
    [InlineData("yesButton yesButton continueButton")]
    [InlineData("yesButton noButton continueButton yesButton continueButton")]
    public void TheDialogueTakesThePlayerToTheButterflyAndLoadsTheLevel(string answers)
    {
        // The three scenes are registered by name, so LoadScene("PlayerSelect") works and the
        // dialogue can load "Level".
        Host.SetBuildScenes("Intro", "PlayerSelect", "Level");
        // BuildDialogue fills the scene each time PlayerSelect loads, before the first frame is
        // run.
        Host.OnSceneLoad("PlayerSelect", BuildDialogue);
        SceneManager.LoadScene("PlayerSelect");
        Host.Frame();

        // This opening run of presses is shared by both cases and ends with picking the butterfly.
        foreach (string b in new[] { "playerSelectButton", "continueButton", "continueButton", "yesButton", "continueButton", "butterflyButton" })
            Press(b);
        Assert.Equal(1, GameTokenManager.instance.id);
        foreach (string b in answers.Split(' '))
            Press(b);
        // This allows up to 5 s after the last answer for the level to become the active scene.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 5f));
    }
}
