/*
 * Asset holding a node target offset and a snap distance margin, set in the inspector and exposed
 * read-only.
 */
using UnityEngine;

public class MazePuzzleNodeSettings : ScriptableObject
{
    [SerializeField]
    private Vector3 _nodeTargetOffset;
    public Vector3 NodeTargetOffset => _nodeTargetOffset;

    [SerializeField]
    private float _snapDistanceMargin;
    public float SnapDistanceMargin => _snapDistanceMargin;

}
