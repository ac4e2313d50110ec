/*
 * Bundles the finger id, start time and start screen position of one press into a small value
 * type.
 */
using UnityEngine;

public struct ClickInput
{
    public int FingerId;
    public float StartTime;
    public Vector2 StartPosition;

    public ClickInput(int fingerId, float startTime, Vector2 startPosition)
    {
        this.FingerId = fingerId;
        this.StartTime = startTime;
        this.StartPosition = startPosition;
    }
}
