// Job: the machine and the soul family: with the machine's door restored open, the player starts the
// finger round and presses the images in the round's order; the eighth right image cracks the room.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MachineSoulTest : EngineTest
{
    /// <summary>
    /// These fields are set by BuildMachine and then read by the fact and the Press and Started
    /// helpers.
    /// </summary>
    AlbertFingerPuzzle machine;
    List<ButtonInteractable> buttons;
    List<FingerBehaviour> fingers;
    GameObject soul, firstCrack;
    Animator door;
    CameraNode machineNode;

    /// <summary>
    /// Builds the room, cameras, crack objects, nine buttons, eight fingers, the soul and the door.
    /// It then restores step 1 and zooms in on the machine, so every press afterwards lands on the
    /// machine view.
    /// </summary>
    void BuildMachine()
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
            // The base node is also the current node, so the camera starts at z = -10.
            cameras.baseNode = cameras.currentNode = new GameObject("BaseNode").AddComponent<CameraNode>();
            cameras.baseNode.transform.position = new Vector3(0, 0, -10);
            new GameObject("ViewPoint").transform.SetParent(cameras.baseNode.transform, false);
            cameras.CameraMovement = cameras.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
            // The machine's camera node is a box, so it has a collider that a click can hit.
            machineNode = Rooms.Box("MachineNode", new Vector3(0, -1, -2), 1f).AddComponent<CameraNode>();
            new GameObject("ViewPoint").transform.SetParent(machineNode.transform, false);
            new GameObject("Shake").AddComponent<CameraShake>();

            var cracks = new GameObject("Cracks").AddComponent<EndCracks>();
            // Returns an inactive object, so the test can tell when the cracks or the soul have
            // been shown.
            GameObject Hidden(string name) { var g = new GameObject(name); g.SetActive(false); return g; }
            cracks.crack1 = new List<GameObject> { Hidden("Crack1") };
            cracks.crack2 = new List<GameObject> { Hidden("Crack2") };
            cracks.crack3 = new List<GameObject> { Hidden("Crack3") };
            firstCrack = Hidden("Crack4");
            cracks.crack4 = new List<GameObject> { firstCrack };
            cracks.finalCrack = Hidden("FinalCrack");
            cracks.rubble = Hidden("Rubble");
            cracks.fadeText = Hidden("FadeText");
            cracks.fadeImg = new GameObject("Fade").AddComponent<UnityEngine.UI.Image>();

            // The on button and the eight images, off until the machine's door opens.
            buttons = Enumerable.Range(0, 9).Select(i =>
            {
                // Index 0 is the on button at x = -4. Images 1 to 8 sit at x = -3 to 4.
                var b = Rooms.Box(i == 0 ? "OnButton" : "Image" + i, new Vector3(i - 4, -1, 0)).AddComponent<ButtonInteractable>();
                b.enabled = false;
                return b;
            }).ToList();
            fingers = Enumerable.Range(1, 8).Select(i => new GameObject("Finger" + i).AddComponent<FingerBehaviour>()).ToList();
            soul = Hidden("Soul");
            door = new GameObject("MachineDoor").AddComponent<Animator>();
            door.enabled = false;

            machine = new GameObject("Machine").AddComponent<AlbertFingerPuzzle>();
            machine.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(machine, "cameraNodes", new List<CameraNode>());
            Set(machine, "fingers", fingers.Select(f => f.transform).ToList());
            // Bare transforms fill these three named fields.
            foreach (string f in new[] { "timeSlider", "progresSlider", "onButton" }) Set(machine, f, new GameObject(f).transform);
            Set(machine, "endCracks", cracks);
            Set(machine, "soul", soul);
            Set(machine, "animationDoor", door);
        });
        Host.Run(2f); // the camera settles on the room's base view
        // Step 1 followed by Initialize restores the door-open state; the fact checks this through
        // the soul and the door.
        machine.CurrentPuzzleStep = 1;
        machine.Initialize();
        Rooms.Click(machineNode.transform.position); // and zooms in on the machine
        Host.Run(2f);
    }

    /// <summary>
    /// Button 0 is the on button. Buttons 1 to 8 are the images.
    /// </summary>
    void Press(int button) => Rooms.Click(buttons[button].transform.position);

    /// <summary>
    /// Reads the machine's private "started" flag.
    /// </summary>
    bool Started => Get<bool>(machine, "started");

    [Fact]
    public void TheImagesInTheRoundsOrderCrackTheRoom()
    {
        BuildMachine();
        Assert.True(soul.activeSelf);
        Assert.True(door.enabled);

        Press(0);
        Assert.True(Started);
        // Twenty-one seconds lets the round's time run out, after which no finger should remain
        // activated.
        Host.Run(21f); // the time runs out
        Assert.False(Started);
        Assert.DoesNotContain(fingers, f => f.isActivated);

        Press(0);
        // The order the other player reads out for this round.
        int[] images = Get<int[]>(machine, "currentImageSequence");
        // Right after starting, exactly one finger is expected to be activated.
        Assert.Single(fingers, f => f.isActivated);
        // images[0] % 8 + 1 always gives another image in 1 to 8: for example 3 becomes 4, and 8
        // becomes 1.
        Press(images[0] % 8 + 1); // a wrong image ends the round
        Assert.False(Started);

        Press(0);
        // The sequence is read again because each new round can draw a new order.
        images = Get<int[]>(machine, "currentImageSequence");
        foreach (int image in images.Take(8))
        {
            Assert.True(Started);
            Press(image);
        }
        // The round ends at the eighth right image, but the crack shows only after a delay.
        Assert.False(Started);
        Assert.False(firstCrack.activeSelf);
        Host.Run(2.5f);
        Assert.True(firstCrack.activeSelf);
        Press(0); // the machine is done
        Assert.False(Started);
    }
}
