// Job: 2D view navigation: CameraManager2D moves between linked Camera2DView views by presses on
// ChangeCameraView2D hotspots and arrows and by horizontal drags past its threshold, behind its fade.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewNavigation2DTest : EngineTest
{
    // Presses at the screen's middle, moves by dx pixels, holds a moment and lets go.
    static void Drag(float dx)
    {
        Host.Pointer(Screen.width / 2f, Screen.height / 2f);
        Host.Press();
        // The frame after the press lets the press register at the centre before the pointer
        // moves. The final 0.5 s lets any view change and its fade finish.
        Host.Frame();
        Host.Pointer(Screen.width / 2f + dx, Screen.height / 2f);
        Host.Run(0.2f);
        Host.Release();
        Host.Frame();
        Host.Run(0.5f);
    }

    [Fact]
    public void HotspotsArrowsAndLongDragsChangeTheViewAndAShortDragDoesNot()
    {
        CameraManager2D cameras = null;
        Camera2DView hall = null, kitchen = null, study = null;
        ChangeCameraView2D door = null;
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // An empty interactables list for the manager.
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            Camera2DView View(string name, float x)
            {
                var v = new GameObject(name).AddComponent<Camera2DView>();
                // Views lie 20 units apart on x, all at z = -10.
                v.transform.position = new Vector3(x, 0, -10);
                return v;
            }
            hall = View("Hall", 0);
            kitchen = View("Kitchen", 20);
            study = View("Study", -20);
            // The views are linked study, hall, kitchen from left to right. Kitchen has no
            // rightView and study no leftView, and the asserts expect the matching arrow to be
            // hidden there.
            hall.rightView = kitchen;
            hall.leftView = study;
            kitchen.leftView = hall;
            study.rightView = hall;

            // The hotspot sits in front of the hall view and leads right to the kitchen.
            door = Rooms.Box("Kitchen Door", new Vector3(1, 0, 0)).AddComponent<ChangeCameraView2D>();
            door.direction = E_ViewDirection.Right;
            door.view = kitchen;

            // The manager goes on the camera itself, so its transform position is compared with
            // each view's position.
            cameras = cam.gameObject.AddComponent<CameraManager2D>();
            Set(cameras, "startView", hall);
            Set(cameras, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(cameras, "curveBack", AnimationCurve.Linear(0, 0, 1, 1));
            Set(cameras, "fadeImage", new GameObject("Fade", typeof(Image)).GetComponent<Image>());

            // The HUD's arrows, each a ChangeCameraView2D toward its side.
            var hud = new GameObject("HUD", typeof(Canvas), typeof(GraphicRaycaster));
            hud.AddComponent<UIRaycast>();
            // sides[i] and fields[i] pair up: the arrow built in loop i points to sides[i] and
            // fills the manager field fields[i].
            var sides = new[] { E_ViewDirection.Right, E_ViewDirection.Left, E_ViewDirection.Up, E_ViewDirection.Down };
            string[] fields = { "rightArrow", "leftArrow", "UpArrow", "DownArrow" };
            for (int i = 0; i < 4; i++)
            {
                var arrow = new GameObject(fields[i], typeof(Image)).AddComponent<ChangeCameraView2D>();
                arrow.transform.SetParent(hud.transform, false);
                arrow.transform.position = new Vector3(100 + 120 * i, 100, 0);
                arrow.direction = sides[i];
                Set(arrow, "caster", hud.GetComponent<GraphicRaycaster>());
                Set(cameras, fields[i], arrow.gameObject);
            }
        });
        Host.Frame();
        var changes = new List<Camera2DView>();
        cameras.onViewChanged += v => changes.Add(v);

        Rooms.Click(door.transform.position);
        Host.Run(0.5f);
        Assert.Same(kitchen, cameras.GetCurrentView());
        Assert.Equal(kitchen.transform.position, cameras.transform.position);
        Assert.True(Get<GameObject>(cameras, "leftArrow").activeSelf);
        Assert.False(Get<GameObject>(cameras, "rightArrow").activeSelf);

        // Dragging right past a quarter of the screen looks left, back into the hall.
        Drag(Screen.width / 3f);
        Assert.Same(hall, cameras.GetCurrentView());
        Assert.Equal(hall.transform.position, cameras.transform.position);

        // The left arrow leads on to the study, where a short drag stays.
        GameObject left = Get<GameObject>(cameras, "leftArrow");
        Host.Click(left.transform.position.x, left.transform.position.y);
        Host.Run(0.5f);
        Assert.Same(study, cameras.GetCurrentView());
        Assert.False(left.activeSelf);

        // A leftward drag of an eighth of the width is under the quarter-screen threshold, so the
        // study stays.
        Drag(-Screen.width / 8f);
        Assert.Same(study, cameras.GetCurrentView());
        Assert.Equal(study.transform.position, cameras.transform.position);
        Assert.Equal(new[] { kitchen, hall, study }, changes);
    }
}
