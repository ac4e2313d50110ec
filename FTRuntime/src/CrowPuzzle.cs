/*
 * Runs a staged puzzle in which completed interactables move crow and tree reveal objects through
 * two stages. Start registers four step loaders before base.Start, and Initialize replays them up
 * to CurrentPuzzleStep, so a restored step rebuilds the state that InteractableCompleted builds
 * live. The first completion of interactable 0 plays a single screech and notifies RoseMaskPuzzle.
 * After Activate, further completions move count from 0 to 1 to 2. Crow reveal objects change only
 * when idVersion is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CrowPuzzle : PuzzleBase
{
	[SerializeField] private GameObject firstCrowReveal;
	[SerializeField] private GameObject secondCrowReveal;

	[SerializeField] private GameObject firstCrowRevealSmall;
	[SerializeField] private GameObject secondCrowRevealSmall;

	[SerializeField] private GameObject firstTreeReveal;
	[SerializeField] private GameObject secondTreeReveal;

	[SerializeField] private GameObject firstTreeRevealSmall;
	[SerializeField] private GameObject secondTreeRevealSmall;

	/// <summary>
	/// Reveal stage reached: 0 is none, 1 is first, 2 is second. Completions at 2 change nothing.
	/// </summary>
	private int count;
	private bool activated;

	[SerializeField] private AudioEvent crowTear1;
	[SerializeField] private AudioEvent crowTear2;
	[SerializeField] private AudioEvent crowScream;

	public bool canScreech = true;
	[SerializeField] private Sprite spriteScreech;

	private AudioSource myAudio;
	/// <summary>
	/// Stays 0 when no GameTokenManager instance exists.
	/// </summary>
	private int idVersion = 0;

	public override void Initialize()
	{
		base.Initialize();

		// For example, step 3 runs LoadStep1 to LoadStep3, leaving canScreech false, activated
		// true and count 1.
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i]();
		}
	}

	protected override void Start()
	{
		if (GameTokenManager.instance != null)
		{
			idVersion = GameTokenManager.instance.id;
		}

		// Index i rebuilds step i+1, so the order of these calls matters.
		puzzleStepMethods = new List<System.Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		puzzleStepMethods.Add(LoadStep4);

		base.Start();

		myAudio = GetComponent<AudioSource>();
	}

	private void LoadStep1()
	{
		canScreech = false;
	}

	private void LoadStep2()
	{
		activated = true;
	}

	private void LoadStep3()
	{
		count = 1;
		if (idVersion == 0)
		{
			firstCrowReveal.SetActive(true);
		}

		firstTreeReveal.SetActive(true);

		if (idVersion == 0)
		{
			firstCrowRevealSmall.SetActive(true);
		}

		firstTreeRevealSmall.SetActive(true);

		// Mirrors the enlarged collider from the live count 0 branch.
		interactables[0].GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.01f); ;
	}

	private void LoadStep4()
	{
		count = 2;
		if (idVersion == 0)
		{
			firstCrowReveal.SetActive(false);
		}
		if (idVersion == 0)
		{
			secondCrowReveal.SetActive(true);
		}

		if (idVersion == 0)
		{
			firstCrowRevealSmall.SetActive(false);
		}
		if (idVersion == 0)
		{
			secondCrowRevealSmall.SetActive(true);
		}

		firstTreeReveal.SetActive(false);
		secondTreeReveal.SetActive(true);

		firstTreeRevealSmall.SetActive(false);
		secondTreeRevealSmall.SetActive(true);

		// Matches the count 1 branch, without its sound.
		FindObjectOfType<RoseMaskPuzzle>().ActivateSecond();
	}

	private IEnumerator ScreechCrow(SpriteRenderer crow)
	{
		Sprite initialSprite = crow.sprite;
		crow.sprite = spriteScreech;
		crowScream.Play(myAudio, 0f);
		yield return new WaitForSeconds(0.3f);
		// Puts back the sprite saved before the swap once 0.3 seconds have passed.
		crow.sprite = initialSprite;
	}

	public void DisableScreech()
	{
		// Step 1 makes a restore run only LoadStep1, so the screech stays off.
		CurrentPuzzleStep = 1;
		canScreech = false;
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		if (canScreech && interactables.IndexOf(interactable) == 0)
		{
			// Cleared before the coroutine starts, so the screech fires only once.
			canScreech = false;
			StartCoroutine(ScreechCrow(interactable.GetComponent<SpriteRenderer>()));
			FindObjectOfType<RoseMaskPuzzle>().ActivateCrow();
		}

		if (!activated) return;

		// When idVersion is 1, interactable 0 never advances the reveals.
		if (idVersion == 1 && interactables.IndexOf(interactable) == 0) return;

		if (count == 0)
		{
			// Each step set here is the one whose loader replays this branch on restore.
			CurrentPuzzleStep = 3;
			crowTear1.Play(myAudio, 0f);
			count++;
			if (idVersion == 0)
			{
				firstCrowReveal.SetActive(true);
			}

			firstTreeReveal.SetActive(true);

			if (idVersion == 0)
			{
				firstCrowRevealSmall.SetActive(true);
			}

			firstTreeRevealSmall.SetActive(true);

			interactable.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.01f);
		}
		else if (count == 1)
		{
			CurrentPuzzleStep = 4;
			crowTear2.Play(myAudio, 0f);
			count++;
			if (idVersion == 0)
			{
				firstCrowReveal.SetActive(false);
			}
			if (idVersion == 0)
			{
				secondCrowReveal.SetActive(true);
			}

			if (idVersion == 0)
			{
				firstCrowRevealSmall.SetActive(false);
			}
			if (idVersion == 0)
			{
				secondCrowRevealSmall.SetActive(true);
			}

			firstTreeReveal.SetActive(false);
			secondTreeReveal.SetActive(true);

			firstTreeRevealSmall.SetActive(false);
			secondTreeRevealSmall.SetActive(true);

			FindObjectOfType<RoseMaskPuzzle>().ActivateSecond();
		}
	}

	public void Activate()
	{
		activated = true;
		// Step 2 replays LoadStep1 and LoadStep2, restoring activated with the screech off.
		CurrentPuzzleStep = 2;
	}
}
