// Job: the PC ear and maze (ComputerEarPuzzle): the arrow keys wake the PC, the variant's six-arrow
// password opens the maze (a wrong entry is cleared), the hook collects the maze's three rewards (a
// wall sends it back to the start), the ear drops when looked at, and the saved steps are restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests for the PC ear and maze. BuildComputer lays out the views, keys, maze and screens; Press
/// clicks arrow keys by index.
/// </summary>
public class ComputerEarTest : EngineTest
{
    ComputerEarPuzzle puzzle;
    List<ButtonInteractable> arrows;
    GameObject startUpScreen, gridScreen, earScreen, ear;
    Transform hook, earPC;
    MazePoint start;
    Camera2DView earView;
    List<SpriteRenderer> dots;

    /// <summary>
    /// Builds the PC for a variant. A savedStep above 0 is written and Initialize is called after
    /// the first frame to simulate a restored game.
    /// </summary>
    void BuildComputer(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var desk = new GameObject("PC View").AddComponent<Camera2DView>();
            earView = new GameObject("Ear View").AddComponent<Camera2DView>();
            // Both 2D views share the camera's position, and the desk view's backView is the ear
            // view.
            desk.transform.position = earView.transform.position = cam.transform.position;
            desk.backView = earView;
            Rooms.Cameras2D(cam, desk);
            var texture = new Texture2D(4, 4);
            // Three 4x4 sprites are cut from one texture. masks[0] is the dot sprite and masks[1]
            // the arrow sprite.
            List<Sprite> masks = Enumerable.Range(0, 3).Select(i => Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero)).ToList();
            GameObject Child(string name) { var go = new GameObject(name, typeof(SpriteRenderer)); return go; }
            // Arrows 0 to 3 sit at x -2 to 1. The test's own comments use index 0 for down, 1 for
            // left and 3 for right.
            arrows = Enumerable.Range(0, 4).Select(i => Rooms.Box("Arrow" + i, new Vector3(i - 2, -2, 0)).AddComponent<ButtonInteractable>()).ToList();
            startUpScreen = Child("StartUp");
            gridScreen = Child("Grid");
            startUpScreen.SetActive(false);
            gridScreen.SetActive(false);
            dots = Enumerable.Range(0, 6).Select(i => Child("Dot" + i).GetComponent<SpriteRenderer>()).ToList();
            // The maze: start, down to reward 1, down to reward 2, right to reward 3; nothing to the left.
            MazePoint[] points = Enumerable.Range(0, 4).Select(i => new GameObject("Point" + i).AddComponent<MazePoint>()).ToArray();
            // Points 1 to 3 sit at (i, -i) and carry reward i. Point 0, the start, stays at the
            // origin with no reward.
            for (int i = 1; i < 4; i++) { points[i].transform.position = new Vector3(i, -i, 0); points[i].mazeReward = i; }
            points[0].down = points[1];
            points[1].down = points[2];
            points[2].right = points[3];
            start = points[0];
            var rewards = Enumerable.Range(0, 3).Select(i => Child("Reward" + i)).ToList();
            // Each reward gets a "Found" child.
            foreach (GameObject reward in rewards) Child("Found").transform.SetParent(reward.transform, false);
            earScreen = Child("EarScreen");
            earScreen.SetActive(false);
            earPC = Child("Ear PC").transform;
            ear = new GameObject("Ear");
            Child("Ear Sound").AddComponent<AudioSource>().transform.SetParent(ear.transform, false);
            ear.SetActive(false);
            hook = Child("Hook").transform;
            puzzle = new GameObject("PC", typeof(AudioSource)).AddComponent<ComputerEarPuzzle>();
            puzzle.interactables = arrows.Cast<InteractableBase>().ToList();
            puzzle.Id = "pc-ear";
            Set(puzzle, "cameraNodes", new List<CameraNode>());
            Set(puzzle, "gearHintScreen", Child("GearHint"));
            Set(puzzle, "startUpScreen", startUpScreen);
            Set(puzzle, "gridScreen", gridScreen);
            Set(puzzle, "EarScreen", earScreen);
            Set(puzzle, "rewards", rewards);
            Set(puzzle, "earPC", earPC);
            Set(puzzle, "ear", ear);
            Set(puzzle, "earView", earView);
            Set(puzzle, "passwordDots", dots);
            Set(puzzle, "dot", masks[0]);
            Set(puzzle, "arrow", masks[1]);
            Set(puzzle, "hook", hook);
            Set(puzzle, "startPoint", start);
            // Both start fields point to the same MazePoint, so either variant walks the same
            // maze.
            Set(puzzle, "startPointAlt", start);
            Set(puzzle, "spriteMaskSprites", masks);
            Set(puzzle, "mask", new GameObject("Mask").AddComponent<SpriteMask>());
            Set(puzzle, "codeRenderer", Child("Code").GetComponent<SpriteRenderer>());
            Set(puzzle, "shadowSprites", Enumerable.Range(0, 4).Select(i => Child("Shadow" + i)).ToList());
            Set(puzzle, "presserSprites", Enumerable.Range(0, 4).Select(i => Child("Presser" + i)).ToList());
            Set(puzzle, "hummSource", puzzle.GetComponent<AudioSource>());
            foreach (string sound in new[] { "hummEvent", "MazeStepEvent", "MazeFindEvent", "MazeFailEvent", "earDrop", "earDropBig" })
                Set(puzzle, sound, Rooms.Sound());
            // The maze step sound gets two 0.2 s clips.
            Get<SimpleAudioEvent>(puzzle, "MazeStepEvent").clips = new[] { Host.MakeAudioClip("step1", 0.2f), Host.MakeAudioClip("step2", 0.2f) };
        });
        Host.Frame();
        if (savedStep > 0)
        {
            puzzle.CurrentPuzzleStep = savedStep;
            puzzle.Initialize();
        }
    }

    /// <summary>
    /// Clicks each key in order, then runs 1.5 s so the presses and their screen changes complete.
    /// </summary>
    void Press(params int[] keys)
    {
        foreach (int key in keys) Rooms.Click(arrows[key].transform.position);
        Host.Run(1.5f);
    }

    [Theory]
    [InlineData(0, new[] { 1, 2, 2, 0, 1, 2 })]
    [InlineData(1, new[] { 3, 1, 1, 2, 3, 0 })]
    public void TheVariantsPasswordOpensTheMaze(int variant, int[] password)
    {
        BuildComputer(variant);
        Press(3);                       // any key shows the gear hint
        Press(0);                       // the down key starts the PC up
        Assert.True(startUpScreen.activeSelf);

        // The first five arrows are right and the sixth is swapped. Variant 0 ends in 2, which
        // becomes 0; variant 1 ends in 0, which becomes 1.
        Press(password.Take(5).Append(password[5] == 0 ? 1 : 0).ToArray());
        Assert.Equal(0, puzzle.CurrentPuzzleStep);
        Assert.False(gridScreen.activeSelf);
        // A wrong entry resets every password dot to the dot sprite.
        Assert.All(dots, d => Assert.Equal(Get<Sprite>(puzzle, "dot"), d.sprite));

        Press(password);
        Assert.Equal(1, puzzle.CurrentPuzzleStep);
        Assert.True(gridScreen.activeSelf);
        Assert.False(startUpScreen.activeSelf);

        Press(0, 1);                    // down to reward 1, then into the wall on the left
        // Hitting the wall returns the hook to the start point's position.
        Assert.Equal(start.transform.position, hook.position);
        // Down to reward 1, down to reward 2, right to reward 3 collects all three rewards and
        // reaches step 2.
        Press(0, 0, 3);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Host.Run(3f);
        Assert.True(earScreen.activeSelf);
        Assert.False(gridScreen.activeSelf);
        Assert.Equal(-2.5f, earPC.localPosition.y, 3);
        Assert.False(ear.activeSelf);
        // One frame of scroll -1, then 0, is the look that drops the ear.
        Host.Scroll(-1);
        Host.Frame();
        Host.Scroll(0);
        Host.Run(4f);
        Assert.True(ear.activeSelf);
        Assert.Equal(33.537f, ear.transform.localPosition.y, 3);

        Assert.Empty(Host.Errors);
        // Host.Reset clears the scene so the same variant can be rebuilt from a saved step and
        // checked for restored screens.
        Host.Reset();
        BuildComputer(variant, savedStep: 1);
        Assert.True(gridScreen.activeSelf);
        Assert.False(startUpScreen.activeSelf);
        Assert.Empty(Host.Errors);
        Host.Reset();
        BuildComputer(variant, savedStep: 2);
        Host.Run(1f);
        Assert.True(earScreen.activeSelf);
        Assert.False(gridScreen.activeSelf);
        Assert.True(ear.activeSelf);
        Assert.Equal(-2.5f, earPC.localPosition.y, 3);
    }
}
