// Job: a press on an object in a room makes its interactable act, and a puzzle completes when
// its interactables do (InputProcessor -> InteractionManager -> CameraRaycast -> interactable).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test rebuilds the nine-button coin box and presses buttons by clicking their screen
/// positions.
/// </summary>
public class InteractionTest : EngineTest
{
    CoinBoxPuzzle puzzle;
    Transform door;
    List<PressButtonInteractable> buttons;

    /// <summary>
    /// Button i sits at x = i - 4, so the nine buttons run from -4 to 4. They share one click sound
    /// and are listed in the same order as the puzzle's interactables.
    /// </summary>
    void BuildCoinBox()
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            door = new GameObject("Door").transform;
            SimpleAudioEvent click = Rooms.Sound();
            buttons = Enumerable.Range(0, 9).Select(i =>
            {
                var b = Rooms.Box("Button" + i, new Vector3(i - 4, 0, 0)).AddComponent<PressButtonInteractable>();
                b.canInteract = true;
                Set(b, "myInteractAudio", click);
                return b;
            }).ToList();
            puzzle = new GameObject("CoinBox").AddComponent<CoinBoxPuzzle>();
            puzzle.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(puzzle, "door", door);
        });
        Host.Frame();
    }

    [Fact]
    public void PressingTheCodeOpensTheDoor()
    {
        BuildCoinBox();
        // Buttons 1, 3, 4, 5 and 6 form the code that should open the door.
        foreach (int i in new[] { 1, 3, 4, 5, 6 }) Rooms.Click(buttons[i].transform.position);
        Host.Run(1f);
        Assert.True(buttons[1].currentState);
        // The door counts as open once its z rotation reaches at least 135 degrees.
        Assert.True(door.localEulerAngles.z >= 135f);
    }

    [Fact]
    public void AWrongButtonKeepsTheDoorShut()
    {
        BuildCoinBox();
        // These are the same five buttons plus button 0, so one extra wrong press should keep the
        // door at 0 degrees.
        foreach (int i in new[] { 0, 1, 3, 4, 5, 6 }) Rooms.Click(buttons[i].transform.position);
        Host.Run(1f);
        Assert.Equal(0f, door.localEulerAngles.z);
    }

    [Fact]
    public void APressBesideTheButtonsChangesNothing()
    {
        BuildCoinBox();
        // Each click lands 1.5 units above a button, beyond the box, so no ray should hit any
        // button.
        foreach (PressButtonInteractable b in buttons) Rooms.Click(b.transform.position + new Vector3(0, 1.5f, 0));
        Host.Run(1f);
        Assert.DoesNotContain(buttons, b => b.currentState);
        Assert.Equal(0f, door.localEulerAngles.z);
    }
}
