// Job: the lab's mouse (MouseManager): once activated, knocking on the baseboard twice lets the
// mouse push it loose, taking the key brings out the sitting mouse, and the saved step is restored.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds a lab holding a MouseManager, plays the mouse through two knocks and the key, then
/// rebuilds from saved step 3 to check what comes back.
/// </summary>
public class LabPowerTest : EngineTest
{
    MouseManager mice;
    ButtonInteractable plint, stationaryMouse;
    PickUpInteractable key;
    Transform mouseZoomed;
    GameObject runningMouse;

    /// <summary>
    /// Sprite makes a clickable object: a half-unit BoxCollider, a SpriteRenderer and an
    /// AudioSource, plus any extra components given.
    /// </summary>
    static GameObject Sprite(string name, Vector3 position, params System.Type[] components)
    {
        var go = new GameObject(name, typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource));
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        foreach (System.Type c in components) go.AddComponent(c);
        return go;
    }

    /// <summary>
    /// With savedStep left at 0 the puzzle starts fresh. A larger value restores that step after
    /// the first frame.
    /// </summary>
    void BuildLab(int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            var view = new GameObject("Plint View").AddComponent<Camera2DView>();
            // The only 2D view sits where the 3D camera is and serves as every view the manager
            // needs.
            view.transform.position = cam.transform.position;
            Rooms.Cameras2D(cam, view);

            SimpleAudioEvent sound = Rooms.Sound();
            plint = Sprite("Plint", new Vector3(-1, 0, 0)).AddComponent<ButtonInteractable>();
            // The baseboard starts disabled and is clicked only after mice.Activate().
            plint.enabled = false;
            mouseZoomed = new GameObject("Mouse Zoomed", typeof(AudioSource)).transform;
            // The zoomed mouse starts at x -6. The first knock should bring it to 0.
            mouseZoomed.localPosition = new Vector3(-6, 0, 0);
            new GameObject("Anim", typeof(Animator)).transform.SetParent(mouseZoomed, false);
            stationaryMouse = Sprite("Sitting Mouse", new Vector3(1, 1, 0)).AddComponent<ButtonInteractable>();
            new GameObject("Anim", typeof(Animator)).transform.SetParent(stationaryMouse.transform, false);
            new GameObject("Body", typeof(SpriteRenderer)).transform.SetParent(stationaryMouse.transform, false);
            stationaryMouse.gameObject.SetActive(false);
            key = Sprite("Key", new Vector3(1, -1, 0)).AddComponent<PickUpInteractable>();
            Set(key, "demoMode", true);
            runningMouse = new GameObject("Running Mouse", typeof(AudioSource));
            runningMouse.SetActive(false);

            mice = new GameObject("Mice").AddComponent<MouseManager>();
            mice.interactables = new List<InteractableBase> { key };
            mice.Id = "mice";
            Set(mice, "cameraNodes", new List<CameraNode>());
            Set(mice, "views", new List<Camera2DView> { view });
            Set(mice, "stationaryViews", new List<Camera2DView> { view });
            // Two mouse positions, both at the origin.
            Set(mice, "mousePositions", new List<Vector3> { Vector3.zero, Vector3.zero });
            // The running mouse is the only entry in the list of mice.
            Set(mice, "mouses", new List<GameObject> { runningMouse });
            Set(mice, "plint", plint.transform);
            Set(mice, "bigPlint", new GameObject("Big Plint").transform);
            Set(mice, "mouseZoomed", mouseZoomed);
            Set(mice, "hintMouseZoomed", new GameObject("Hint Mouse").transform);
            Set(mice, "stationaryMouse", stationaryMouse.gameObject);
            Set(mice, "plintViewer", Sprite("Plint Viewer", new Vector3(0, 3, 0)).AddComponent<ChangeCameraView2D>());
            Set(mice, "plintZoomedView", view);
            // The same sound serves as both squeak and baseboard knock.
            Set(mice, "squeek", sound);
            Set(mice, "baseBoard", sound);
        });
        Host.Frame();
        // The step is restored only for a positive value, and after the first frame.
        if (savedStep > 0)
        {
            mice.CurrentPuzzleStep = savedStep;
            mice.Initialize();
        }
    }

    [Fact]
    public void KnockingTwiceFreesTheKeyAndAReloadKeepsIt()
    {
        BuildLab();
        mice.Activate();
        Assert.True(runningMouse.activeSelf);

        Rooms.Click(plint.transform.position);
        Host.Run(1f);
        // After the first knock the zoomed mouse must be at x 0, within three decimals, and the
        // running mouse gone.
        Assert.Equal(0f, mouseZoomed.localPosition.x, 3);
        Assert.False(runningMouse.activeSelf);

        Rooms.Click(plint.transform.position);
        Host.Run(1f);
        Assert.Equal(2, mice.CurrentPuzzleStep);
        Assert.False(plint.enabled);
        // The second knock leaves the baseboard disabled at an exact local position.
        Assert.Equal(new Vector3(5.73f, -7.06f, 0), plint.transform.localPosition);

        Rooms.Click(key.transform.position);
        Host.Run(0.5f);
        Assert.Equal(3, mice.CurrentPuzzleStep);
        Assert.True(mice.HasPickedUpKey);
        Assert.True(stationaryMouse.gameObject.activeSelf);

        Vector3 sitting = stationaryMouse.transform.localPosition;
        Rooms.Click(stationaryMouse.transform.position);
        Host.Run(3.5f);
        // After 3.5 s the sitting mouse has moved by exactly (-4.2, -0.3) from where it sat.
        Assert.Equal(sitting - new Vector3(4.2f, 0.3f, 0), stationaryMouse.transform.localPosition);

        // No errors may be logged before the scene is reset.
        Assert.Empty(Host.Errors);
        Host.Reset();
        // Rebuilding from step 3 checks the restore: the sitting mouse is shown and the running
        // mouse hidden.
        BuildLab(savedStep: 3);
        Assert.True(stationaryMouse.gameObject.activeSelf);
        Assert.False(runningMouse.activeSelf);
        // The restored key is disabled and hidden, and the manager still reports it picked up.
        Assert.False(key.enabled);
        Assert.False(key.GetComponent<SpriteRenderer>().enabled);
        Assert.True(mice.HasPickedUpKey);
    }
}
