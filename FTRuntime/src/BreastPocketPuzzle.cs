/*
 * On the first completed interaction, swaps the pocket sprite, shows the paper, turns on the
 * pocket's 2D camera-view switch and disables the interactable.
 */
using UnityEngine;

public class BreastPocketPuzzle : PuzzleBase
{
	private bool opened;
	[SerializeField] private SpriteRenderer pocket;
	[SerializeField] private Sprite newSprite;
	[SerializeField] private SpriteRenderer paper;

	protected override void Start()
	{
		base.Start();
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);

		// The opened flag makes any later completion do nothing.
		if (!opened)
		{
			opened = true;
			pocket.sprite = newSprite;
			paper.enabled = true;

			pocket.GetComponent<ChangeCameraView2D>().enabled = true;

			interactable.enabled = false;
		}
	}
}
