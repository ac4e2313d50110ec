/*
 * Copies whether its CameraNode is selected into IsSelected and MyCurrentState (1 selected, 0
 * not). On Initialize, it restores a saved selection by asking CameraManager3D to select the node
 * again.
 */
using UnityEngine;

public class ZoomInteractable : InteractableBase
{
	[SerializeField] private CameraNode myNode;
	private bool isSelected = false;

	[JSONParse]
	public bool IsSelected
	{
		get => isSelected;
		set
		{
			isSelected = value;
		}
	}

	protected override void Awake()
	{
        base.Awake();
    }

	public override void Initialize()
    {
        base.Initialize();

		if (IsSelected)
		{
			CameraManager3D.instance.SetCameraNode(myNode, true, false, true);
		}
	}

	protected override void Start()
    {
        base.Start();

		if (!myNode)
			myNode = GetComponent<CameraNode>();

		if (myNode)
		{
			myNode.onNodeSelected += MyNodeSelected;
		}
    }

	void MyNodeSelected(bool selected, CameraNode node)
	{
		IsSelected = selected;

		if (selected)
		{
			MyCurrentState = CurrentState.Active;
		}
		else
		{
			MyCurrentState = CurrentState.Inactive;
		}
	}

	public CameraNode GetCameraNode()
	{
		return myNode;
	}

	private void OnDestroy()
	{
		if (myNode)
		{
			// Unsubscribing stops the node from calling into a destroyed component.
			myNode.onNodeSelected -= MyNodeSelected;
		}
	}
}
