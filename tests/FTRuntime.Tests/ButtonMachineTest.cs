// Job: the button machine family: the lever slides the machine out; the buttons pressed in the order
// its four symbols stand for turn it green, and a wrong button rolls new symbols; the pair game ends
// after its four pairs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ButtonMachineTest : EngineTest
{
    /// <summary>
    /// Buttons places count boxes at x = i - 3.5. With 8 buttons they run from -3.5 to 3.5 at
    /// height y.
    /// </summary>
    static List<ButtonInteractable> Buttons(string name, int count, float y) => Enumerable.Range(0, count)
        .Select(i => Rooms.Box(name + i, new Vector3(i - 3.5f, y, 0)).AddComponent<ButtonInteractable>()).ToList();

    static void Press(Component c) => Rooms.Click(c.transform.position);

    [Fact]
    public void TheSymbolsOrderTurnsTheMachineGreen()
    {
        MachineMainPuzzle main = null;
        ButtonMachinePuzzle machine = null;
        List<ButtonInteractable> buttons = null;
        ButtonInteractable lever = null;
        List<List<GameObject>> symbols = null;
        Transform door = null, slide = null;
        Animator symbolAnimator = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            buttons = Buttons("MachineButton", 8, -1);
            machine = new GameObject("Buttons").AddComponent<ButtonMachinePuzzle>();
            machine.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(machine, "cameraNodes", new List<CameraNode>());
            lever = Rooms.Box("Lever", new Vector3(0, 2, 0)).AddComponent<ButtonInteractable>();
            main = new GameObject("Machine").AddComponent<MachineMainPuzzle>();
            main.interactables = new List<InteractableBase> { lever };
            Set(main, "cameraNodes", new List<CameraNode>());
            // There are four symbol slots of six objects each, stored as sprites1 to sprites4.
            // After the first frame, each slot must have exactly one object active.
            symbols = Enumerable.Range(1, 4).Select(s => Enumerable.Range(0, 6).Select(i => new GameObject("Symbol" + s + "_" + i)).ToList()).ToList();
            for (int s = 0; s < 4; s++) Set(main, "sprites" + (s + 1), symbols[s]);
            Set(main, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(main, "door", door = new GameObject("Door").transform);
            Set(main, "machine", slide = new GameObject("Slide").transform);
            Set(main, "symbolMachine", symbolAnimator = new GameObject("Symbols").AddComponent<Animator>());
            // The symbol animator starts disabled. Pressing the lever is expected to enable it and
            // slide the machine to an x above -0.02 within 5 s.
            symbolAnimator.enabled = false;
        });
        Host.Frame();
        Assert.All(symbols, slot => Assert.Single(slot, g => g.activeSelf));

        Press(lever);
        Host.Run(5f);
        Assert.True(symbolAnimator.enabled);
        Assert.True(slide.localPosition.x > -0.02f);

        // The order the shown symbols stand for; a wrong first button rolls new symbols.
        List<int> order = Get<List<int>>(machine, "indexes");
        // (order[0] + 1) % 8 is always a button other than the first in the order. After it is
        // pressed, the machine's index is back at 0 and the order is read again.
        Press(buttons[(order[0] + 1) % 8]);
        Assert.Equal(0, Get<int>(machine, "index"));
        order = Get<List<int>>(machine, "indexes");
        // Pressing the buttons in the order held in indexes finishes the machine and turns every
        // button green.
        foreach (int b in order) Press(buttons[b]);
        Assert.True(machine.GetIsFinished());
        Assert.All(buttons, b => Assert.Equal(Color.green, b.GetComponent<MeshRenderer>().material.color));
    }

    [Fact]
    public void TheFourPairsEndThePairGame()
    {
        MiniGameAPuzzle game = null;
        List<ButtonInteractable> buttons = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            buttons = Buttons("PairButton", 8, 0);
            game = new GameObject("PairGame").AddComponent<MiniGameAPuzzle>();
            game.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(game, "cameraNodes", new List<CameraNode>());
        });
        Host.Frame();
        // Nine presses are made, one of them ignored. The game must not be finished until
        // buttons[6] is pressed, the only button not yet pressed.
        foreach (int b in new[] { 0, 3, 1, 2, 7, 2, 4, 5 }) Press(buttons[b]); // 2 out of turn is ignored
        Assert.False(game.GetIsFinished());
        Press(buttons[6]);
        Assert.True(game.GetIsFinished());
    }
}
