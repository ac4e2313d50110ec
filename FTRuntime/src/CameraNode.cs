/*
 * A viewpoint of a 3D room. CameraManager3D moves the camera to the point Offset units along the
 * node's right axis turned by InitialRotation, aims it at the node's first child (the pivot) and
 * parents it there. A tap on the node's collider asks CameraManager3D for the node (through
 * InteractionManager), and SetSelected raises onNodeSelected when the node is entered or left.
 * While the node is selected, a camera drag (E_Action.Rotate) turns the pivot within
 * MinimumRotation..MaximumRotation degrees (x pitch, y yaw), so the camera looks around;
 * ResetRotation turns it back to InitialRotation.
 */
using UnityEngine;

public class CameraNode : MonoBehaviour
{
    public delegate void NodeSelected(bool selected, CameraNode node);

    public NodeSelected onNodeSelected;

    /// <summary>
    /// Euler angles of the view at this node, applied in world space to the node's rotation.
    /// </summary>
    public Vector3 InitialRotation;

    /// <summary>
    /// Distance from the node along its turned right axis where the camera stops.
    /// </summary>
    public float Offset = 1f;

    /// <summary>
    /// Moves to this node take 1 / speedFactor of the normal time.
    /// </summary>
    public float speedFactor = 1f;

    public bool IsBaseNode;
    public bool IsTopNode;
    public bool IsZoomedNode;

    /// <summary>
    /// A running camera move may be replaced by a move to this node.
    /// </summary>
    public bool canBreakTransition;

    /// <summary>
    /// Where MoveToBaseNode goes back to from here; none means the base node.
    /// </summary>
    public CameraNode previousNode;

    /// <summary>
    /// Whether the node's BoxCollider is turned back on when the camera leaves it.
    /// </summary>
    public bool ReactivateCollider = true;

    public Vector2 MinimumRotation = new Vector2(-10f, -20f);
    public Vector2 MaximumRotation = new Vector2(10f, 20f);

    /// <summary>
    /// Degrees turned by a drag across the whole screen.
    /// </summary>
    [SerializeField]
    private float lookSpeed = 90f;

    private bool isSelected;
    private Vector2 lookRotation;

    private void Start()
    {
        ApplyRotation();
    }

    private void Update()
    {
        if (!isSelected || !InteractionManager.instance || !InputProcessor.instance) return;
        if (InteractionManager.instance.lastAction != E_Action.Rotate || InputProcessor.instance.GetClickInputs().Count == 0) return;
        if (CameraManager3D.instance && !CameraManager3D.instance.CanMove()) return;

        // The view follows the drag as if the scene were held: dragging right looks left.
        Vector2 delta = InputProcessor.instance.GetDeltaPosition();
        lookRotation.y = Mathf.Clamp(lookRotation.y - delta.x / Screen.width * lookSpeed, MinimumRotation.y, MaximumRotation.y);
        lookRotation.x = Mathf.Clamp(lookRotation.x + delta.y / Screen.height * lookSpeed, MinimumRotation.x, MaximumRotation.x);
        ApplyRotation();
    }

    public void SetSelected(bool selected)
    {
        isSelected = selected;
        if (onNodeSelected != null) onNodeSelected(selected, this);
    }

    public void ResetRotation()
    {
        lookRotation = Vector2.zero;
        ApplyRotation();
    }

    private void ApplyRotation()
    {
        if (transform.childCount == 0) return;

        // The camera sits on the pivot's right axis looking back along it, so the pivot's rest
        // rotation matches the point CameraManager3D moves the camera to.
        transform.GetChild(0).rotation = Quaternion.Euler(InitialRotation) * transform.rotation * Quaternion.Euler(0f, lookRotation.y, lookRotation.x);
    }
}
