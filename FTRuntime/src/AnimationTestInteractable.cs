/*
 * On each interaction, shows the sprite and drops the object from 0.2 units above its recorded
 * start back down over 0.4 seconds with the configured ease.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationTestInteractable : InteractableBase
{
    private Vector3 startPosition;

    [SerializeField] private Ease myEase;

    protected override void Start()
    {
        base.Start();

        startPosition = transform.position;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        GetComponent<SpriteRenderer>().enabled = true;

        // Snapping to the offset first makes every tap replay the same drop from the start, not
        // from wherever an earlier tween stopped.
        transform.position = startPosition + Vector3.up * 0.2f;
        transform.DOMoveY(startPosition.y,0.4f).SetEase(myEase);

    }
}
