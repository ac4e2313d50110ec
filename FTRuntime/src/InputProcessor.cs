/*
 * Turns mouse and touch input into presses. Each frame it reads the touches, or the left mouse
 * button when no finger is down. A new press is recorded as a ClickInput and raises onProcessClick
 * with its screen position, and a second press soon after and close to the first also raises
 * onDoubleClick. Lifting it removes the record and raises onClickRelease with the position, the
 * seconds held and the pixels between start and end. GetPointerPosition is the oldest held press's
 * position (or the mouse), and GetDeltaPosition the pointer's movement over the last frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputProcessor : MonoBehaviour
{
    public delegate void ClickProcessed(Vector2 position);
    public delegate void ClickReleased(Vector2 position, float duration, float distance);

    public static InputProcessor instance;

    public ClickProcessed onProcessClick;
    public ClickReleased onClickRelease;
    public ClickProcessed onDoubleClick;

    /// <summary>
    /// Longest gap in seconds, and largest distance as a fraction of the screen height, between
    /// the two presses of a double click.
    /// </summary>
    [SerializeField] private float doubleClickTime = 0.3f;
    [SerializeField] private float doubleClickDistance = 0.05f;

    /// <summary>
    /// The mouse counts as finger 0; -1 is never given to a held press.
    /// </summary>
    private const int MouseFingerId = 0;

    private readonly List<ClickInput> clickInputs = new List<ClickInput>();
    private bool touching;
    private Vector2 lastTouchPosition;
    private Vector2 lastPointerPosition;
    private Vector2 deltaPosition;
    private float lastPressTime = float.NegativeInfinity;
    private Vector2 lastPressPosition;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (Input.touchCount > 0)
            ReadTouches();
        else
            ReadMouse();

        Vector2 pointer = GetPointerPosition();
        deltaPosition = pointer - lastPointerPosition;
        lastPointerPosition = pointer;
    }

    private void ReadTouches()
    {
        touching = true;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            int index = IndexOf(touch.fingerId);

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                lastTouchPosition = touch.position;
                if (index >= 0) Release(index, touch.position);
            }
            else if (index < 0)
            {
                Press(touch.fingerId, touch.position);
            }
        }
    }

    private void ReadMouse()
    {
        if (Input.GetMouseButtonDown(0)) touching = false;
        Vector2 position = GetPointerPosition();

        // Presses left over from fingers that vanished, or a mouse press whose release was missed.
        for (int i = clickInputs.Count - 1; i >= 0; i--)
            if (touching || !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
                Release(i, position);

        if (Input.GetMouseButtonDown(0) && IndexOf(MouseFingerId) < 0)
            Press(MouseFingerId, position);

        int index = IndexOf(MouseFingerId);
        if (Input.GetMouseButtonUp(0) && index >= 0)
            Release(index, position);
    }

    private int IndexOf(int fingerId)
    {
        for (int i = 0; i < clickInputs.Count; i++)
            if (clickInputs[i].FingerId == fingerId) return i;
        return -1;
    }

    private void Press(int fingerId, Vector2 position)
    {
        // A new first press jumps the pointer there; that jump is not movement.
        if (clickInputs.Count == 0) lastPointerPosition = position;

        clickInputs.Add(new ClickInput(fingerId, Time.unscaledTime, position));

        bool isDoubleClick = Time.unscaledTime - lastPressTime <= doubleClickTime
            && Vector2.Distance(position, lastPressPosition) <= Screen.height * doubleClickDistance;
        lastPressTime = isDoubleClick ? float.NegativeInfinity : Time.unscaledTime;
        lastPressPosition = position;

        if (onProcessClick != null) onProcessClick(position);
        if (isDoubleClick && onDoubleClick != null) onDoubleClick(position);
    }

    private void Release(int index, Vector2 position)
    {
        ClickInput click = clickInputs[index];
        clickInputs.RemoveAt(index);

        if (onClickRelease != null)
            onClickRelease(position, Time.unscaledTime - click.StartTime, Vector2.Distance(position, click.StartPosition));
    }

    /// <summary>
    /// The oldest finger still down, else the last finger lifted after touch input, else the mouse.
    /// </summary>
    public Vector2 GetPointerPosition()
    {
        if (Input.touchCount > 0)
        {
            int fingerId = clickInputs.Count > 0 ? clickInputs[0].FingerId : Input.GetTouch(0).fingerId;
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).fingerId == fingerId) return Input.GetTouch(i).position;
            return Input.GetTouch(0).position;
        }
        return touching ? lastTouchPosition : (Vector2)Input.mousePosition;
    }

    public Vector2 GetDeltaPosition()
    {
        return deltaPosition;
    }

    /// <summary>
    /// The presses held now, oldest first.
    /// </summary>
    public List<ClickInput> GetClickInputs()
    {
        return clickInputs;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
