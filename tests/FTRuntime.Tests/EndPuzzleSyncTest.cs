// Job: finale, the two players' buttons (EndPuzzle): player two's buttons pressed in their order
// and player one's last hint both show the colour of the clock's current window; a press out of order does not.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EndPuzzleSyncTest : EngineTest
{
    /// <summary>
    /// Makes a UI object with an Image under the canvas at (x, 200). It returns that Image when T
    /// is Image, and otherwise adds T, here a Button.
    /// </summary>
    static T Ui<T>(string name, Transform canvas, float x) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image));
        go.transform.SetParent(canvas, false);
        go.transform.position = new Vector3(x, 200, 0);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// The colour windows of the machine's clock: seconds 0-10, 11-20, ..., 51-59.
    static Color Window(DateTime time)
    {
        // Only the seconds of the clock matter. For example, s = 10 gives index 0 (red), s = 11
        // gives (11 - 1) / 10 = 1 (blue), and s = 59 gives 58 / 10 = 5 (magenta).
        int s = time.TimeOfDay.Seconds;
        return new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.cyan, Color.magenta }[s <= 10 ? 0 : (s - 1) / 10];
    }

    /// <summary>
    /// Uses the transform's position as screen coordinates, which holds for a canvas left in its
    /// default overlay render mode.
    /// </summary>
    static void Press(Component ui) { Host.Click(ui.transform.position.x, ui.transform.position.y); }

    [Fact]
    public void BothPlayersShowTheClocksWindowOnlyAfterTheButtonsInOrder()
    {
        EndPuzzle puzzle = null; List<Button> buttons = null; Button hint = null;
        GameObject hint1 = null, light1 = null, light2 = null, text = null;
        Host.Build(() =>
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            puzzle = new GameObject("EndPuzzle").AddComponent<EndPuzzle>();
            buttons = Enumerable.Range(0, 3).Select(i => Ui<Button>("Button" + i, canvas, 150 + 150 * i)).ToList();
            hint = Ui<Button>("Hint", canvas, 800);
            // Copying i into n gives each listener its own index. Capturing the loop variable
            // itself would make every listener see 3 after the loop ends.
            for (int i = 0; i < 3; i++) { int n = i; buttons[i].onClick.AddListener(() => puzzle.SetButton(n)); }
            hint.onClick.AddListener(puzzle.ShowLastHint);
            puzzle.buttons = buttons;
            puzzle.player1Img = Ui<Image>("Player1", canvas, 1100);
            puzzle.player2Img = Ui<Image>("Player2", canvas, 1300);
            puzzle.player1hint = hint1 = new GameObject("Hint1");
            puzzle.player1light = light1 = new GameObject("Light1");
            puzzle.playertext = text = new GameObject("Text");
            puzzle.player2light = light2 = new GameObject("Light2");
            // All four objects start inactive, so the later asserts show that the puzzle itself
            // turned them on.
            foreach (GameObject o in new[] { hint1, light1, text, light2 }) o.SetActive(false);
        });
        Host.Frame();

        // Button 0 and then button 2 is out of order. Half a second later light two is still off,
        // no button is green and player two's image is still white.
        Press(buttons[0]);
        Press(buttons[2]);
        Host.Run(0.5f);
        Assert.False(light2.activeSelf);
        Assert.DoesNotContain(buttons, b => b.image.color == Color.green);
        Assert.Equal(Color.white, puzzle.player2Img.color);

        // The order 1, 0, 2 solves it. The hint then shows player one's hint object at once, and
        // 4.5 seconds pass before the colours are checked.
        foreach (int i in new[] { 1, 0, 2 }) Press(buttons[i]);
        Press(hint);
        Assert.True(hint1.activeSelf);
        Host.Run(4.5f);
        // Both images are read again within one window of the clock (retried if a window began meanwhile).
        Color window;
        // The window is read, 0.2 seconds run, and the loop repeats if the clock's window changed
        // meanwhile. The colours asserted below therefore belong to one window.
        do { window = Window(DateTime.Now); Host.Run(0.2f); } while (window != Window(DateTime.Now));
        Assert.All(buttons, b => Assert.Equal(Color.green, b.image.color));
        Assert.True(light2.activeSelf && text.activeSelf && light1.activeSelf);
        Assert.Equal(window, puzzle.player1Img.color);
        Assert.Equal(window, puzzle.player2Img.color);
    }
}
