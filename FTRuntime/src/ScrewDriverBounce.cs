/*
 * Adds a fixed 2.5 burst of camera-shake trauma whenever PlayScreenShake is called.
 */
using UnityEngine;

public class ScrewDriverBounce : MonoBehaviour
{
    public void PlayScreenShake()
    {
        CameraShake.instance.AddTrauma(2.5f, true);
    }
}
