/*
 * Sets the camera's vertical field of view in Start from a fixed horizontal angle.
 */
using UnityEngine;

public class ConstantFOV : MonoBehaviour {
    private Camera myCamera;

    [SerializeField] private float horizontalFOV = 100;

    private void Awake() {
        myCamera = GetComponent<Camera>();
    }

    private void Start() {
        myCamera.fieldOfView = CalculateFieldOfView();
    }

    public float CalculateFieldOfView () {
        // Converts horizontal to vertical: with 100 degrees, an aspect of 1.5 and a full-width
        // rect, 2 atan(tan 50° / 1.5) gives about 76.9 degrees.
        float fovRadians = Mathf.Atan(Mathf.Tan(horizontalFOV * Mathf.Deg2Rad * 0.5f) / myCamera.aspect * myCamera.rect.width) * 2;

        float vertFOV;

        // From an aspect of 1.6666666 (about 5:3) upward, a fixed 70 degrees is used instead.
        if (myCamera.aspect < 1.6666666f) {
            vertFOV = fovRadians * (180 / Mathf.PI);
        } else {
            vertFOV = 70f;
        }

        return vertFOV ;
    }
}
