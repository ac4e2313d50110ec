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
        transform.localEulerAngles += transform.forward * 360 * Time.deltaTime;

    }

}
