/*
 * Runs a six-step puzzle around a rose figure and can rebuild its state from a saved step. Start
 * registers one load method per step, and Initialize replays the ones below CurrentPuzzleStep.
 * InteractableCompleted handles live clicks and sets the step itself. DoorDone, ActivateSecond and
 * SpoonDone let other scene objects set it instead. The crow methods run a separate event tied to
 * one camera view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RoseMaskPuzzle : PuzzleBase
{
	[SerializeField]
	private SpriteRenderer WhiteFlash;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private GameObject spoon;

	[SerializeField]
	private List<ChangeCameraView2D> views;

	[SerializeField]
	private GameObject otherCode;

	[SerializeField]
	private SpriteRenderer head;

	[SerializeField]
	private Sprite noBlink;

	[SerializeField]
	private Sprite blink;

	[SerializeField]
	private global::I2.Loc.LocalizedString textMe;

	[SerializeField]
	private global::I2.Loc.LocalizedString textWho;

	/// <summary>
	/// Handle of the running BlinkRose coroutine. Null means no blink is in progress, which lets
	/// InteractableCompleted avoid starting overlapping blinks.
	/// </summary>
	private Coroutine Blink;

	/// <summary>
	/// Set once the second interactable has started the animation, either live or when step 4 or 5
	/// is replayed, so the button cannot start it twice.
	/// </summary>
	private bool animated;

	[SerializeField]
	private SpriteRenderer codeRenderer;

	[SerializeField]
	private SpriteRenderer codeRendererSmall;

	[SerializeField]
	private Sprite altCode;

	[SerializeField]
	private AudioEvent bloodEvent;

	private AudioSource myAudio;

	[SerializeField]
	private Camera2DView view;

	[SerializeField]
	private Transform rose;

	private Vector3 startPosRose;

	[SerializeField]
	private GameObject crow;

	/// <summary>
	/// Read from GameTokenManager in Start. A value of 1 swaps both code renderers to altCode, and
	/// it stays 0 when no manager exists.
	/// </summary>
	private int idVersion;

	private bool maskPlaced;

	private bool animationDone;

	private bool roseTalked;

	private bool roseTalkedMask;

	private bool crowViewed;

	public override void Initialize()
	{
		base.Initialize();
		// Replays the earlier steps to restore state: with CurrentPuzzleStep at 4, this runs
		// LoadStep1, LoadStep2, LoadStep3 and LoadStep4 in that order. It relies on the list built
		// in Start, and this class only ever sets the step to 1, 2, 3, 4 or 6.
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i]();
		}
	}

	protected override void Start()
	{
		// The list order defines the step numbers, so index i holds the method for step i + 1.
		base.puzzleStepMethods = new List<Action>();
		base.puzzleStepMethods.Add(LoadStep1);
		base.puzzleStepMethods.Add(LoadStep2);
		base.puzzleStepMethods.Add(LoadStep3);
		base.puzzleStepMethods.Add(LoadStep4);
		base.puzzleStepMethods.Add(LoadStep5);
		base.puzzleStepMethods.Add(LoadStep6);
		if (GameTokenManager.instance != null)
		{
			idVersion = GameTokenManager.instance.id;
		}
		if (idVersion == 1)
		{
			codeRenderer.sprite = altCode;
			codeRendererSmall.sprite = altCode;
		}
		base.Start();
		myAudio = GetComponent<AudioSource>();
		// Saved so DeactivateCrow and DelayTurnOffCrow can move the rose back after ActivateCrow
		// shifts it.
		startPosRose = rose.localPosition;
	}

	private void LoadStep1()
	{
		PlaceInteractable placeInteractable = (PlaceInteractable)interactables[0];
		foreach (Renderer item in placeInteractable.RenderersToEnable)
		{
			item.enabled = true;
		}
		interactables[0].enabled = false;
		interactables[2].enabled = false;
		maskPlaced = true;
		UnityEngine.Object.FindObjectOfType<ClockTimePuzzle>().WindDone();
		// This is true only when the saved step is exactly 1. At step 2 or higher, the replay
		// skips the door activation, snow fade and colour changes.
		if (CurrentPuzzleStep < 2)
		{
			DoorInsidePuzzle.instance.Activate();
			UnityEngine.Object.FindObjectOfType<SnowEffectBehaviour>().GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
			MoodEnhancer2D.instance.LerpSceneColor(Color.white, 1f);
			MoodEnhancer2D.instance.LerpVignette(new Color(0.85f, 0.85f, 0.85f), 1f);
		}
	}

	private void LoadStep2()
	{
	}

	private void LoadStep3()
	{
		// Does the same as ActivateSecond but leaves the step unchanged, so a restored save can
		// still press the second interactable.
		interactables[1].enabled = true;
		interactables[1].onInteractableComplete += InteractableCompleted;
	}

	private void LoadStep4()
	{
		otherCode.SetActive(true);
		animated = true;
		// At step 6 the animator is not restarted and only otherCode is shown. Below step 6 the
		// animation plays again and StopAnimator ends it after three seconds.
		if (CurrentPuzzleStep < 6)
		{
			animator.enabled = true;
			StartCoroutine(StopAnimator());
		}
	}

	private void LoadStep5()
	{
		otherCode.SetActive(true);
		if (CurrentPuzzleStep < 6)
		{
			animator.enabled = true;
			animated = true;
			StartCoroutine(StopAnimator());
		}
	}

	private void LoadStep6()
	{
	}

	private IEnumerator BlinkRose()
	{
		// Shows the blink sprite for half a second, then clears Blink so the next click can start
		// another blink.
		head.sprite = blink;
		yield return new WaitForSeconds(0.5f);
		head.sprite = noBlink;
		Blink = null;
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		// Clicking the rose (index 2) before the mask is placed and before the animation ends
		// shows the text only on the first click and blinks. It then returns, so none of the step
		// logic below runs.
		if (interactables.IndexOf(interactable) == 2 && !animationDone && !maskPlaced)
		{
			if (!roseTalked)
			{
				roseTalked = true;
				UISpaceText.instance.ShowText(textMe.ToString(), false);
			}
			if (Blink == null)
			{
				Blink = StartCoroutine(BlinkRose());
			}
			return;
		}
		// Placing the mask moves to step 1 and flashes white: WhiteFlash is enabled and its alpha
		// fades to zero over one second with an OutCirc ease.
		if (interactable is PlaceInteractable)
		{
			if (AchievementManager.instance != null)
			{
				AchievementManager.instance.Level12DAchievement1();
			}
			CurrentPuzzleStep = 1;
			maskPlaced = true;
			UnityEngine.Object.FindObjectOfType<HeaterPuzzle>().ActivateViews();
			SmokeEffectBehaviour.instance.Deactivate();
			DoorInsidePuzzle.instance.Activate();
			UnityEngine.Object.FindObjectOfType<SnowEffectBehaviour>().GetComponent<CanvasGroup>().DOFade(1f, 0.1f);
			UnityEngine.Object.FindObjectOfType<ClockTimePuzzle>().WindDone();
			WhiteFlash.enabled = true;
			WhiteFlash.DOFade(0f, 1f).SetEase(Ease.OutCirc);
			MoodEnhancer2D.instance.LerpSceneColor(Color.white, 1f);
			MoodEnhancer2D.instance.LerpVignette(new Color(0.85f, 0.85f, 0.85f), 1f);
		}
		// The second interactable triggers this only once, since animated blocks repeats and the
		// interactable is disabled at the end. It jumps straight to step 4, starts the spoon
		// puzzle and stops the animator after three seconds.
		if (interactables.IndexOf(interactable) == 1 && interactable is ButtonInteractable && !animated)
		{
			CurrentPuzzleStep = 4;
			bloodEvent.Play(myAudio, 0f);
			otherCode.SetActive(true);
			animator.enabled = true;
			animated = true;
			UnityEngine.Object.FindObjectOfType<SpoonPuzzle>().Activate();
			StartCoroutine(StopAnimator());
			interactable.enabled = false;
		}
	}

	public void ActivateCrow()
	{
		// CheckCrowView stays subscribed until the player has seen the crow view and then switched
		// to another view, or until DeactivateCrow removes it.
		CameraManager2D.instance.onViewChanged += CheckCrowView;
		rose.transform.DOLocalMoveX(0.6f, 0.1f);
		crow.SetActive(value: true);
	}

	public void DeactivateCrow()
	{
		rose.transform.DOLocalMove(startPosRose, 0.1f);
		CameraManager2D.instance.onViewChanged -= CheckCrowView;
		crow.SetActive(value: false);
	}

	private void CheckCrowView(Camera2DView myView)
	{
		// Grants the achievement every time the crow view is entered. Switching to another view
		// after at least one visit hides the crow after 0.3 seconds and unsubscribes.
		if (myView == view)
		{
			crowViewed = true;
			if (AchievementManager.instance != null)
			{
				AchievementManager.instance.Level12DAchievement5();
			}
		}
		else if (crowViewed && myView != view)
		{
			StartCoroutine(DelayTurnOffCrow());
			CameraManager2D.instance.onViewChanged -= CheckCrowView;
		}
	}

	private IEnumerator DelayTurnOffCrow()
	{
		yield return new WaitForSeconds(0.3f);
		rose.transform.DOLocalMove(startPosRose, 0.1f);
		crow.SetActive(value: false);
	}

	public void ActivateSecond()
	{
		CurrentPuzzleStep = 3;
		interactables[1].enabled = true;
		interactables[1].onInteractableComplete += InteractableCompleted;
	}

	private IEnumerator StopAnimator()
	{
		// Lets the animation run for three seconds, then freezes it and sets animationDone. After
		// that, rose clicks no longer show text or blink.
		yield return new WaitForSeconds(3f);
		animator.enabled = false;
		animationDone = true;
	}

	public void DoorDone()
	{
		// Only records the step, since LoadStep2 has nothing to restore.
		CurrentPuzzleStep = 2;
	}

	public void SpoonDone()
	{
		// Step 6 makes LoadStep4 and LoadStep5 skip restarting the animator on replay.
		CurrentPuzzleStep = 6;
	}
}
