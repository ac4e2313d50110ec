/*
 * Spins the object about its local Z axis at 360 degrees per second every frame, regardless of
 * interaction.
 */
using UnityEngine;
using UnityEngine.Playables;


public class GearAutoRotate : InteractableBase
{
    protected override void Start()
    {
        base.Start();
    }


    protected override void Interact(Vector2 position)
    {

        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();
        transform.Rotate(Vector3.forward, 360 * Time.deltaTime, Space.Self);

    }

}
