// Host side of the input and screen stand-in: tests and the example move the pointer, press buttons and keys, turn the wheel, give touches and size the screen.
using UnityEngine;

public static partial class Host
{
    // Moves the mouse to a screen position; the movement counts toward this frame's mouse delta.
    public static void Pointer(float x, float y)
    {
        Input.MoveMouse(new Vector3(x, y, 0f));
    }

    public static void Press(int button = 0)
    {
        Input.SetButton(button, true);
    }

    public static void Release(int button = 0)
    {
        Input.SetButton(button, false);
    }

    // Pointer there, press, one frame, release, one frame.
    public static void Click(float x, float y)
    {
        Pointer(x, y);
        Press(0);
        Frame();
        Release(0);
        Frame();
    }

    public static void Key(KeyCode key, bool down)
    {
        Input.SetKey(key, down);
    }

    // Wheel notches this frame; positive scrolls up.
    public static void Scroll(float delta)
    {
        Input.AddScroll(delta);
    }

    // A display of this size, the window filling it.
    public static void SetScreen(int width, int height, float dpi = 96f)
    {
        UnityEngine.Screen.SetDisplay(width, height, dpi);
    }
}
