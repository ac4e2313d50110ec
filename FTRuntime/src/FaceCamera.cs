/*
 * Each frame turns this object's forward axis toward the main camera, when one exists.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
    void Update() {
        if (Camera.main) {
            transform.LookAt(Camera.main.transform);
        }
    }
}
