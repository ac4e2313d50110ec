/*
 * Completes the interactable while its CameraNode is selected and marks it not finished when the
 * node is deselected, by listening to the node's onNodeSelected. The node comes from the
 * serialized field or, if that is empty, from the same GameObject.
 */
using UnityEngine;

public class ZoomDetectorInteractable : InteractableBase
{
	[SerializeField] private CameraNode node;
	
	protected override void Start()
	{
		base.Start();
		
		if (node == null)
		{
			node = GetComponent<CameraNode>();
		}

		if (node != null)
		{
			node.onNodeSelected += CameraNodeSelected;
		}
	}

	private void CameraNodeSelected(bool isSelected, CameraNode node)
	{
		CompleteInteractable(isSelected, this);
	}

	public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
	{
		base.CompleteInteractable(isFinished, interactable);
	}
}
