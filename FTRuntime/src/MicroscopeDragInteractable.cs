using UnityEngine;

/// <summary>
/// A drag interactable used by the microscope
/// </summary>
public class MicroscopeDragInteractable : DragInteractable
{
  Vector3 startPositionDrag;
  protected override void Start()
  {
    base.Start();
  }

  protected override void Interact(Vector2 position)
  {
    base.Interact(position);
  }

  protected override void StopInteraction(Vector2 position)
  {
    base.StopInteraction(position);
  }
}
