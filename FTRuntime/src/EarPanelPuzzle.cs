/*
 * Runs a five-step puzzle whose progress is held in CurrentPuzzleStep. Placing the hook sets step
 * 1 and the lever's ActivateSliders sets step 2. Sliders matching solution1 call ShowCode for step
 * 3. Sliders matching solution2, once GemReady has been called, call ShowGem for step 4, and
 * picking the gem sets step 5. On load, Initialize replays the LoadStep methods below the saved
 * step to rebuild the scene. A token id of 1 swaps in the alternate code sprite and both alternate
 * solutions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EarPanelPuzzle : PuzzleBase
{
	[SerializeField]
	private Transform ear;

	[SerializeField]
	private GameObject code;

	[SerializeField]
	private Transform ear2;

	[SerializeField]
	private GameObject bee;

	[SerializeField]
	private EarLeverRotateInteractable lever;

	[SerializeField]
	private Transform earBox;

	[SerializeField]
	private Transform sliderPanel;

	[SerializeField]
	private CameraNode zoomedOut;

	[SerializeField]
	private CameraNode sliderNode;

	[SerializeField]
	private Transform rotatePanel;

	private int[] solution1 = new int[3] { 1, 4, 2 };

	private int[] solution2 = new int[3] { 2, 0, 4 };

    private int[] currentIndexes = new int[3] { 4, 4, 4 };

	[SerializeField]
	private GameObject lyingEarShadow;

	[SerializeField]
	private GameObject diamondPanelNode;

	private bool earBoxMoved;

	private bool earBoxOpened;

	private bool readyGem;

	private bool activatedBee;

	[SerializeField]
	SimpleAudioEvent boxEvent;

	[SerializeField]
	SimpleAudioEvent gemReveal;

	AudioSource myAudio;

	/// <summary>
	/// Stays 0 when no GameTokenManager exists, which keeps the default solutions.
	/// </summary>
	int idVersion;

	[SerializeField]
	SpriteRenderer codeRenderer;

	[SerializeField]
	Sprite altCode;

	int[] solution1Alt = new int[] { 0, 3, 3 };
    int[] solution2Alt = new int[]{ 0, 1, 4 };

	protected override void Start()
	{
		myAudio = GetComponent<AudioSource>();
		base.Start();

        if(GameTokenManager.instance != null)
			idVersion = GameTokenManager.instance.id;

        if(idVersion == 1)
        {
            codeRenderer.sprite = altCode;
			solution1 = solution1Alt;
            solution2 = solution2Alt;
		}

		// List order must match the step numbers, because Initialize invokes entries by index.
		puzzleStepMethods = new List<System.Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		puzzleStepMethods.Add(LoadStep4);
		puzzleStepMethods.Add(LoadStep5);
	}

	/// <summary>
	/// Load the correct puzzle state, from the current step to has been found.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// Replays every step below the saved one; a saved step 3 runs LoadStep1, LoadStep2 and
		// LoadStep3.
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i].Invoke();
		}
	}

	/// <summary>
	/// Led under hook to light up.
	/// </summary>
	private void LoadStep1()
	{
		interactables[2].GetComponent<MeshRenderer>().enabled = true;
		// The place is handed to the lever only at exactly step 1, because later steps no longer
		// need the ear pickup.
		if (CurrentPuzzleStep == 1)
		{
			lever.Placed(true, interactables[2]);
		}

	}

	/// <summary>
	/// Ear popped out.
	/// </summary>
	private void LoadStep2()
	{
		StainedGlassPuzzle.instance.LightDoor(2);
		// The bee starts only below step 3, since BeeDone moves the puzzle to step 3.
		if (CurrentPuzzleStep < 3)
		{
			bee.gameObject.SetActive(true);
			bee.GetComponent<Animator>().enabled = true;
			Invoke("PlayBeeAnim", 1);
			activatedBee = true;
		}

		lyingEarShadow.gameObject.SetActive(false);
		ear.gameObject.SetActive(false);
		ear2.gameObject.SetActive(false);

		sliderPanel.transform.DORotate(new Vector3(0, 0, -180), 0.8f);
	}

	/// <summary>
	/// Panel is open with code message.
	/// </summary>
	private void LoadStep3()
	{
		// The sliders are set to solution1 only when the load stops here; LoadStep4 sets them to
		// solution2 otherwise.
		if (CurrentPuzzleStep < 4)
		{
			((IndexSliderInteractable)interactables[3]).SetIndex(solution1[0]);
			((IndexSliderInteractable)interactables[4]).SetIndex(solution1[1]);
			((IndexSliderInteractable)interactables[5]).SetIndex(solution1[2]);

			// Copies the values, so writes to currentIndexes leave solution1 unchanged.
			currentIndexes = new int[3] { solution1[0], solution1[1], solution1[2] };
		}
		earBoxMoved = true;
		rotatePanel.transform.DORotate(new Vector3(0, 0, -120), 1.6f).SetEase(Ease.OutBounce);
		diamondPanelNode.SetActive(true);
	}

	/// <summary>
	/// Panel is opened and gem key is available.
	/// </summary>
	private void LoadStep4()
	{
		((IndexSliderInteractable)interactables[3]).SetIndex(solution2[0]);
		((IndexSliderInteractable)interactables[4]).SetIndex(solution2[1]);
		((IndexSliderInteractable)interactables[5]).SetIndex(solution2[2]);

		earBoxOpened = true;
		interactables[1].gameObject.SetActive(true);
		interactables[1].enabled = true;
		// Picking the gem advances the puzzle to step 5.
		interactables[1].onInteractableComplete += GemPicked;
		rotatePanel.transform.DORotate(new Vector3(0, 0, -240), 1.6f).SetEase(Ease.OutBounce);
	}

	/// <summary>
	/// Puzzle and scene completed.
	/// </summary>
	private void LoadStep5()
	{
		interactables[1].enabled = false;
		interactables[1].GetComponent<MeshRenderer>().enabled = false;
		interactables[1].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
	}

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

		// Any PlaceInteractable completion sets step 1.
		if (interactable is PlaceInteractable)
		{
			CurrentPuzzleStep = 1;
		}

        if (interactable is IndexSliderInteractable)
        {
			// The sliders sit at positions 3 to 5 of interactables, so the slider at position 4
			// writes currentIndexes[1].
			int interactionIndex = interactables.IndexOf(interactable) - 3;

            currentIndexes[interactionIndex] = ((IndexSliderInteractable)interactable).CurrentIndex;

            int correct = 0;
            for (int i = 0; i < solution1.Length; i++)
            {
				if (currentIndexes[i] == solution1[i])
				{
					correct++;
				}
			}

            // earBoxMoved limits the code reveal to the first match.
            if(correct == 3 && !earBoxMoved)
            {
                ShowCode();
            }

			correct = 0;
			for (int i = 0; i < solution2.Length; i++)
			{
				if (currentIndexes[i] == solution2[i])
				{
					correct++;
				}
			}

			// The gem opens only after GemReady, and only once.
			if (correct == 3 && !earBoxOpened && readyGem)
			{
				ShowGem();
			}
		}
	}
    #region public methods

    /// <summary>
    /// Activate sliders.
    /// </summary>
    public void ActivateSliders()
    {
        StainedGlassPuzzle.instance.LightDoor(2);
        FindObjectOfType<PeekholeUnlockPuzzle>().Peekhole3Unlocked();

        if (AchievementManager.instance != null)
            AchievementManager.instance.Level23DAchievement1();

        CurrentPuzzleStep = 2;
        bee.gameObject.SetActive(true);
        bee.GetComponent<Animator>().enabled = true;
        Invoke("PlayBeeAnim", 1);
        activatedBee = true;
        // Plays on the object's second AudioSource, which the other box and gem sounds also use.
        boxEvent.Play(GetComponents<AudioSource>()[1], 0);

        sliderPanel.transform.DORotate(new Vector3(0, 0, -180), 0.8f);

    }

    void PlayBeeAnim()
    {
		bee.GetComponent<BeeAnimations>().PlaySecondBeeAnimation();
	}

    /// <summary>
    /// Moves ear box away.
    /// </summary>
    IEnumerator MoveEarBox()
    {
        CameraManager3D.instance.SetCameraNode(zoomedOut, false, false, false);

        while (earBox.transform.localPosition.y < 0.2947f)
        {
            earBox.transform.localPosition += Vector3.up * Time.deltaTime / 8;
            yield return null;
        }
    }

    /// <summary>
    /// Show code on panel.
    /// </summary>
    public void ShowCode()
    {
        CurrentPuzzleStep = 3;
        CorruptedSoulAnims.instance.StandInCorner();

        earBoxMoved = true;
		rotatePanel.transform.DORotate(new Vector3(0, 0, -120), 2).SetEase(Ease.OutBounce);
		diamondPanelNode.SetActive(true);
        boxEvent.Play(GetComponents<AudioSource>()[1], 0);
    }

    /// <summary>
    /// Open code panels, door and gem.
    /// </summary>
    public void ShowGem()
    {
        CurrentPuzzleStep = 4;


		earBoxOpened = true;
		// Unlike LoadStep4, this enables the gem component but does not activate its GameObject.
		interactables[1].enabled = true;
		interactables[1].onInteractableComplete += GemPicked;
		rotatePanel.transform.DORotate(new Vector3(0, 0, -240), 2).SetEase(Ease.OutBounce);
		boxEvent.Play(GetComponents<AudioSource>()[1], 0);

        // The gem reveal sound follows the box sound 0.5 s later.
        StartCoroutine(WaitSlightly());
    }

	IEnumerator WaitSlightly()
	{
		yield return new WaitForSeconds(0.5f);
		gemReveal.Play(GetComponents<AudioSource>()[1], 0);
	}

    /// <summary>
    /// Gem has been picked up.
    /// </summary>
    private void GemPicked(bool picked, InteractableBase gem)
    {
        CurrentPuzzleStep = 5;
    }

    /// <summary>
    /// Bee animation is complete.
    /// </summary>
    public void BeeDone()
    {
        CurrentPuzzleStep = 3;
    }
    

    public void GemReady()
    {
        readyGem = true;
    }

	#endregion public methods
}
