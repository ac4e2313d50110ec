// Job: 3D room puzzles, pipes and microscope: the pipe maze opens the bottom door and the tank
// when every pipe is turned or slid into the solution, stays shut with one wrong, then locks. The
// restored pump is worked by holding and letting go of its button in time with the countdown.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PipeMicroscopeTest : EngineTest
{
    // Presses on a world point, slides the pointer up by the given height over 20 frames, lets go.
    static void SlideUp(Vector3 from, float height)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(from);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 1; i <= 20; i++)
        {
            p = Camera.main.WorldToScreenPoint(from + new Vector3(0, height * i / 20f, 0));
            Host.Pointer(p.x, p.y);
            Host.Frame();
        }
        Host.Release();
        Host.Run(0.5f);
    }

    static void CameraRig()
    {
        Rooms.Cameras3D(Rooms.Node("BaseNode"));
    }

    [Fact]
    public void ThePipesInTheSolutionOpenTheTankAndOneWrongKeepsItShut()
    {
        PipePuzzle maze = null; GameObject bottomDoor = null; Transform tank = null;
        List<InteractableBase> pipes = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("ShakePipes").AddComponent<ShakePipes>();
            CameraRig();

            pipes = new List<InteractableBase> { Rooms.Box("Door", new Vector3(-4, 3, 0)).AddComponent<ButtonInteractable>(),
                Rooms.Box("PipeSlot", new Vector3(-3, 3, 0)).AddComponent<PlaceInteractable>() };
            for (int i = 0; i < 3; i++)
            {
                var turn = Rooms.Box("Turn" + i, new Vector3(i * 2 - 2, 1.5f, 0)).AddComponent<RotatePipeInteractable>();
                Set(turn, "rotatedPosition", new Vector3(0, 0, 90));
                pipes.Add(turn);
            }
            for (int i = 0; i < 3; i++)
            {
                var slide = Rooms.Box("Slide" + i, new Vector3(i * 2 - 2, -2, 0)).AddComponent<PipeDisplaceInteractable>();
                slide.minimalDisplacement = slide.currentDisplacement = slide.transform.position;
                slide.maximumDisplacement = slide.transform.position + Vector3.up;
                slide.moveDirection = Vector2.up;
                Set(slide, "is3Parted", i == 1);
                pipes.Add(slide);
            }
            bottomDoor = new GameObject("BottomDoor");
            tank = new GameObject("Tank").transform;
            var tankPuzzle = new GameObject("PipeTank").AddComponent<PipeTankPuzzle>();
            tankPuzzle.interactables = new List<InteractableBase>();
            Set(tankPuzzle, "tank", tank);
            Set(tankPuzzle, "indicator", new GameObject("Indicator").transform);
            Set(tankPuzzle, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            maze = new GameObject("PipeMaze").AddComponent<PipePuzzle>();
            maze.interactables = pipes;
            Set(maze, "bottomDoor", bottomDoor);
            Set(maze, "tank", tankPuzzle);
        });
        Host.Run(1.5f);
        Vector3 At(int i) => pipes[i].transform.position;

        // Solution: turns 2 and 3 turned, 4 not; slide 5 up, 6 half way, 7 down. Turn 4 is wrong first.
        foreach (int i in new[] { 2, 3, 4 }) Rooms.Click(At(i));
        SlideUp(At(5), 2f);
        SlideUp(At(6), 0.6f);
        Assert.Equal(0.56f, ((PipeDisplaceInteractable)pipes[6]).lerpValue);
        Assert.True(bottomDoor.activeSelf);

        Rooms.Click(At(4));
        Host.Run(2f);
        Assert.False(bottomDoor.activeSelf);
        Assert.Equal(180f, tank.localEulerAngles.x, 1);

        // Once solved, the pipes stay as they are.
        Rooms.Click(At(2));
        SlideUp(At(7), 2f);
        Assert.Equal(1f, ((RotatePipeInteractable)pipes[2]).lerpValue);
        Assert.Equal(0f, ((PipeDisplaceInteractable)pipes[7]).lerpValue);
    }

    [Fact]
    public void TheRestoredPumpIsWorkedInTimeAndStopsOnALetGoTooEarly()
    {
        PipeTimingPuzzle pump = null; ButtonHoldInteractable button = null; Transform blood = null; TMPro.TMP_Text count = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            CameraRig();
            button = Rooms.Box("PumpButton", Vector3.zero).AddComponent<ButtonHoldInteractable>();
            Set(button, "startPosition", Vector3.zero);
            Set(button, "inPosition", Vector3.zero);
            Set(button, "myInteractAudio", Rooms.Sound());
            button.enabled = false;
            blood = new GameObject("Blood").transform;
            pump = new GameObject("Pump").AddComponent<PipeTimingPuzzle>();
            pump.interactables = new List<InteractableBase> { button };
            Set(pump, "door", new GameObject("PumpDoor").transform);
            Set(pump, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(pump, "blood", blood);
            Set(pump, "countDownText", count = new GameObject("Countdown").AddComponent<TMPro.TextMeshPro>());
            Set(pump, "arrow", new GameObject("Arrow").AddComponent<SpriteRenderer>());
            Set(pump, "onLight", new GameObject("OnLight").AddComponent<SpriteRenderer>());
            Set(pump, "pumpElement", new GameObject("PumpElement").transform);
            Set(pump, "pumpLight", Rooms.Box("PumpLight", new Vector3(2, 0, 0)).GetComponent<MeshRenderer>());
        });
        Host.Run(1.5f);
        pump.CurrentPuzzleStep = 1;
        pump.Initialize();
        Assert.True(button.enabled);

        Vector3 p = Camera.main.WorldToScreenPoint(button.transform.position);
        Host.Pointer(p.x, p.y);
        // Letting go long before the hidden count runs out stops the pump.
        Host.Press(); Host.Run(2f);
        Assert.Equal("?", count.text);
        Host.Release(); Host.Run(0.5f);
        Assert.Equal("", count.text);
        Assert.Equal(1f, blood.localScale.y);

        // Hold, then let go, press, let go, press and let go again as each count reaches zero.
        Host.Press();
        foreach (float wait in new[] { 4.5f, 7.5f, 3.5f, 5.5f, 7.5f })
        {
            Host.Run(wait);
            if (Input.GetMouseButton(0)) Host.Release(); else Host.Press();
        }
        Host.Run(3f);
        Assert.Equal(2, pump.CurrentPuzzleStep);
        Assert.Equal(0f, blood.localScale.y);
    }
}
