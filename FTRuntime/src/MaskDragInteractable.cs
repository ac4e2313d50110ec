/*
 * Lets a mask be dragged only along a network of rails. While it is held, a pointer ray picks the
 * rail under it, and the mask's target snaps onto that rail's centre line. On release, a sideways
 * ray finds the slot under the mask. The slot's sibling index is compared with targetIndex, and
 * completion is reported to the puzzle.
 */
using UnityEngine;

public class MaskDragInteractable : DragInteractable
{
    public bool isCorrect;
    private Transform lastTargetTransform;
    private Transform targetCollider;
    private Camera mainCamera;
    private Vector3 targetPosition;
    private Vector3 lasttargetPosition;
    private MaskRailBehaviour currentRail;
    public int targetIndex;
    public int currentIndex;

    protected override void Start()
    {
        base.Start();
        mainCamera = Camera.main;

        lasttargetPosition = targetPosition = transform.position;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // Layer 0 keeps the held mask out of the layer-14 pointer raycast in Update; release puts
        // it back on 14.
        gameObject.layer = 0;
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting)
            if (Physics.Raycast(mainCamera.ScreenPointToRay(InputProcessor.instance.GetPointerPosition()), out RaycastHit hit, float.PositiveInfinity, (1 << 14)))
            {

                MaskRailBehaviour _rail = hit.collider.GetComponent<MaskRailBehaviour>();

                if (currentRail == null)
                {
                    currentRail = _rail;
                }

                // The mask may switch only to a listed neighbour of the current rail; otherwise
                // this frame's target stays unchanged.
                if (currentRail != _rail)
                {
                    if (currentRail.neighbours.Contains(_rail))
                    {
                        currentRail = _rail;
                    }
                    else
                    {
                        return;
                    }
                }

                if (_rail != null)
                {
                    if (_rail.centreRail)
                    {
                        // On centre rails x follows the pointer and y is pinned to the rail's
                        // middle. A new point within 0.025 of the last target is accepted, so a
                        // sudden pointer jump is ignored instead of teleporting the mask.
                        if (Vector3.Distance(new Vector3(hit.point.x, hit.collider.bounds.center.y, -0.5338241f), lasttargetPosition) < 0.025f)
                        {
                            targetPosition = new Vector3(hit.point.x, hit.collider.bounds.center.y, -0.5338241f);
                        }
                    }
                    else
                    {
                        if (Vector3.Distance(new Vector3(hit.collider.bounds.center.x, hit.point.y, -0.5338241f), lasttargetPosition) < 0.025f)
                        {
                            targetPosition = new Vector3(hit.collider.bounds.center.x, hit.point.y, -0.5338241f);
                        }
                    }
                }
                lasttargetPosition = targetPosition;
            }

        if (targetPosition != Vector3.zero)
        {
            // Each frame closes 12·deltaTime of the remaining gap; for example, at 60 fps that is
            // 20% per frame.
            transform.position += (targetPosition - transform.position) * 12f * Time.deltaTime;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        gameObject.layer = 14;

        // Casts from one unit behind the mask along its right axis against layer 15 to find the
        // slot under it.
        if (Physics.Raycast(transform.position - transform.right, transform.right, out RaycastHit hit, float.PositiveInfinity, (1 << 15)))
        {
            targetPosition = new Vector3(hit.collider.transform.position.x, hit.collider.transform.position.y, -0.5338241f);
            currentIndex = hit.collider.transform.GetSiblingIndex();
            isCorrect = currentIndex == targetIndex;
            CompleteInteractable(false, this);
        }
    }
}
