/*
 * Turns a pipe between two local Euler rotations. Each permitted interaction flips lerpValue
 * between 0 and 1, Update eases currentValue toward it and blends initialPostion into
 * rotatedPosition by that fraction, and release reports completion with false.
 */
using UnityEngine;

public class RotatePipeInteractable : InteractableBase
{
    [SerializeField]
    Vector3 initialPostion;
    [SerializeField]
    Vector3 rotatedPosition;
    public float lerpValue;

    float currentValue;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        // Eases at rate 8 per second: at 60 fps each frame closes about 13% of the remaining gap,
        // so a flip from 0 reaches about 0.88 after a quarter second.
        currentValue += (lerpValue - currentValue) * Time.deltaTime * 8.0f;
        transform.localEulerAngles = initialPostion + (rotatedPosition - initialPostion) * currentValue;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (canBeInteractedWith == false)
            return;
        if (lerpValue == 0)
            lerpValue = 1.0f;
        else
            lerpValue = 0.0f;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        CompleteInteractable(false, this);
    }
}
