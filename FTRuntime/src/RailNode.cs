/*
 * Keeps, for one point on a rail, a map from each neighbouring node's grid direction to that
 * neighbour and its distance, and records which sliding object currently sits on the point. The
 * map is built once in Start. A slider asks its current node whether it may move or turn in a
 * direction, and the node answers from the map, the snap margin in its settings and how far the
 * occupant is from it. The slider sets and clears occupancy as it passes from node to node.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailNode : MonoBehaviour
{
    public MazePuzzleNodeSettings NodeSettings
    {
        get { return _nodeSettings; }
    }

    [SerializeField] MazePuzzleNodeSettings _nodeSettings;
    public RailNode[] connectedNodes;
    public RailSlideInteractable currentOccupant;

    private List<Vector3Int> allAllowedDirectionsAtNode;
    public Dictionary<Vector3Int, ConnectedRailNodeSettings> connectedNodesMap;

    [System.Serializable]
    public class ConnectedRailNodeSettings
    {
        public RailNode railNode;
        public Vector3Int direction;
        public float distanceToNode;

        public ConnectedRailNodeSettings(RailNode railNode, Vector3Int direction, float distanceToNode)
        {
            this.railNode = railNode;
            this.direction = direction;
            this.distanceToNode = distanceToNode;
        }
    }

    void Start()
    {
        // The map only exists after Start, so TryGetNodeInDirection and the movement checks throw
        // if they are called before then.
        connectedNodesMap = new Dictionary<Vector3Int, ConnectedRailNodeSettings>();

        for (int i = 0; i < connectedNodes.Length; i++)
        {
            RailNode node = connectedNodes[i];

            if (node)
            {
                Vector3 dir = node.transform.position - transform.position;
                // Example: a neighbour offset by (3, 0, 0.4) normalizes to about (0.99, 0, 0.13)
                // and rounds to (1, 0, 0), while a diagonal (1, 0, 1) rounds to (1, 0, 1).
                Vector3Int directionToConnectedNode = ConvertPositionDeltaToDirection(dir);
                float distanceToConnectedNode = Vector3.Distance(transform.position, node.transform.position);
                // Dictionary.Add throws if two neighbours round to the same direction, so each
                // direction may lead to only one neighbour.
                connectedNodesMap.Add(directionToConnectedNode, new ConnectedRailNodeSettings(node, directionToConnectedNode, distanceToConnectedNode));
            }
        }
    }

    public virtual void SetOccupant(RailSlideInteractable occupant)
    {
        currentOccupant = occupant;
    }

    public void RemoveOccupant()
    {
        currentOccupant = null;
    }

    public bool TryGetNodeInDirection(Vector3Int direction, out ConnectedRailNodeSettings connectedRailNode)
    {
        return connectedNodesMap.TryGetValue(direction, out connectedRailNode);
    }

    public bool OccupantCanChangeDirection()
    {
        // Needs a current occupant, and measures from the node's own position without the node
        // target offset.
        return GetDistanceFromOccupantToThisNode() < _nodeSettings.SnapDistanceMargin;
    }

    public bool OccupantCanMoveInDirection(Vector3Int direction)
    {
        if (currentOccupant == null)
        {
            return false;
        }

        float distance = GetDistanceFromOccupantToThisNode();

        // If a node lies behind and the occupant has already left this node by more than the
        // margin, it can move back along that rail toward this node.
        if (connectedNodesMap.ContainsKey(direction * -1) && distance > _nodeSettings.SnapDistanceMargin)
        {
            return true;
        }

        if (connectedNodesMap.ContainsKey(direction))
        {
            return true;
        }

        return false;
    }

    public bool NodeInDirectionContainsOccupant(Vector3Int direction)
    {
        ConnectedRailNodeSettings connectedRailNodeSettings;

        // A missing neighbour counts as occupied, so callers treat a dead end the same as a
        // blocked node.
        if (!TryGetNodeInDirection(direction, out connectedRailNodeSettings))
        {
            return true;
        }

        return (connectedRailNodeSettings.railNode.currentOccupant != null);
    }

    float GetDistanceFromOccupantToThisNode()
    {
        return Vector3.Distance(transform.position, currentOccupant.transform.position);
    }

    Vector3Int ConvertPositionDeltaToDirection(Vector3 direction)
    {
        // Normalizing first means a component survives rounding only if it is at least about half
        // the vector's length.
        Vector3 dir = direction.normalized;
        return new Vector3Int(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(dir.y), Mathf.RoundToInt(dir.z));
    }
}
