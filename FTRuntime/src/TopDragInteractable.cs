/*
 * Moves a dragged piece across a board by casting the pointer ray against layer 12 and chasing the
 * hit cell's position. Cells that TopDragPuzzle reports as unavailable halt the move for that
 * frame. On release, it reports the last accepted cell through onChessDragged, and Reset lets a
 * caller set the target directly.
 */
using UnityEngine;

public class TopDragInteractable : DragInteractable
{
    private Transform lastTargetTransform;
    private Transform targetCollider;

    public ChessDragged onChessDragged;
    public delegate void ChessDragged(bool isFinished, InteractableBase interactable, Transform t);
    private Camera mainCamera;
    public Vector3 targetPosition;

    protected override void Start()
    {
        base.Start();

        mainCamera = Camera.main;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting)
        {
            Ray ray = mainCamera.ScreenPointToRay(InputProcessor.instance.GetPointerPosition());

            if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, 1 << 12))
            {
                // Takes the cell's x and z but keeps a fixed height. This is assigned before the
                // availability check.
                targetPosition = new Vector3(hit.collider.transform.position.x, 0.7749943f, hit.collider.transform.position.z);

                // Returning here also skips the movement step below, so the piece holds still on
                // frames spent over an unavailable cell.
                if (!TopDragPuzzle.instance.CheckAvailable(hit.collider.transform))
                {
                    return;
                }

                if (lastTargetTransform != hit.collider.transform)
                {
                    // Shifts the previous target into lastTargetTransform before recording the new
                    // cell.
                    lastTargetTransform = targetCollider;
                    targetCollider = hit.collider.transform;
                    
                }
            }
        }

        // A zero vector means no target has been set yet, so the piece stays where it is.
        if (targetPosition != Vector3.zero)
        {
            // Closes a fraction of 12 × deltaTime of the remaining gap each frame, so the piece
            // slows as it nears the cell.
            this.transform.position += (targetPosition - transform.position) * 12 * Time.deltaTime;
        }
    }

    public void Reset(Vector3 position, Transform hitTransform)
    {
        targetPosition = position;

        Ray ray = mainCamera.ScreenPointToRay(InputProcessor.instance.GetPointerPosition());

        if (lastTargetTransform != hitTransform)
        {
            lastTargetTransform = targetCollider;
            targetCollider = hitTransform;

        }
        // After this line both fields refer to the same transform.
        lastTargetTransform = targetCollider;
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        // Passes the last available cell hovered, or null if none was accepted.
        if (onChessDragged != null)
            onChessDragged.Invoke(true, this, targetCollider);
    }
}
