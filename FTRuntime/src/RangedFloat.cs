/*
 * Serializable pair of float bounds; the single-value constructor sets both ends to the same
 * number, giving a fixed value.
 */
using UnityEngine;

[System.Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public RangedFloat(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public RangedFloat(float value)
    {
        this.minValue = value;
        this.maxValue = value;
    }
}
