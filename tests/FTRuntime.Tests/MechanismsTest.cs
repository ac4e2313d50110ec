// Job: the mechanisms family: the chimney opens when its three dials are dragged to their marks, and
// the corner decorations open one after another as their buttons are pressed, until the door drops.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MechanismsTest : EngineTest
{
    /// <summary>
    /// The camera manager sits on its base node at z = -10 and starts there, with linear curves for
    /// movement and rotation.
    /// </summary>
    static void Room()
    {
        Rooms.Camera3D();
        var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
        cameras.baseNode = cameras.currentNode = Rooms.Node("BaseNode", new Vector3(0, 0, -10));
        cameras.transform.position = cameras.baseNode.transform.position;
        cameras.CameraMovement = cameras.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
    }

    // Waits until the camera has arrived where it was sent, as a player waits before the next press.
    static void Settle()
    {
        Host.Run(0.5f);
        // RunUntil is true only if the camera stops moving within 10 seconds.
        Assert.True(Host.RunUntil(() => !CameraManager3D.instance.isTransitioning, 10f));
    }

    // Presses on a dial and drags sideways by a fraction of the screen's width.
    static void DragSideways(Component dial, float widths)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(dial.transform.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 1; i <= 10; i++)
        {
            Host.Pointer(p.x + widths * Screen.width * i / 10, p.y);
            Host.Frame();
        }
        Host.Run(0.5f);
        Host.Release();
        Host.Frame();
    }

    [Fact]
    public void TheChimneyOpensWhenItsThreeDialsAreOnTheirMarks()
    {
        List<ChimneyRotateInteractable> dials = null;
        GameObject smoke = null;
        Host.Build(() =>
        {
            Room();
            int[] marks = { 1, 7, 0 }; // eight marks a turn: 45 degrees left, 45 right, straight
            dials = marks.Select((m, i) =>
            {
                var d = Rooms.Box("Dial" + i, new Vector3(2 * i - 2, 0, 0)).AddComponent<ChimneyRotateInteractable>();
                // Dials turn about the forward axis, the axis the camera looks along.
                Set(d, "rotationAxis", Vector3.forward);
                Set(d, "amountOptions", 8);
                // Each dial is correct only at its own mark index.
                Set(d, "targetIndex", m);
                return d;
            }).ToList();
            var chimney = new GameObject("Chimney").AddComponent<ChimneyPuzzle>();
            chimney.interactables = dials.Cast<InteractableBase>().ToList();
            Set(chimney, "cameraNodes", new List<CameraNode>());
            Set(chimney, "chimneyTop", new GameObject("ChimneyTop").transform);
            Set(chimney, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(chimney, "particleEffect", smoke = new GameObject("Smoke"));
            smoke.SetActive(false);
        });
        Host.Run(1.5f); // the camera settles on the room

        // Dial 0 reaches mark 1 with this drag. The same drag on dial 1 is expected to leave it
        // off its mark.
        DragSideways(dials[0], -0.3f);
        DragSideways(dials[1], -0.3f); // the wrong way
        Host.Run(1.5f);
        Assert.True(dials[0].isCorrect);
        Assert.False(dials[1].isCorrect);
        Assert.False(smoke.activeSelf);

        // A longer drag the other way brings dial 1 to index 7. Dial 2's mark is 0 and it is never
        // dragged, yet the smoke is expected once dial 1 is right.
        DragSideways(dials[1], 0.6f);
        Host.Run(1.5f);
        Assert.Equal(7, dials[1].currentIndex);
        Assert.True(smoke.activeSelf);
    }

    [Fact]
    public void TheCornerDecorationsOpenInTurnAndDropTheDoor()
    {
        List<CompartmentOpenInteractable> compartments = null;
        List<ButtonInteractable> buttons = null;
        Transform door = null;
        Host.Build(() =>
        {
            Room();
            compartments = Enumerable.Range(0, 4).Select(i =>
            {
                var c = Rooms.Box("Decoration" + i, new Vector3(2 * i - 3, 1, 0)).AddComponent<CompartmentOpenInteractable>();
                // An enabled Animator is the sign the asserts use that a decoration has opened.
                c.gameObject.AddComponent<Animator>().enabled = false;
                c.enabled = false;
                // Only the first decoration's collider is on, so it is the only one a click can
                // hit at first.
                c.GetComponent<BoxCollider>().enabled = i == 0;
                CameraNode zoom = Rooms.Node("DecorationNode" + i, new Vector3(2 * i - 3, 1, -3));
                // Each zoom node starts inactive.
                zoom.gameObject.SetActive(false);
                Set(c, "zoomNode", zoom);
                Set(c, "firstOne", i == 0);
                return c;
            }).ToList();
            buttons = compartments.Select((c, i) =>
            {
                var inside = new GameObject("Inside").transform;
                inside.SetParent(c.transform, false);
                // Each button sits inside its decoration, 1.2 units below it.
                return Rooms.Box("Button" + i, c.transform.position + new Vector3(0, -1.2f, 0), 0.5f, inside).AddComponent<ButtonInteractable>();
            }).ToList();
            var corner = new GameObject("Corner").AddComponent<CornerDecorationPuzzle>();
            corner.interactables = compartments.Cast<InteractableBase>().Concat(buttons).ToList();
            Set(corner, "cameraNodes", new List<CameraNode>());
            Set(corner, "door", door = new GameObject("Door").transform);
            // There are five cutscene nodes at z = -9, and the first of them starts inactive.
            var cutscene = Enumerable.Range(0, 5).Select(i => Rooms.Node("Cutscene" + i, new Vector3(0, 0, -9))).ToList();
            cutscene[0].gameObject.SetActive(false);
            Set(corner, "cutsceneNodes", cutscene);
        });
        Host.Run(1.5f);
        CornerDecorationPuzzle.instance.InitializePuzzle(); // as the crystal ball does once placed
        Host.Frame();

        // This click hits no collider, so decoration 1 stays shut.
        Rooms.Click(compartments[1].transform.position); // still shut
        Rooms.Click(compartments[0].transform.position);
        Settle();
        Assert.True(compartments[0].GetComponent<Animator>().enabled);
        Assert.False(compartments[1].GetComponent<Animator>().enabled);
        // Pressing button i is expected to open decoration i + 1. The fourth press has no next
        // decoration and leads on to the door.
        for (int i = 0; i < 4; i++)
        {
            Rooms.Click(buttons[i].transform.position);
            Settle();
            if (i < 3) Assert.True(compartments[i + 1].GetComponent<Animator>().enabled);
        }
        Host.Run(3f);
        Assert.True(door.localPosition.y <= -0.2078f);
    }
}
