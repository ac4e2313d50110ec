// What the tests' rooms hold, built from the game's own classes as a scene would: a main camera
// looking down +z, the input chain (InputProcessor, InteractionManager, CameraRaycast), and the
// small assets scene data points at.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Rooms
{
    public static Camera Camera3D()
    {
        var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        var input = new GameObject("Input");
        input.AddComponent<InputProcessor>();
        input.AddComponent<InteractionManager>();
        input.AddComponent<CameraRaycast>();
        return cam.GetComponent<Camera>();
    }

    public static SimpleAudioEvent Sound(float seconds = 0.5f)
    {
        var sound = ScriptableObject.CreateInstance<SimpleAudioEvent>();
        sound.clips = new[] { Host.MakeAudioClip("click", seconds) };
        return sound;
    }

    /// A cube-shaped object with a collider, a renderer and an audio source, as interactables have.
    public static GameObject Box(string name, Vector3 position, float size = 0.5f, Transform parent = null)
    {
        var go = new GameObject(name, typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource));
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go;
    }

    /// The HUD as a room holds it: inventory slots on a screen canvas read by UIRaycast, with the
    /// selection and inventory systems. Gives the slots.
    public static List<UIInteractable> Inventory(int count)
    {
        var hud = new GameObject("HUD", typeof(Canvas), typeof(GraphicRaycaster), typeof(UIRaycast), typeof(SelectionManager), typeof(InventorySystem));
        new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
        var slots = new List<UIInteractable>();
        for (int i = 0; i < count; i++)
        {
            var frame = new GameObject("Slot" + i, typeof(Image));
            frame.transform.SetParent(hud.transform, false);
            frame.transform.position = new Vector3(100 + 120 * i, 100, 0);
            var slot = new GameObject("Item", typeof(Image)).AddComponent<UIInteractable>();
            slot.transform.SetParent(frame.transform, false);
            new GameObject("Picture", typeof(Image)).transform.SetParent(slot.transform, false);
            slots.Add(slot);
        }
        hud.AddComponent<InventoryVisualiser2D>().inventoryRenderers = slots.ToList();
        return slots;
    }

    /// A camera node at a position, with the child the 3D camera manager settles on.
    public static CameraNode Node(string name, Vector3 position = default)
    {
        var node = new GameObject(name).AddComponent<CameraNode>();
        node.transform.position = position;
        new GameObject("Pivot").transform.SetParent(node.transform, false);
        return node;
    }

    /// The 3D rooms' camera manager, resting at a base node and moving on linear curves.
    public static CameraManager3D Cameras3D(CameraNode baseNode)
    {
        var rig = new GameObject("CameraRig").AddComponent<CameraManager3D>();
        rig.baseNode = rig.currentNode = baseNode;
        rig.CameraMovement = rig.CameraMovementWhileTransitioning = rig.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
        return rig;
    }

    /// The 2D rooms' camera manager on the main camera, starting at a view, with its fade and arrows.
    public static CameraManager2D Cameras2D(Camera cam, Camera2DView start)
    {
        var cameras = cam.gameObject.AddComponent<CameraManager2D>();
        EngineTest.Set(cameras, "startView", start);
        EngineTest.Set(cameras, "curve", AnimationCurve.Linear(0, 0, 1, 1));
        EngineTest.Set(cameras, "curveBack", AnimationCurve.Linear(0, 0, 1, 1));
        EngineTest.Set(cameras, "fadeImage", new GameObject("Fade", typeof(Image)).GetComponent<Image>());
        foreach (string arrow in new[] { "rightArrow", "leftArrow", "UpArrow", "DownArrow" })
            EngineTest.Set(cameras, arrow, new GameObject(arrow, typeof(Image)));
        return cameras;
    }

    /// The "ChapterLoader" scene: ChapterLoad with its canvas, labels, animator and load icon.
    public static ChapterLoad ChapterLoader()
    {
        var canvas = new GameObject("Canvas", typeof(CanvasGroup));
        var loader = new GameObject("ChapterLoad").AddComponent<ChapterLoad>();
        EngineTest.Set(loader, "canvasGrp", canvas.GetComponent<CanvasGroup>());
        foreach (string label in new[] { "titleLbl", "subLbl", "continueLbl" })
            EngineTest.Set(loader, label, new GameObject(label, typeof(TextMeshProUGUI)).AddComponent<I2.Loc.Localize>());
        EngineTest.Set(loader, "anim", canvas.AddComponent<Animator>());
        EngineTest.Set(loader, "loadIcon", new GameObject("LoadIcon").AddComponent<Image>());
        return loader;
    }

    /// Presses on an inventory slot, drags over a world point and lets go there.
    public static void DragFromSlot(UIInteractable slot, Vector3 worldPoint)
    {
        Host.Pointer(slot.transform.position.x, slot.transform.position.y);
        Host.Press();
        Host.Frame();
        Vector3 p = Camera.main.WorldToScreenPoint(worldPoint);
        Host.Pointer(p.x, p.y);
        Host.Run(0.3f);
        Host.Release();
    }

    /// Presses on the object, moves the pointer by dx pixels over some frames, and lets go.
    public static void Drag(Transform t, float dx)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(t.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 1; i <= 10; i++) { Host.Pointer(p.x + dx * i / 10, p.y); Host.Frame(); }
        Host.Run(0.5f);
        Host.Release();
        Host.Frame();
    }

    /// Presses radius pixels right of a screen point and turns the pointer anticlockwise around it by
    /// degrees, a frame each step, without letting go.
    public static void Turn(Vector3 centre, float radius, float degrees, float step)
    {
        Host.Pointer(centre.x + radius, centre.y);
        Host.Press();
        for (float a = 0; a <= degrees; a += step)
        {
            Host.Pointer(centre.x + radius * Mathf.Cos(a * Mathf.Deg2Rad), centre.y + radius * Mathf.Sin(a * Mathf.Deg2Rad));
            Host.Frame();
        }
    }

    /// Presses and releases the pointer on a world point, as a player's click does.
    public static void Click(Vector3 worldPoint)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(worldPoint);
        Host.Click(p.x, p.y);
    }
}
