// Job: the PC ear and maze (ComputerEarPuzzle): the arrow keys wake the PC, the variant's six-arrow
// password opens the maze, a wrong entry is cleared, and a saved login is restored through Initialize.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComputerEarTest : EngineTest
{
    ComputerEarPuzzle puzzle;
    List<ButtonInteractable> arrows;
    GameObject startUpScreen, gridScreen;
    List<SpriteRenderer> dots;

    void BuildComputer(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var texture = new Texture2D(4, 4);
            List<Sprite> masks = Enumerable.Range(0, 3).Select(i => Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero)).ToList();
            GameObject Child(string name) { var go = new GameObject(name, typeof(SpriteRenderer)); return go; }
            arrows = Enumerable.Range(0, 4).Select(i => Rooms.Box("Arrow" + i, new Vector3(i - 2, -2, 0)).AddComponent<ButtonInteractable>()).ToList();
            startUpScreen = Child("StartUp");
            gridScreen = Child("Grid");
            startUpScreen.SetActive(false);
            gridScreen.SetActive(false);
            dots = Enumerable.Range(0, 6).Select(i => Child("Dot" + i).GetComponent<SpriteRenderer>()).ToList();
            var start = new GameObject("Start").AddComponent<MazePoint>();
            puzzle = new GameObject("PC", typeof(AudioSource)).AddComponent<ComputerEarPuzzle>();
            puzzle.interactables = arrows.Cast<InteractableBase>().ToList();
            puzzle.Id = "pc-ear";
            Set(puzzle, "cameraNodes", new List<CameraNode>());
            Set(puzzle, "gearHintScreen", Child("GearHint"));
            Set(puzzle, "startUpScreen", startUpScreen);
            Set(puzzle, "gridScreen", gridScreen);
            Set(puzzle, "EarScreen", Child("EarScreen"));
            Set(puzzle, "passwordDots", dots);
            Set(puzzle, "dot", masks[0]);
            Set(puzzle, "arrow", masks[1]);
            Set(puzzle, "hook", Child("Hook").transform);
            Set(puzzle, "startPoint", start);
            Set(puzzle, "startPointAlt", start);
            Set(puzzle, "spriteMaskSprites", masks);
            Set(puzzle, "mask", new GameObject("Mask").AddComponent<SpriteMask>());
            Set(puzzle, "codeRenderer", Child("Code").GetComponent<SpriteRenderer>());
            Set(puzzle, "shadowSprites", Enumerable.Range(0, 4).Select(i => Child("Shadow" + i)).ToList());
            Set(puzzle, "presserSprites", Enumerable.Range(0, 4).Select(i => Child("Presser" + i)).ToList());
            Set(puzzle, "hummSource", puzzle.GetComponent<AudioSource>());
            foreach (string sound in new[] { "hummEvent", "MazeStepEvent", "MazeFindEvent", "MazeFailEvent", "earDrop", "earDropBig" })
                Set(puzzle, sound, Rooms.Sound());
        });
        Host.Frame();
        if (savedStep > 0)
        {
            puzzle.CurrentPuzzleStep = savedStep;
            puzzle.Initialize();
        }
    }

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

        Press(password.Take(5).Append(password[5] == 0 ? 1 : 0).ToArray());
        Assert.Equal(0, puzzle.CurrentPuzzleStep);
        Assert.False(gridScreen.activeSelf);
        Assert.All(dots, d => Assert.Equal(Get<Sprite>(puzzle, "dot"), d.sprite));

        Press(password);
        Assert.Equal(1, puzzle.CurrentPuzzleStep);
        Assert.True(gridScreen.activeSelf);
        Assert.False(startUpScreen.activeSelf);

        Assert.Empty(Host.Errors);
        Host.Reset();
        BuildComputer(variant, savedStep: 1);
        Assert.True(gridScreen.activeSelf);
        Assert.False(startUpScreen.activeSelf);
    }
}
