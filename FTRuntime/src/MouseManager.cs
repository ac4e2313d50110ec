/*
 * Runs a multi-step puzzle in which small mice run along a baseboard across several 2D camera
 * views and then, once a key is picked up, a single stationary mouse moves to another view each
 * time it is clicked. Start registers four step loaders, and Initialize replays every loader below
 * CurrentPuzzleStep to rebuild a saved state. During live play, Activate, InteractableCompleted
 * and TurnOffStationaryMouse reach the same states and set CurrentPuzzleStep. CheckMouseView,
 * subscribed to the camera manager's view-change event, restarts the running mouse for the view
 * just entered until HasPickedUpKey is set; after that it places the stationary mouse. The flags
 * skipOnce and clickedMouseThisView carry state between these handlers across view changes.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MouseManager : PuzzleBase
{
	/// <summary>
	/// Local start positions of the entries in mouses, recorded when step 1 loads; CheckMouseView
	/// resets mouses[i] to startPositions[i] when views[i] is entered, so views, mouses and this
	/// list must line up by index.
	/// </summary>
	private List<Vector3> startPositions = new List<Vector3>();

	[SerializeField] private List<Camera2DView> views;
	[SerializeField] private List<GameObject> mouses;
	[SerializeField] private Transform plint;
	[SerializeField] private Transform mouseZoomed;
	[SerializeField] private GameObject stationaryMouse;
	[SerializeField] private ChangeCameraView2D plintViewer;
	[SerializeField] private Sprite sittingMouseSprite;
	[SerializeField] private SimpleAudioEvent squeek;
	[SerializeField] private List<Camera2DView> stationaryViews;
	/// <summary>
	/// Index into both stationaryViews and mousePositions for the view where the stationary mouse
	/// appears next; it starts at 1 and ClickedMouse cycles it 2, 3, 0, 1.
	/// </summary>
	private int stationaryIndex = 1;
	private bool isActive;
	[SerializeField] private Transform bigPlint;
	/// <summary>
	/// Counts presses of the baseboard button: the first press (0) only pulls the zoomed mouse
	/// back, and every later press slides the baseboard open.
	/// </summary>
	private int index = 0;
	public bool HasPickedUpKey = false;
	/// <summary>
	/// Set by ClickedMouse and cleared on every view change after the key is taken, so the
	/// stationary mouse reacts at most once per visit to a view.
	/// </summary>
	private bool clickedMouseThisView = false;
	private Vector3 startPosMouse;
	[SerializeField] private List<Vector3> mousePositions;
	[SerializeField] private SimpleAudioEvent baseBoard;
	[SerializeField] private Camera2DView plintZoomedView;
	[SerializeField] private Transform hintMouseZoomed;
	private Vector3 startPosHintMouse;
	public bool skipOnce;
	private int clickAmount = 0;
	private int countPlintviews = 0; // checks in the beginning how many cameraviews have passed the plint

	public override void Initialize()
	{
		base.Initialize();

		// Loaders run in order from index 0; for example, CurrentPuzzleStep 3 runs LoadStep1,
		// LoadStep2 and LoadStep3, and each loader assumes the earlier ones have already run.
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i].Invoke();
		}
	}

	private void LoadStep1()
	{
		plintViewer.enabled = true;
		plint.GetComponent<ButtonInteractable>().enabled = true;
		plint.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

		// The chase handler is only subscribed when the save is still before step 3.
		if (CurrentPuzzleStep < 3)
		{
			CameraManager2D.instance.onViewChanged += CheckMouseView;
		}

		foreach (GameObject mouse in mouses)
		{
			startPositions.Add(mouse.transform.localPosition);
			mouse.SetActive(true);
		}
	}
	private void LoadStep2()
	{
		// Baseboard verschuift
		baseBoard.Play(plint.GetComponent<AudioSource>());
		mouseZoomed.GetComponentInChildren<Animator>().enabled = true;
		// Replays the second button press without the squeak and also disables the button so it
		// cannot be pressed again.
		plint.GetComponent<ButtonInteractable>().enabled = false;
		mouseZoomed.transform.DOLocalMoveX(20, 5f);
		plint.transform.DOLocalMove(new Vector3(5.73f, -7.06f, 0), .5f).SetEase(Ease.OutBounce);
	}
	private void LoadStep3()
	{
		plintViewer.enabled = false;
		foreach (GameObject mouse in mouses)
		{
			mouse.SetActive(false);
		}
		stationaryMouse.SetActive(true);
		HasPickedUpKey = true;
		stationaryMouse.GetComponent<ButtonInteractable>().onInteractableComplete += ClickedMouse;
		// Restoring the pickup also disables and hides interactables[0], which the live pickup
		// path in InteractableCompleted leaves alone.
		interactables[0].enabled = false;
		interactables[0].GetComponent<SpriteRenderer>().enabled = false;
	}
	private void LoadStep4()
	{
		stationaryMouse.SetActive(false);
	}

	protected override void Start()
	{
		puzzleStepMethods = new List<Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		puzzleStepMethods.Add(LoadStep4);

		startPosHintMouse = hintMouseZoomed.transform.localPosition;

		base.Start();
		startPosMouse = stationaryMouse.transform.localPosition;
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);

		// On the first press, the zoomed mouse is pulled back to x 0, mouses[0] is hidden, and
		// skipOnce is armed so that the next chase view entered does not restart a mouse. Later
		// presses play the sounds, send the zoomed mouse to x 20 over 5 s, bounce the baseboard
		// open and set step 2.
		if (interactable is ButtonInteractable)
		{
			Debug.Log(index);
			if (index == 0)
			{
				CameraManager2D.instance.onViewChanged += CheckMouseZoomedView;
				skipOnce = true;
				mouseZoomed.transform.DOLocalMoveX(0, 0.5f);
				index++;
				mouses[0].SetActive(false);
			}
			else
			{
				CameraManager2D.instance.onViewChanged -= CheckMouseZoomedView;
				squeek.Play(mouseZoomed.GetComponent<AudioSource>());
				baseBoard.Play(plint.GetComponent<AudioSource>());
				mouseZoomed.GetComponentInChildren<Animator>().enabled = true;
				interactable.enabled = false;
				mouseZoomed.transform.DOLocalMoveX(20, 5f);
				plint.transform.DOLocalMove(new Vector3(5.73f, -7.06f, 0), .5f).SetEase(Ease.OutBounce);
				CurrentPuzzleStep = 2;
			}


		}
		// Picking up the key switches to stationary-mouse mode; from then on CheckMouseView takes
		// its else branch.
		if (interactable is PickUpInteractable)
		{
			CurrentPuzzleStep = 3;
			plintViewer.enabled = false;
			foreach (GameObject mouse in mouses)
			{
				mouse.SetActive(false);
			}
			stationaryMouse.SetActive(true);
			HasPickedUpKey = true;
			stationaryMouse.GetComponent<ButtonInteractable>().onInteractableComplete += ClickedMouse;
		}

	}

	public void ClickedMouse(bool clicked, InteractableBase mouse = null)
	{
		// klop op stilstaande achterhoofd als stilstaande muis nog mag klikken en springen
		if (!clickedMouseThisView)
		{
			clickAmount++;
			// clickAmount only counts clicks that got a reaction, and the == check fires the
			// achievement on the tenth such click only.
			if (clickAmount == 10)
			{
				if (AchievementManager.instance != null)
					AchievementManager.instance.Level22DAchievement5();
			}

			squeek.Play(stationaryMouse.GetComponent<AudioSource>());
			clickedMouseThisView = true;
			stationaryMouse.transform.DOLocalMove(stationaryMouse.transform.localPosition - new Vector3(4.2f, 0.3f, 0), 3f);
			// Moves the target view on with wraparound, for example 3 becomes (3 + 1) % 4 = 0.
			stationaryIndex = (stationaryIndex + 1) % 4;
			stationaryMouse.GetComponentInChildren<Animator>().enabled = true;
		}

	}

	public void Activate()
	{
		// Live counterpart of LoadStep1; unlike LoadStep1, it also sets step 1 and always
		// subscribes CheckMouseView.
		CurrentPuzzleStep = 1;
		plintViewer.enabled = true;
		plint.GetComponent<ButtonInteractable>().enabled = true;
		plint.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

		CameraManager2D.instance.onViewChanged += CheckMouseView;

		foreach (GameObject mouse in mouses)
		{
			startPositions.Add(mouse.transform.localPosition);
			mouse.SetActive(true);
		}
	}

	private void CheckMouseZoomedView(Camera2DView mouseView)
	{
		// Subscribed between the first and second button press; entering the zoomed baseboard view
		// keeps mouses[0] hidden and re-arms skipOnce.
		if (plintZoomedView == mouseView)
		{
			mouses[0].SetActive(false);
			skipOnce = true;

		}
	}

	private void MovePlint()
	{
		// Jumps to its own position with a power of 0.01 over 0.15 s, so the baseboard gives a
		// single small bump in place.
		bigPlint.DOLocalJump(bigPlint.localPosition, 0.01f, 1, 0.15f);
	}

	private void CheckMouseView(Camera2DView mouseView)
	{
		if (!HasPickedUpKey)
		{
			// Views that are not in views are ignored; the matching index selects the mouse to
			// restart.
			if (views.IndexOf(mouseView) != -1)
			{
				if (skipOnce)
				{
					skipOnce = false;
				}
				else
				{
					mouses[0].SetActive(true);
					int i = views.IndexOf(mouseView);
					// Any unfinished tween from an earlier visit is killed before the position is
					// reset, so it cannot keep moving the mouse.
					DOTween.Kill(mouses[i].transform);
					mouses[i].transform.localPosition = startPositions[i];
					squeek.Play(mouses[i].GetComponent<AudioSource>());
					if (views[0] == mouseView)
					{
						countPlintviews++;
					}
					{
						switch (i)

						{
							case 0:
								// On the first visit to views[0], the mouse runs to (6.242,
								// -8.132) over 4 s. From the second visit on, it starts 1 unit to
								// the right, covers that unit in 1 s and then bumps bigPlint.
								if (countPlintviews > 1)
								{
									mouses[0].transform.localPosition = new Vector3(7.242f, -8.132f, 0.0f);
									mouses[0].transform.DOLocalMove(new Vector3(6.242f, -8.132f, 0.0f), 1f).SetEase(Ease.Linear).OnComplete(MovePlint);

								}
								else
									mouses[i].transform.DOLocalMove(new Vector3(6.242f, -8.132f, 0.0f), 4f).SetEase(Ease.Linear);
								break;
							case 1:
								mouses[i].transform.DOLocalMoveX(14f, 2.5f).SetEase(Ease.Linear);
								break;
							case 2:
								mouses[i].transform.DOLocalMoveX(3.5f, 2.5f).SetEase(Ease.Linear);
								break;
							case 3:
								mouses[i].transform.DOLocalMoveX(12f, 2.5f).SetEase(Ease.Linear);
								break;
							default:
								break;
						}
					}
				}

			}

		}
		else
		{
			// The mouse is only moved when the view entered is the one selected by
			// stationaryIndex. It is reparented under that view's first child without keeping its
			// world position, placed at mousePositions[stationaryIndex], reset to its animation's
			// start with the Animator disabled, and shown as sitting.
			if (stationaryViews.IndexOf(mouseView) == stationaryIndex)
			{
				DOTween.Kill(stationaryMouse.transform);

				stationaryMouse.transform.SetParent(mouseView.transform.GetChild(0), false);
				stationaryMouse.transform.localPosition = mousePositions[stationaryIndex];
				stationaryMouse.GetComponentInChildren<Animator>().Play("StationaryMouse", 0);
				stationaryMouse.GetComponentInChildren<Animator>().enabled = false;
				stationaryMouse.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = sittingMouseSprite;
			}
			// Any view change after the key is taken lets ClickedMouse react again.
			clickedMouseThisView = false;
		}
	}
	public void TurnOffStationaryMouse()
	{
		// LoadStep4 replays this hiding when a save at step 4 is restored.
		CurrentPuzzleStep = 4;
		stationaryMouse.SetActive(false);
	}
}
