/*
 * On click, after the base interaction, shakes the needle's rotation for 0.3 s with strength 3,
 * vibrato 10 and randomness 90.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeNeedle : InteractableBase
{
    [SerializeField] Transform needle;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position) // Called when the Interatable is clicked
    {
        base.Interact(position);
        needle.DOShakeRotation(0.3f, 3, 10, 90).SetEase(Ease.InOutBack);
    }
}
