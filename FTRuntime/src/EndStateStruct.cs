/*
 * The end state of an interactable that the Serializer keeps per Id: whether it was enabled and
 * its local transform.
 */
using UnityEngine;

public struct EndStateStruct
{
    public bool isActive;
    public Vector3 localPosition;
    public Vector3 localEulerAngles;
    public Vector3 localScale;
}
