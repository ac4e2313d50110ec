/*
 * Spins the object about its local up axis at a frame-rate-independent speed.
 */
using UnityEngine;

public class RotateAlarm : MonoBehaviour
{
    public float rotateSpeed = 15;
    private void Update()
    {
        // rotateSpeed is degrees per 1/60 s: the default 15 gives 900 degrees per second.
        transform.Rotate(Vector3.up, rotateSpeed * 60 * Time.deltaTime);
    }
}
