/*
 * Shows the harvey object beside the rose and grants an achievement when one camera view is seen.
 * ActivateHarvey shifts the rose and subscribes to view changes. CheckHarveyView hides the object
 * shortly after the player leaves that view.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RoseOldPuzzle : MonoBehaviour
{
	[SerializeField]
	private Camera2DView view;

	[SerializeField]
	private Transform rose;

	[SerializeField]
	private GameObject harvey;

	private Vector3 startPosRose;

	private bool harveyViewed;

	/// <summary>
	/// Prevents a second subscription. Together with harveyViewed, it makes ActivateHarvey do
	/// nothing once the view has been seen.
	/// </summary>
	private bool activated;

	private void Start()
	{
		startPosRose = rose.transform.localPosition;
	}

	public void ActivateHarvey()
	{
		if (!harveyViewed && !activated)
		{
			activated = true;
			CameraManager2D.instance.onViewChanged += CheckHarveyView;
			rose.transform.DOLocalMoveX(9.343f, 0.1f);
			harvey.SetActive(value: true);
		}
	}

	public void DeactivateHarvey()
	{
		if (activated)
		{
			activated = false;
			rose.transform.DOLocalMove(startPosRose, 0.1f);
			CameraManager2D.instance.onViewChanged -= CheckHarveyView;
			harvey.SetActive(value: false);
		}
	}

	private void CheckHarveyView(Camera2DView myView)
	{
		// Every entry into the view grants the achievement. Leaving it after a visit schedules the
		// hide and unsubscribes.
		if (myView == view)
		{
			harveyViewed = true;
			if (AchievementManager.instance != null)
			{
				AchievementManager.instance.Level22DAchievement6();
			}
		}
		else if (harveyViewed && myView != view)
		{
			StartCoroutine(DelayTurnOffCrow());
			CameraManager2D.instance.onViewChanged -= CheckHarveyView;
		}
	}

	private IEnumerator DelayTurnOffCrow()
	{
		yield return new WaitForSeconds(0.3f);
		rose.transform.DOLocalMove(startPosRose, 0.1f);
		harvey.SetActive(value: false);
	}
}
