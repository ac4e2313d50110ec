using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class ButterflyFlyPuzzle : PuzzleBase
{
	[SerializeField] private Animator myAnim;
	[SerializeField] private SpriteRenderer otherButterfly;

	[SerializeField] private Animator beeAnim;
	[SerializeField] private SpriteRenderer otherBee;

	[SerializeField] private SimpleAudioEvent beeSound;
	[SerializeField] private SimpleAudioEvent butterflySound;

	[SerializeField] private SpriteRenderer oldBee;

	protected override void Start()
	{
		base.Start();

		puzzleStepMethods = new List<System.Action> 
		{ 
			LoadStep1
		};

		if (GameTokenManager.instance.id == 0)
		{
			myAnim.transform.parent.gameObject.SetActive(false);
			otherButterfly.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			otherBee.transform.parent.gameObject.SetActive(false);
			beeAnim.transform.parent.parent.gameObject.SetActive(false);
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i]();
		}
	}

	private void LoadStep1()
	{
		interactables[0].gameObject.SetActive(false);
		interactables[1].gameObject.SetActive(false);
		otherBee.gameObject.SetActive(false);
		otherButterfly.enabled = false;
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);

		if (interactables.IndexOf(interactable) == 1)
		{

			// The clicked bee's audio fades out starting 2.5 s later.
			StartCoroutine(StopAudio(interactable.GetComponent<AudioSource>())); // bee
			beeSound.Play(beeAnim.GetComponent<AudioSource>());

			beeAnim.enabled = true;
			oldBee.enabled = false;

			StartCoroutine(StopAudio(beeAnim.GetComponent<AudioSource>()));

			// The two blendable tweens add together: 0.8 right over 2 s and 1.1 down over 3 s give
			// a curved exit.
			beeAnim.transform.DOBlendableLocalMoveBy(new Vector3(0.8f, 0, 0), 2f).SetEase(Ease.InQuad);
			beeAnim.transform.DOBlendableLocalMoveBy(new Vector3(0, -1.1f, 0), 3f).SetEase(Ease.InCirc);
			
			interactable.enabled = false;
			otherBee.gameObject.SetActive(false);

			FindObjectOfType<VaseButterflyPuzzle>().Activate();

			CurrentPuzzleStep = 1;

			return;
		}

		butterflySound.Play(interactable.GetComponent<AudioSource>());
		// Divides the volume set by Play by three, so 0.9 becomes 0.3.
		interactable.GetComponent<AudioSource>().volume /= 3;
		StartCoroutine(StopAudio(interactable.GetComponent<AudioSource>()));

		myAnim.enabled = true;
		myAnim.transform.localScale = Vector3.one;

		// Moves 12 right over 3 s and 4 up over 4 s, so the butterfly drifts off upward and to the
		// side.
		myAnim.transform.DOBlendableLocalMoveBy(Vector3.right * 12f, 3f).SetEase(Ease.InSine);
		myAnim.transform.DOBlendableLocalMoveBy(Vector3.up * 4f, 4f).SetEase(Ease.InSine);

		interactable.enabled = false;
		otherButterfly.enabled = false;

		FindObjectOfType<VaseButterflyPuzzle>().Activate();

		CurrentPuzzleStep = 1;
	}

	/// <summary>
	/// Waits 2.5 s, then tweens the volume to 0 over 0.5 s, so the sound is silent about 3 s after
	/// the call.
	/// </summary>
	private IEnumerator StopAudio(AudioSource source)
	{
		yield return new WaitForSeconds(2.5f);
		source.DOFade(0, 0.5f);
	}
}
