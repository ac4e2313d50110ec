/*
 * Tracks the pointer in world space during an interaction so that subclasses can read it. Interact
 * and each interacting Update convert the screen pointer to a world point at this object's depth,
 * moving the previous point into lastPosition. StopInteraction zeroes every position.
 */
using UnityEngine;

public class DragInteractable : InteractableBase
{
    protected Vector2 startPosition, lastPosition, currentPosition, endPosition;

    protected bool isBeingDragged;
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();

    }

    protected override void Update()
    {
        base.Update();
        if (!IsInteracting)
            return;

        if (Camera.main && InputProcessor.instance)
        {
            Vector2 pointerPosition;
            pointerPosition = InputProcessor.instance.GetPointerPosition();

            // Zero means no sample yet, so right after a reset lastPosition stays zero;
            // RotateInteractable relies on this to ignore a drag until two samples exist.
            if (currentPosition != Vector2.zero)
                lastPosition = currentPosition;

            // The z passed is the depth from the camera to the object, so the point lands on the
            // object's own plane.
            currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(new Vector3(pointerPosition.x, pointerPosition.y, transform.position.z - Camera.main.transform.position.z));
        }
    }


    public virtual Vector2 GetCurrentPosition() { return currentPosition; }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        isBeingDragged = true;

        if (Camera.main && InputProcessor.instance)
        {
            Vector2 pointerPosition;
            pointerPosition = InputProcessor.instance.GetPointerPosition();

            if (currentPosition != Vector2.zero)
                lastPosition = currentPosition;

            currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(new Vector3(pointerPosition.x, pointerPosition.y, transform.position.z - Camera.main.transform.position.z));
        }
    }
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        Reset();
    }

    private void Reset()
    {
        isBeingDragged = false;
        lastPosition = Vector2.zero;
        startPosition = Vector2.zero;
        currentPosition = Vector2.zero;
        endPosition = Vector2.zero;
    }
}
