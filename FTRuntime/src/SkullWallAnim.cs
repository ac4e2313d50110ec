/*
 * Offers two calls: one adds the given camera-shake trauma, and the other activates the bee
 * object.
 */
using UnityEngine;

public class SkullWallAnim : MonoBehaviour
{
    [SerializeField] GameObject bee;
    public void Screenshake(float amount)
    {
        CameraShake.instance.AddTrauma(amount);
    }

    public void StartBeeAnimation()
    {
        bee.SetActive(true);
    }
}
