/*
 * Records which tile each of the first four draggable pieces occupies, so other code can ask
 * whether a tile is free. Start casts every interactable to TopDragInteractable and subscribes
 * ChessDragged to its drag event.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopDragPuzzle : PuzzleBase
{
    public static TopDragPuzzle instance;

    Transform InteractableTile1;
    Transform InteractableTile2;
    Transform InteractableTile3;
    Transform InteractableTile4;

    [SerializeField] List<Transform> tiles;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }
    protected override void Start()
    {
        base.Start();

        foreach (InteractableBase interactable in interactables)
        {
            ((TopDragInteractable)interactable).onChessDragged += ChessDragged;
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

    }

    /// <summary>
    /// The piece's position in interactables picks its slot, so index 2 stores t in
    /// InteractableTile3. A fifth or later piece is not tracked.
    /// </summary>
    void ChessDragged(bool isFinished, InteractableBase interactable, Transform t)
    {
        // Calls the base directly, skipping this class's override.
        base.InteractableCompleted(isFinished, interactable);

        switch (interactables.IndexOf(interactable))
        {
            case 0: InteractableTile1 = t; break;
            case 1: InteractableTile2 = t; break;
            case 2: InteractableTile3 = t; break;
            case 3: InteractableTile4 = t; break;
            default: break;
        }
    }

    /// <summary>
    /// Returns true only when no slot holds this tile. Slots that were never filled are null, so a
    /// null tile reads as taken.
    /// </summary>
    public bool CheckAvailable(Transform tile)
    {
        return tile != InteractableTile1 && tile != InteractableTile2 && tile != InteractableTile3 && tile != InteractableTile4;
    }
}
