// Stand-in for Unity's Input (engine): pointer, buttons, keys, wheel and touches are the state the host sets; press and release flags last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these keys are defined here, and their codes are the same as in Unity's KeyCode.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        C = 99,
        Q = 113,
        LeftControl = 306
    }

    /// <summary>
    /// Only Stationary, Ended and Canceled are defined here. Unity's TouchPhase also has Began (0)
    /// and Moved (1).
    /// </summary>
    public enum TouchPhase
    {
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Input
    {
        private const float MouseSensitivity = 0.1f;

        internal static Vector3 s_MousePosition;
        internal static Vector2 s_MouseDelta;
        internal static Vector2 s_ScrollDelta;
        internal static bool s_TouchSupported;
        internal static readonly bool[] s_Buttons = new bool[7], s_ButtonsDown = new bool[7], s_ButtonsUp = new bool[7];
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        private static GameObject s_MouseDownTarget;

        static Input()
        {
            global::Host.FrameStarted += SendMouseEvents;
            global::Host.FrameEnded += EndFrame;
            global::Host.Resetting += Clear;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button) { return s_Buttons[ButtonIndex(button)]; }
        public static bool GetMouseButtonDown(int button) { return s_ButtonsDown[ButtonIndex(button)]; }
        public static bool GetMouseButtonUp(int button) { return s_ButtonsUp[ButtonIndex(button)]; }

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        // The mouse axes of Unity's default input settings: this frame's movement and wheel, scaled by their sensitivity.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return s_MouseDelta.x * MouseSensitivity;
                case "Mouse Y": return s_MouseDelta.y * MouseSensitivity;
                case "Mouse ScrollWheel": return s_ScrollDelta.y * MouseSensitivity;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        private static int ButtonIndex(int button)
        {
            if (button < 0 || button >= s_Buttons.Length) throw new ArgumentException("Invalid mouse button index.");
            return button;
        }

        // Host side: called by the host's input members.
        internal static void MoveMouse(Vector3 position)
        {
            s_MouseDelta += (Vector2)(position - s_MousePosition);
            s_MousePosition = position;
        }

        internal static void SetButton(int button, bool down)
        {
            int i = ButtonIndex(button);
            if (s_Buttons[i] == down) return;
            s_Buttons[i] = down;
            if (down) s_ButtonsDown[i] = true; else s_ButtonsUp[i] = true;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down ? !s_Keys.Add(key) : !s_Keys.Remove(key)) return;
            if (down) s_KeysDown.Add(key); else s_KeysUp.Add(key);
        }

        internal static void AddScroll(float delta) { s_ScrollDelta += new Vector2(0f, delta); }

        // Before the frame's scripts, as Unity does: OnMouseDown to the scripts on the collider under the pointer, OnMouseUp to the same ones on release.
        private static void SendMouseEvents()
        {
            // Only OnMouseDown and OnMouseUp are sent here. Unity also sends OnMouseEnter,
            // OnMouseOver, OnMouseExit, OnMouseDrag and OnMouseUpAsButton.
            if (s_ButtonsDown[0])
            {
                s_MouseDownTarget = null;
                Camera camera = Camera.main;
                if (camera && Physics.Raycast(camera.ScreenPointToRay(s_MousePosition), out RaycastHit hit, camera.farClipPlane))
                {
                    s_MouseDownTarget = hit.collider.gameObject;
                    SendMouseMessage(s_MouseDownTarget, "OnMouseDown");
                }
            }
            if (s_ButtonsUp[0] && s_MouseDownTarget != null)
            {
                GameObject target = s_MouseDownTarget;
                s_MouseDownTarget = null;
                if (target) SendMouseMessage(target, "OnMouseUp");
            }
        }

        // Called as Unity calls script messages, failures logged.
        private static void SendMouseMessage(GameObject target, string message)
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>()) global::Host.Call(behaviour, message);
        }

        // End of frame: the one-frame flags and deltas clear; touches that ended go, the others stand still.
        private static void EndFrame()
        {
            Array.Clear(s_ButtonsDown, 0, s_ButtonsDown.Length);
            Array.Clear(s_ButtonsUp, 0, s_ButtonsUp.Length);
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_MouseDelta = Vector2.zero;
            s_ScrollDelta = Vector2.zero;
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }

        private static void Clear()
        {
            EndFrame();
            Array.Clear(s_Buttons, 0, s_Buttons.Length);
            s_Keys.Clear();
            s_Touches.Clear();
            s_MousePosition = Vector3.zero;
            s_TouchSupported = false;
            multiTouchEnabled = true;
            s_MouseDownTarget = null;
        }
    }
}
