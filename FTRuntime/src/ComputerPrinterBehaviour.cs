/*
 * Runs a printer puzzle in which six buttons enter codes that print a receipt one line at a time.
 * Start picks the code set and registers the replay steps. Initialize replays those steps to
 * rebuild saved progress. Open unlocks the hatch, and Update then opens the door once the camera
 * looks at it from the right side. After Activate subscribes the buttons, each press goes to
 * InteractableCompleted, which builds a six-entry code and calls PrintLine on a match. PrintLine
 * locks the buttons until isPrinting clears, and ClearCode then resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ComputerPrinterBehaviour : PuzzleBase
{
	public static ComputerPrinterBehaviour instance;

	// Username (0), Password (1), Secure Connection (2), and MSCPS44502BR.exe (3)
	private List<List<int>> codes = new List<List<int>>();
	/// <summary>
	/// Holds the indices of the pressed interactables in press order. It is compared against the
	/// four codes once it reaches six entries.
	/// </summary>
	private List<int> currentCode = new List<int>();

	//Current line state
	private int currentLineIndex = 0;

	private bool canBeUsed = true;
	private bool isPrinting = false;

	[SerializeField] private PrinterPaperBehaviour receiptScript;

	[SerializeField] private AudioEvent printAudio;
	private AudioSource myAudio;

	//ID codes
	[SerializeField] private List<int> code0;
	[SerializeField] private List<int> code1;
	[SerializeField] private List<int> code2;
	[SerializeField] private List<int> code3;

	[SerializeField] private List<int> code0Alt;
	[SerializeField] private List<int> code1Alt;
	[SerializeField] private List<int> code2Alt;

	/// <summary>
	/// Counts how many lines have been unlocked in sequence, from 0 to 3. The password,
	/// secure-connection and program lines need it above 0, 1 and 2. It also picks the print sound.
	/// </summary>
	private int doneAmount = 0;

	[SerializeField] private Animator myAnimator;
	[SerializeField] private Animator DoorAnimator;
	[SerializeField] private Transform door;

	private bool canOpen = false;
	private bool opened = false;


	[SerializeField] private AudioEvent printDoor;
	[SerializeField] private AudioEvent printExtend;
	[SerializeField] private AudioEvent printA;
	[SerializeField] private AudioEvent printB;
	[SerializeField] private AudioEvent hatchUnlocked;

	[SerializeField] private Camera renderTexCam;
	[SerializeField] private Canvas renderTexCanvas;

	[SerializeField] private int idVersion;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}
	public override void Initialize()
	{
		base.Initialize();
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i].Invoke();
		}
  
	}

	protected override void Start()
	{
		puzzleStepMethods = new List<Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		puzzleStepMethods.Add(LoadStep4);
		puzzleStepMethods.Add(LoadStep5);

		if (GameTokenManager.instance != null)
		{
			idVersion = GameTokenManager.instance.id;
		}


		// The alternate lists must be swapped in before codes is built below, because codes stores
		// the list references.
		if (idVersion == 1)
		{
			code0 = code0Alt;
			code1 = code1Alt;
			code2 = code2Alt;
		}
		base.Start();
		
		


		codes.Add(code0);
		codes.Add(code1);
		codes.Add(code2);
		codes.Add(code3);

		
  
		myAudio = GetComponent<AudioSource>();
	}

	void LoadStep1()
	{
		StartCoroutine(DelayAnimation(true));
		DoorAnimator.enabled = true;
		// Fast-forwards the door animation when progress is restored.
		DoorAnimator.speed = 5;
		ComputerPuzzle.instance.doorsDoneList[0] = true;
		renderTexCam.enabled = true;
		renderTexCanvas.enabled = true;
	}

	/// <summary>
	/// Sets doneAmount to the value live play would have reached, so the ordering gates still work
	/// after a restore.
	/// </summary>
	void LoadStep2()
	{
		doneAmount = 1;
		PrintLineInstant(0);
	}

	void LoadStep3()
	{
		doneAmount = 2;
		PrintLineInstant(1);
	}

	void LoadStep4()
	{
		doneAmount = 3;
		PrintLineInstant(2);
	}

	void LoadStep5()
	{
		PrintLineInstant(3);
	}

	public void OpenPrinter()
	{
		printDoor.Play(myAudio);
		StartCoroutine(DelayAnimation());
		renderTexCam.enabled = true;
		renderTexCanvas.enabled = true;
	}

	/// <summary>
	/// Waits 3.5 seconds after a live opening, but only 0.5 seconds on restore, before extending
	/// the printer.
	/// </summary>
	IEnumerator DelayAnimation(bool delayLess = false)
	{
		if (!delayLess)
		{
			yield return new WaitForSeconds(3.5f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		printExtend.Play(myAudio);
		myAnimator.enabled = true;
	}

	public void Open()
	{
		if (canOpen || opened)
			return;
		// Step 1 makes a later restore replay LoadStep1. The guard above makes only the first call
		// count.
		CurrentPuzzleStep = 1;
		hatchUnlocked.Play(myAudio);
		door.gameObject.SetActive(true);
		canOpen = true;
	}

	private void Update()
	{
		if (canOpen && !opened)
		{
			// The door opens when the dot product lies strictly between -0.4 and 0.4 and the
			// camera is more than 0.25 units on the negative x side of the door. For example, a
			// dot of 0.3 with an x offset of -0.5 opens it.
			float value = Vector3.Dot(Camera.main.transform.forward, Quaternion.Euler(door.transform.forward) * Vector3.right);
			if (value < 0.4f && value > -0.4f && (Camera.main.transform.position - door.transform.position).x < -0.25f)
			{
				opened = true;
				DoorAnimator.enabled = true;
				OpenPrinter();
			}
		}
	}

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
		//See if the code is in the required digit
		//If number is already in the code, restart the code
		if (currentCode.Contains(interactables.IndexOf(interactable)) && !isPrinting)
		{
			StartCoroutine(ClearCode());
			return;
		}
		currentCode.Add(interactables.IndexOf(interactable));
		

		//Check if it is the final digit
		if (currentCode.Count == 6)
		{
			// Each code needs at least six entries, or indexing it throws. Every code that fails
			// to match starts its own ClearCode, so any six-entry attempt is cleared. All of these
			// coroutines wait on isPrinting.
			foreach (List<int> code in codes)
			{
				int correctCounter = 0;
				for (int i = 0; i < 6; i++)
				{
					// The match is positional. [2,0,5,1,4,3] matches only a code with exactly
					// those values in that order.
					if (code[i] == currentCode[i])
					{
						correctCounter++;
					}
				}
				if (correctCounter == 6)
				{
					//Check if it's the Username
					if (codes.IndexOf(code) == 0)
					{
						//Print the next line
						if (!canBeUsed)
						{
							StartCoroutine(ClearCode());
							return;
						}
						// The username line has no gate and can be reprinted. doneAmount is raised
						// after PrintLine, so the first print plays printA.
						PrintLine(0);
						if (doneAmount == 0)
						{
							doneAmount++;
						}

						// The step is only ever raised, so reprinting an earlier line never rolls
						// back saved progress.
						if (CurrentPuzzleStep < 2) CurrentPuzzleStep = 2;
					}

					//Check if it's the Password
					if (codes.IndexOf(code) == 1 && doneAmount > 0)
					{
						//Print the next line
						if (!canBeUsed)
						{
							StartCoroutine(ClearCode());
							return;
						}
						if (doneAmount == 1)
						{
							// Here doneAmount is raised before PrintLine, so this line plays
							// printB.
							doneAmount++;
						}
						if (CurrentPuzzleStep < 3) CurrentPuzzleStep = 3;
						if (!canBeUsed) return;
						PrintLine(1);
					}

					//Check if it's the Secure Connection
					if (codes.IndexOf(code) == 2 && doneAmount > 1)
					{
						//Print the next line
						if (!canBeUsed)
						{
							StartCoroutine(ClearCode());
							return;
						}
						if (doneAmount == 2)
						{
							doneAmount++;
						}

						if (CurrentPuzzleStep < 4) CurrentPuzzleStep = 4;
						if (!canBeUsed) return;
						PrintLine(2);
					}

					//Check if it's the Program
					if (codes.IndexOf(code) == 3 && doneAmount > 2)
					{
						//Print the next line
						if (!canBeUsed)
						{
							StartCoroutine(ClearCode());
							return;
						}
						if (!canBeUsed) return;
						PrintLine(3);
						if (CurrentPuzzleStep < 5) CurrentPuzzleStep = 5;
					}
				}
                else
                {
					StartCoroutine(ClearCode());
                }
			}
		}
	}

	private void PrintLineInstant(int index)
	{
		receiptScript.SpawnPrintableInstant(index);
	}

	private void PrintLine(int index)
	{
		// Locks every press button so no new digits arrive while the line prints.
		foreach(PrinterPressButtonInteractable button in interactables.Where(button => button is PrinterPressButtonInteractable))
		{
			button.canInteract = false;
		}
		isPrinting = true;
		// This ClearCode waits until canStartPrintingAgain clears isPrinting 4.25 seconds later.
		// It then resets the buttons and unlocks them.
		StartCoroutine(ClearCode());
		if (doneAmount == 0)
		{
			printA.Play(myAudio);
		}else
		{
			printB.Play(myAudio);
		}
		receiptScript.SpawnPrintable(index);
		StartCoroutine(canStartPrintingAgain());
	}

	IEnumerator canStartPrintingAgain()
	{
		yield return new WaitForSeconds(4.25f);
		isPrinting = false;
	}

	public void Activate()
	{
		// Returns early if the first button is already enabled, so the handler is not subscribed
		// twice and a press is not counted twice. At least six interactables are needed.
		if (interactables[0].enabled)
			return;
		interactables[0].enabled = true;
		interactables[0].onInteractableComplete += InteractableCompleted;
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
        interactables[3].enabled = true;
        interactables[3].onInteractableComplete += InteractableCompleted;
        interactables[4].enabled = true;
        interactables[4].onInteractableComplete += InteractableCompleted;
        interactables[5].enabled = true;
        interactables[5].onInteractableComplete += InteractableCompleted;
    }
	public void Deactivate()
	{
        interactables[0].enabled = false;
        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[1].enabled = false;
        interactables[1].onInteractableComplete -= InteractableCompleted;
        interactables[2].enabled = false;
        interactables[2].onInteractableComplete -= InteractableCompleted;
        interactables[3].enabled = false;
        interactables[3].onInteractableComplete -= InteractableCompleted;
        interactables[4].enabled = false;
        interactables[4].onInteractableComplete -= InteractableCompleted;
        interactables[5].enabled = false;
        interactables[5].onInteractableComplete -= InteractableCompleted;
    }

	IEnumerator ClearCode()
	{
		// Lets the rest of this frame's code check run, so a line started in it sets isPrinting first.
		yield return null;
		while (isPrinting)
		{
			//Wait until it is done
			yield return null;
		}
		//Reset all the code numbers
		yield return new WaitForSeconds(.1f);
		// Releases pressed buttons 0.05 seconds apart. For example, three pressed buttons finish
		// about 0.25 seconds after the wait ends.
		foreach (PrinterPressButtonInteractable button in interactables.Where(button => button is PrinterPressButtonInteractable))
		{
			if (button.currentState)
			{
				yield return new WaitForSeconds(.05f);
			}
			button.DetermineButtonState(false);
		}
		// The code is emptied only after the visual reset, and interaction is re-enabled last.
		currentCode.Clear();
		foreach (PrinterPressButtonInteractable button in interactables.Where(button => button is PrinterPressButtonInteractable))
		{
			button.canInteract = true;
		}
	}
}
