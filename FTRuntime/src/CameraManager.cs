/*
 * Base camera controller that registers itself as a static instance in Awake; its node-switching
 * methods are empty virtual hooks and GetZoomNode returns null, so any behaviour must come from
 * overrides.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public CameraNode baseNode;
    public CameraNode currentNode;
    public static CameraManager instance;

    protected virtual void Awake()
    {
        // The last manager to wake overwrites this, so only one is reachable at a time.
        instance = this;
    }

    public virtual void SetCameraNode(CameraNode node, bool overrideCheck = false, bool twoStepped = false, bool instant = false)
    {

    }

    public virtual void SetCameraNode(Camera2DView view = null, E_ViewDirection direction = E_ViewDirection.Forward, bool immediately = false)
    {

    }

    public virtual void MoveToBaseNode(bool overrideCheck = false)
    {

    }

    public virtual CameraNode GetZoomNode()
    {
        return null;
    }
}
