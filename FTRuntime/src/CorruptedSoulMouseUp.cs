/*
 * Calls StopPeekGrabTable on the CorruptedSoulAnims singleton when a mouse press on this collider
 * is released.
 */
using UnityEngine;

public class CorruptedSoulMouseUp : MonoBehaviour {

    void OnMouseUp () {
        CorruptedSoulAnims.instance.StopPeekGrabTable();
    }
}
