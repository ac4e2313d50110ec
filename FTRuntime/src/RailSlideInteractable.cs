/*
 * Moves an object along a graph of RailNodes while the player drags it. Each frame, a ray from the
 * screen centre, shifted by the input delta, hits a surface, and the hit's offset from the point
 * recorded at Interact picks a direction and a small step. The object moves only along the chosen
 * rail toward a free target node, stays locked to its current node on the other axes, and becomes
 * the target's occupant once within 20% of the rail length. On release, or on EnableMovement, a
 * coroutine snaps it to a node, and reaching finishNode completes the interactable.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class RailSlideInteractable : InteractableBase
{
	public float SnapSpeed;
	public LayerMask RayCastLayerMask;

	private Camera mainCamera;
	private bool isFinalizingMove;

	public RailNode finishNode;

	public RailNode currentRailNode;

	private RailNode.ConnectedRailNodeSettings targetNodeSettings;
	private bool lookForNextTargetNode;
	private Vector3Int currentMoveDirection;
	private bool canMove;
	private Vector3 raycastZeroPosition;
	private Vector3 targetPosition;

	private float lastCurrentNodeDistance;
	private float lastTargetNodeDistance;

	protected override void Start()
	{
		base.Start();
		mainCamera = Camera.main;

		// canMove starts false, so the object stays unclickable and skips Update until
		// EnableMovement turns it on.
		if (canMove == false)
		{
			GetComponent<Collider>().enabled = false;
			enabled = false;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (canMove == false)
		{
			return;
		}

		// If the object is currently following the player's input
		if (isFinalizingMove == false && IsInteracting)
		{
			if (InputProcessor.instance)
			{
				Vector2 moveDelta = InputProcessor.instance.GetDeltaPosition();

				// Each axis of the pointer delta is limited to ±20 pixels before it shifts the ray
				// away from screen centre.
				if (Mathf.Abs(moveDelta.x) > 20f || Mathf.Abs(moveDelta.y) > 20f)
				{
					moveDelta.x = Mathf.Clamp(moveDelta.x, -20, 20);
					moveDelta.y = Mathf.Clamp(moveDelta.y, -20, 20);
				}

				Vector2 moveDirection = new Vector2(Screen.width / 2f + moveDelta.x, Screen.height / 2f + moveDelta.y);

				RaycastHit hit;
				if (Physics.Raycast(mainCamera.ScreenPointToRay(moveDirection), out hit, Mathf.Infinity, RayCastLayerMask))
				{
					// The offset from the reference hit point is capped at 0.1 units, which limits
					// how far the object can move in one frame.
					Vector3 tempHitpoint = Vector3.ClampMagnitude(hit.point - raycastZeroPosition, 0.1f);
					// Example: an offset of (0.08, 0.03, 0.02) normalizes to about (0.91, 0.34,
					// 0.23) and gives direction (1, 0, 0).
					Vector3Int moveDir = GetDirectionFromMoveDelta(tempHitpoint);

					// There should be no diagonal movement so reset the direction if diagonal movement is off
					if (lookForNextTargetNode || (moveDir != Vector3Int.zero && moveDir != currentMoveDirection))
					{
						RailNode.ConnectedRailNodeSettings connectedRailNodeSettings;

						// If we're changing directoins and found a node in the new direction.
						if (currentRailNode.OccupantCanMoveInDirection(moveDir) && currentRailNode.OccupantCanChangeDirection() && currentRailNode.TryGetNodeInDirection(moveDir, out connectedRailNodeSettings))
						{
							currentMoveDirection = moveDir;
							targetNodeSettings = connectedRailNodeSettings;
							lookForNextTargetNode = false;
						}
					}

					// The object moves only when a target node is chosen and nobody occupies it.
					if (currentRailNode.OccupantCanMoveInDirection(moveDir) && targetNodeSettings != null && targetNodeSettings.railNode && targetNodeSettings.railNode.currentOccupant == null)
					{
						// Only the axis of the current move direction takes the drag offset; the
						// other axes are zeroed.
						float posX = currentMoveDirection.x == 0 ? 0 : tempHitpoint.x;
						float posY = currentMoveDirection.y == 0 ? 0 : tempHitpoint.y;
						float posZ = currentMoveDirection.z == 0 ? 0 : tempHitpoint.z;

						Vector3 finalMoveDelta = new Vector3(posX, posY, posZ);
						Vector3 pos = transform.position;

						Vector3 finalPosition = currentRailNode.transform.position;

						Vector3 targetOffset = currentRailNode.NodeSettings.NodeTargetOffset;

						// Axes not being moved along are pinned to the current node position plus
						// its offset, which keeps the object on the rail.
						float finalPosX = currentMoveDirection.x != 0 ? pos.x + finalMoveDelta.x : finalPosition.x + targetOffset.x;
						float finalPosY = currentMoveDirection.y != 0 ? pos.y + finalMoveDelta.y : finalPosition.y + targetOffset.y;
						float finalPosZ = currentMoveDirection.z != 0 ? pos.z + finalMoveDelta.z : finalPosition.z + targetOffset.z;

						pos = new Vector3(finalPosX, finalPosY, finalPosZ);
						transform.position = pos;

						// Example: on a rail 5 units long, the target becomes the current node
						// once the object is within 1 unit of it.
						if (targetNodeSettings != null && targetNodeSettings.railNode != null && GetDistanceToNextNode() < targetNodeSettings.distanceToNode * 0.2f)
						{
							SetCurrentNode(targetNodeSettings.railNode, false);
						}
					}
				}
			}
		}
	}

	Vector3Int GetDirectionFromMoveDelta(Vector3 moveDelta)
	{
		Vector3 dir = moveDelta.normalized;
		// Y is dropped after rounding, so the drag only ever picks a horizontal direction.
		return new Vector3Int(Mathf.RoundToInt(dir.x), 0, Mathf.RoundToInt(dir.z));
	}

	public void EnableMovement(RailNode startNode, RailNode finishNode)
	{
		this.finishNode = finishNode;
		canMove = true;
		GetComponent<Collider>().enabled = true;
		enabled = true;
		// moveToNode true makes the object snap onto the start node straight away.
		SetCurrentNode(startNode, true);
	}

	public void DisableMovement()
	{
		canMove = false;
	}

	public void SetCurrentNode(RailNode node, bool moveToNode)
	{
		// Frees the previous node so it no longer blocks other sliders.
		if (currentRailNode != null)
		{
			currentRailNode.RemoveOccupant();
		}

		currentRailNode = node;
		currentRailNode.SetOccupant(this);
		// Makes the next drag frame pick a new target from the new node.
		lookForNextTargetNode = true;

		if (finishNode != null && node == finishNode)
		{
			if (moveToNode)
			{
				StartCoroutine(FinalizeMoveCoRoutine(node));
			}
			
			// Completion happens on reaching finishNode, whether by snapping or by dragging.
			CompleteInteractable(true, this);
		}
		else
		{
			if (moveToNode)
			{
				StartCoroutine(FinalizeMoveCoRoutine(node));
			}
		}
	}

	IEnumerator FinalizeMoveCoRoutine(RailNode targetNode)
	{
		isFinalizingMove = true;

		float startTime = Time.time;

		// A zero distance skips the loop, so the coroutine only updates node state.
		float journeyLength = Vector3.Distance(transform.position, targetNode.transform.position + targetNode.NodeSettings.NodeTargetOffset);
		float fracJourney = 0;

		Vector3 startPosition = transform.position;
		Vector3 targetPosition = (targetNode.transform.position + targetNode.NodeSettings.NodeTargetOffset);
		
		while (fracJourney < 1 && journeyLength > 0)
		{
			// Moves at a constant SnapSpeed units per second; for example, 2 units at SnapSpeed 4
			// take 0.5 s. Lerp clamps the last step, which may go past 1.
			float distCovered = (Time.time - startTime) * SnapSpeed;

			fracJourney = distCovered / journeyLength;

			transform.position = Vector3.Lerp(startPosition, targetPosition, fracJourney);
			yield return new WaitForEndOfFrame();
		}

		// A snap to a different node makes it the current node without starting another snap.
		if (targetNode != currentRailNode)
		{
			SetCurrentNode(targetNode, false);
		}

		// While this flag is set, Update ignores dragging, so input cannot fight the snap.
		isFinalizingMove = false;
	}

	float GetDistanceToNextNode()
	{
		if (targetNodeSettings != null && targetNodeSettings.railNode != null)
		{
			return Vector3.Distance(transform.position, (targetNodeSettings.railNode.transform.position + targetNodeSettings.railNode.NodeSettings.NodeTargetOffset));
		}

		// With no target node, infinity makes StopInteraction snap back to the current node.
		return Mathf.Infinity;
	}

	protected override void Interact(Vector2 position)
	{
		base.Interact(position);

		if (canMove == false)
		{
			return;
		}

		RaycastHit hit;
		// The world point under screen centre becomes the zero reference that later drag offsets
		// are measured from.
		if (Physics.Raycast(mainCamera.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f)), out hit, Mathf.Infinity, RayCastLayerMask))
		{
			raycastZeroPosition = hit.point;
		}
	}

	protected override void StopInteraction(Vector2 position)
	{
		base.StopInteraction(position);

		if (canMove == false || isFinalizingMove)
		{
			return;
		}

		float distanceToNextNode = GetDistanceToNextNode();

		if (targetNodeSettings != null)
		{
			// Distance travelled equals rail length minus distance remaining; for example, rail 4
			// with 1.5 remaining means 2.5 travelled, so it snaps forward.
			float distanceToLastNode = (targetNodeSettings.distanceToNode - distanceToNextNode);

			// If the distance to the next node is less than the distance travelled from the last node.
			if (distanceToNextNode < distanceToLastNode)
			{
				StartCoroutine(FinalizeMoveCoRoutine(targetNodeSettings.railNode));
			}
			else
			{
				StartCoroutine(FinalizeMoveCoRoutine(currentRailNode));
				// Snapping back drops the target and direction, so the next drag picks them again.
				targetNodeSettings = null;
				currentMoveDirection = Vector3Int.zero;
			}
		}
		else
		{
			StartCoroutine(FinalizeMoveCoRoutine(currentRailNode));
			targetNodeSettings = null;
			currentMoveDirection = Vector3Int.zero;
		}
	}
}
