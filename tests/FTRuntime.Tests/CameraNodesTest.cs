// Job: 3D camera nodes and zoom: a tap on a node's collider moves the camera there and selects it
// (remembered by SettingsHolder), the zoom arrow held and let go takes it back to the base node,
// and ZoomLocked mode holds it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraNodesTest : EngineTest
{
    // A node as a room holds it: turned to face the room, with its pivot as first child.
    static CameraNode Node(string name, Vector3 position, float yaw, float offset, bool collider)
    {
        var node = collider ? new GameObject(name, typeof(BoxCollider)) : new GameObject(name);
        node.transform.position = position;
        node.transform.rotation = Quaternion.Euler(0, yaw, 0);
        new GameObject(name + " Pivot").transform.SetParent(node.transform, false);
        var cameraNode = node.AddComponent<CameraNode>();
        cameraNode.Offset = offset;
        return cameraNode;
    }

    /// <summary>
    /// AssertNear passes when the two points lie within 0.001 of each other and prints both points
    /// on failure.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void ATapOnANodeMovesThereAndTheZoomArrowLeadsBackUnlessZoomLocked()
    {
        CameraManager3D cameras = null;
        CameraNode room = null, desk = null;
        CameraZoomArrow arrow = null;
        ZoomInteractable deskZoom = null;
        SettingsHolder settings = null;
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // The room node is the base node: at the origin, offset 10, no collider, initial
            // rotation (0, 90, 0). The desk node sits at (2, 0, 0), turned 90 degrees, with offset
            // 2 and a collider.
            room = Node("Room", Vector3.zero, 0, 10, false);
            room.IsBaseNode = true;
            room.InitialRotation = new Vector3(0, 90, 0);
            desk = Node("Desk", new Vector3(2, 0, 0), 90, 2, true);
            deskZoom = desk.gameObject.AddComponent<ZoomInteractable>();

            cameras = cam.gameObject.AddComponent<CameraManager3D>();
            cameras.baseNode = room;
            cameras.currentNode = room;
            cameras.CameraMovement = cameras.CameraMovementWhileTransitioning = AnimationCurve.Linear(0, 0, 1, 1);

            settings = new GameObject("Settings").AddComponent<SettingsHolder>();
            settings.interactables = new List<InteractableBase>();
            Set(settings, "cameraNodes", new List<CameraNode>());

            var hud = new GameObject("HUD", typeof(Canvas), typeof(GraphicRaycaster));
            hud.AddComponent<UIRaycast>();
            arrow = new GameObject("Zoom Arrow", typeof(Image)).AddComponent<CameraZoomArrow>();
            arrow.transform.SetParent(hud.transform, false);
            // The arrow is placed at screen point (100, 100), where the pointer presses it later.
            arrow.transform.position = new Vector3(100, 100, 0);
            Set(arrow, "caster", hud.GetComponent<GraphicRaycaster>());
        });
        // The selection handlers are added only after this run, so any selections made during
        // startup are not recorded.
        Host.Run(1f);
        var selections = new List<string>();
        room.onNodeSelected += (on, n) => selections.Add(n.name + (on ? " on" : " off"));
        desk.onNodeSelected += (on, n) => selections.Add(n.name + (on ? " on" : " off"));

        Rooms.Click(desk.transform.position);
        Host.Run(1f);
        // One second after the tap, the camera is still moving; the next line then waits up to 5 s
        // for it to stop.
        Assert.True(cameras.isTransitioning);
        Assert.True(Host.RunUntil(() => !cameras.isTransitioning, 5f));
        Assert.Same(desk, cameras.currentNode);
        // The camera ends up offset units behind the node along world z, facing forward. For the
        // desk at (2, 0, 0) with offset 2, that is (2, 0, -2). For the room at the origin with
        // offset 10, it is (0, 0, -10).
        AssertNear(new Vector3(2, 0, -2), cameras.transform.position);
        AssertNear(Vector3.forward, cameras.transform.forward);
        // The old node is deselected before the new node is selected.
        Assert.Equal(new[] { "Room off", "Desk on" }, selections);
        Assert.True(deskZoom.IsSelected);
        Assert.Equal("Desk", settings.MyCurrentView);

        // Holding the zoom arrow and letting go on it steps back to the base node.
        Host.Pointer(100, 100);
        Host.Press();
        Host.Run(0.5f);
        Host.Release();
        Host.Run(0.5f);
        Assert.True(Host.RunUntil(() => !cameras.isTransitioning, 6f));
        Assert.Same(room, cameras.currentNode);
        AssertNear(new Vector3(0, 0, -10), cameras.transform.position);
        AssertNear(Vector3.forward, cameras.transform.forward);
        Assert.False(deskZoom.IsSelected);
        Assert.Equal("Room", settings.MyCurrentView);

        // In ZoomLocked mode, a tap on the desk starts no transition and the room stays the
        // current node.
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
        Rooms.Click(desk.transform.position);
        Host.Run(1f);
        Assert.False(cameras.isTransitioning);
        Assert.Same(room, cameras.currentNode);
    }
}
