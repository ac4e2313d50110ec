/*
 * Adds a small, fixed amount of trauma to the shared camera shake.
 */
using UnityEngine;

public class SubwooferShake : MonoBehaviour
{
    public void TinyShake()
	{
        CameraShake.instance.AddTrauma(0.4f, true);
	}
}
