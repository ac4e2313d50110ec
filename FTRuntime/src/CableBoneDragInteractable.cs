/*
 * Drives a draggable cable plug on a plane. While it is held, pointer movement shifts a target
 * inside a rectangle, and an upward raycast on layer 13 finds and highlights the socket under the
 * plug. On release the plug glides to that socket, or back to the last socket it sat in, and
 * completes if the socket is targetSocket. After the first interaction, every frame also bends the
 * tip and turns both joint controllers, so the cable follows the plug.
 */
using System.Linq;
using UnityEngine;

public class CableBoneDragInteractable : DragInteractable
{
    [SerializeField] private Transform jointController1;
    [SerializeField] private Transform jointController2;
    [SerializeField] private Transform targetSocket;
    [SerializeField] private Transform startSocket;


    /// <summary>
    /// Desired local position while dragging. Its y is always zero and its x and z are clamped to
    /// the corner rectangle.
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// True while the raycast finds a socket. It is also forced true on a release over nothing, so
    /// the return trip uses the connected bend.
    /// </summary>
    private bool overridePosition;

    /// <summary>
    /// connector is the socket being highlighted or moved to. lastConnector is the socket the plug
    /// last settled in, starting at startSocket.
    /// </summary>
    private Transform connector;
    private Transform lastConnector;

    private Camera mainCamera;

    /// <summary>
    /// Colour of the highlighted socket before it was doubled, restored when the highlight moves
    /// away.
    /// </summary>
    private Color originalColor;

    private Transform bend;
    private float bendRotation;
    private float wireXValue;

    private bool isBending;
    private bool movingToEnd;

    [SerializeField] private Vector3 centrePoint;
    [SerializeField] private Vector3 leftBottomCorner;
    [SerializeField] private Vector3 topRightCorner;

    /// <summary>
    /// While true, Update leaves the plug, bend and joints untouched; the first interaction clears
    /// it.
    /// </summary>
    private bool stuck = true;

    protected override void Start()
    {
        base.Start();

        targetPosition = transform.localPosition;

        bend = transform.GetChild(0);

        mainCamera = Camera.main;

        wireXValue = transform.position.x;

        lastConnector = startSocket;

    }

    protected override void Interact(Vector2 position)
    {
        stuck = false;

        base.Interact(position);

        movingToEnd = false;


    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting)
        {
            // The delta is divided by screen width, so a swipe over the same fraction of the
            // screen moves the plug equally at any resolution. On a 1000 px wide screen, a 100 px
            // swipe gives 100/2000*1.5 = 0.075 units.
            Vector2 deltaPosition = InputProcessor.instance.GetDeltaPosition() / (Screen.width * 2) * 1.5f;

            Vector3 currentTargetPosition = targetPosition;
            // Screen axes map crosswise onto the plane: vertical pointer motion moves along
            // negative local x, horizontal motion along z.
            targetPosition = new Vector3(Mathf.Clamp(currentTargetPosition.x - deltaPosition.y, leftBottomCorner.x, topRightCorner.x), 0, Mathf.Clamp(currentTargetPosition.z + deltaPosition.x, leftBottomCorner.z, topRightCorner.z));




            overridePosition = false;

            // The ray starts 0.1 units below the plug along its up axis and points up.
            Ray ray = new Ray(transform.position - (transform.up * 0.1f), transform.up);

            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, 1 << 13))
            {
                // The highlight only changes when a different socket is hit. The previous socket
                // gets its stored colour back, and the new socket's colour is stored and then
                // doubled.
                if (connector != hit.transform)
                {
                    if (connector != null)
                    {
                        connector.GetComponent<MeshRenderer>().material.color = originalColor;
                    }

                    originalColor = hit.transform.GetComponent<MeshRenderer>().material.color;
                    hit.transform.GetComponent<MeshRenderer>().material.color = originalColor * 2;

                    connector = hit.transform;
                }

                overridePosition = true;
            }

            // When nothing is hit, the highlighted socket is restored and forgotten, so a release
            // here falls back to lastConnector.
            if(!overridePosition && connector != null)
            {
                connector.GetComponent<MeshRenderer>().material.color = originalColor;
                connector = null;
            }

        }

        if (stuck) return;

        // After a release the plug homes in on its socket with a small +x world offset. Otherwise
        // it eases towards the dragged target at 12 per second.
        if (movingToEnd)
        {

            transform.position += (connector.position + (Vector3.right * 0.02f) - transform.position) * Mathf.Min(1, Time.deltaTime * 12f);

        }
        else
        {
            transform.localPosition += (targetPosition - transform.localPosition) * Time.deltaTime * 12f;
        }

        // The tip bend eases towards -90 over a socket, 90 while dragged elsewhere, and 0 when
        // idle, at rate 7 per second capped at 1.
        if (overridePosition)
        {
            bendRotation += (-90 - bendRotation) * Mathf.Min(1, Time.deltaTime * 7f);

        }
        else if (IsInteracting)
        {
            bendRotation += (90 - bendRotation) * Mathf.Min(1, Time.deltaTime * 7f);

        }
        else
        {
            bendRotation += (0 - bendRotation) * Mathf.Min(1, Time.deltaTime * 7f);
        }

        bend.localEulerAngles = new Vector3(0, 0, bendRotation);

        // Only the pitch (x Euler angle) of the look rotation between the controllers' first
        // children is kept. Adding 90 and using it as a yaw turns each controller about y, with
        // the sign chosen by which side of z = 0 the plug is on.
        Vector3 vector = jointController1.GetChild(0).position - jointController2.GetChild(0).position;

        Quaternion toQuaternion = Quaternion.LookRotation(vector, Vector3.up);

        Vector3 eulerRotation = toQuaternion.eulerAngles;

        if (transform.localPosition.z < 0)
        {
            eulerRotation = new Vector3(0, eulerRotation.x + 90, 0);
        }
        else
        {
            eulerRotation = new Vector3(0, -(eulerRotation.x + 90), 0);
        }

        jointController2.localEulerAngles = eulerRotation;


        // The reversed vector drives the other controller, offset by 180 so it faces back along
        // the cable.
        toQuaternion = Quaternion.LookRotation(-vector, Vector3.up);

        eulerRotation = toQuaternion.eulerAngles;

        if (transform.localPosition.z > 0)
        {
            eulerRotation = new Vector3(0, 180 + (eulerRotation.x + 90), 0);
        }
        else
        {
            eulerRotation = new Vector3(0, 180 - (eulerRotation.x + 90), 0);
        }

        jointController1.localEulerAngles = eulerRotation;
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        Debug.Log(connector);

        // A release over a socket moves the plug there and completes only if it is targetSocket.
        // The highlight is cleared and that socket becomes the fallback.
        if (overridePosition)
        {

            if (connector == targetSocket)
            {
                CompleteInteractable(true, this);
            }

            movingToEnd = true;

            connector.GetComponent<MeshRenderer>().material.color = originalColor;

            lastConnector = connector;
        }
        else
        {
            // A release over nothing sends the plug back to its last socket, and overridePosition
            // makes it bend as if connected.
            connector = lastConnector;

            movingToEnd = true;
            overridePosition = true;

        }


    }

}
