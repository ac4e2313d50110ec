/*
 * After the base handling of any completed interactable, moves peekholeDoor to a fixed local
 * position and shows insideSprite in white.
 */
using UnityEngine;

public class KeyPlacePuzzle : PuzzleBase
{
    [SerializeField]
    private Transform peekholeDoor;
    [SerializeField]
    private SpriteRenderer insideSprite;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        peekholeDoor.localPosition = new Vector3(.052f, 0, .002017094f);
        insideSprite.color = Color.white;

    }
}
