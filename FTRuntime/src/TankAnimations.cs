/*
 * Adds a fixed camera-shake trauma: 0.3 for the small shake and 1.0 for the big one.
 */
using UnityEngine;

public class TankAnimations : MonoBehaviour
{
    public void SmallShake()
    {
        CameraShake.instance.AddTrauma(0.3f);
    }

    public void BigShake()
    {
        CameraShake.instance.AddTrauma(1.0f);
    }
}
