// What the tests' rooms hold, built from the game's own classes as a scene would: a main camera
// looking down +z, the input chain (InputProcessor, InteractionManager, CameraRaycast), and the
// small assets scene data points at.
using System.Collections.Generic;
using UnityEngine;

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

    /// Presses and releases the pointer on a world point, as a player's click does.
    public static void Click(Vector3 worldPoint)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(worldPoint);
        Host.Click(p.x, p.y);
    }
}
