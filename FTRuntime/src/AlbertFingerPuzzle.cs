/*
 * Runs a timed memory round after a door has been opened. A place interaction and then a rotation
 * open the door, which records puzzle step 1 and enables the answer buttons. Initialize replays
 * that step on reload through LoadStep1. Interactable 0 then starts or ends a round, which picks
 * one of eight paired finger and image rows at random and lights one finger at a time. Each
 * correct button resets a 20-second timer and fills the progress bar by an eighth, while a wrong
 * button or a timeout ends the round. Eight correct presses lock every interactable and run the
 * end sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbertFingerPuzzle : PuzzleBase
{
    /// <summary>
    /// Row k of the finger table pairs with row k of the image table. A finger value is a 1-based
    /// index into fingers, and an image value is the interactables index of the button that must be
    /// pressed.
    /// </summary>
    private int[] fingerSequence1 = { 1, 6, 1, 2, 5, 6, 7, 2, 1, 3 };
    private int[] fingerSequence2 = { 2, 3, 1, 5, 4, 8, 7, 6, 5, 6 };
    private int[] fingerSequence3 = { 3, 4, 1, 5, 2, 6, 8, 1, 2, 3 };
    private int[] fingerSequence4 = { 4, 6, 7, 2, 5, 2, 7, 1, 6, 5 };
    private int[] fingerSequence5 = { 5, 1, 2, 5, 4, 3, 1, 8, 2, 3 };
    private int[] fingerSequence6 = { 6, 1, 3, 5, 1, 6, 1, 2, 5, 6 };
    private int[] fingerSequence7 = { 7, 3, 1, 5, 2, 6, 7, 1, 2, 6 };
    private int[] fingerSequence8 = { 8, 7, 4, 2, 4, 6, 1, 2, 1, 8 };

    private int[] imageSequence1 = { 1, 3, 2, 5, 4, 3, 1, 2, 3, 8 };
    private int[] imageSequence2 = { 2, 6, 3, 5, 1, 6, 1, 5, 6, 8 };
    private int[] imageSequence3 = { 3, 3, 1, 5, 2, 6, 7, 5, 1, 8 };
    private int[] imageSequence4 = { 4, 7, 4, 2, 4, 6, 1, 5, 2, 8 };
    private int[] imageSequence5 = { 5, 6, 1, 5, 3, 6, 7, 3, 2, 8 };
    private int[] imageSequence6 = { 6, 3, 1, 2, 4, 8, 7, 5, 6, 8 };
    private int[] imageSequence7 = { 7, 4, 1, 5, 2, 6, 2, 1, 3, 8 };
    private int[] imageSequence8 = { 8, 6, 7, 1, 5, 2, 7, 2, 5, 8 };

    /// <summary>
    /// Filled in Start in table order, so one random index selects matching finger and image rows.
    /// </summary>
    private List<int[]> allFingerSequences = new List<int[]>();
    private List<int[]> allImageSequences = new List<int[]>();

    private int[] currentFingerSequence;
    private int[] currentImageSequence;
    /// <summary>
    /// Position within the current pair of rows, from 0 to 8 during a round; reaching 8 completes
    /// the puzzle.
    /// </summary>
    private int currentIndex = 0;

    [SerializeField] private Transform timeSlider;
    [SerializeField] private Transform progresSlider;
    [SerializeField] private List<Transform> fingers;
    [SerializeField] private Transform onButton;

    private Vector3 startPosTimer;
    private Vector3 startPosProgress;

    private bool started;
    /// <summary>
    /// Seconds left for the current press, shown by scaling timeSlider's y to timer / 20.
    /// </summary>
    private float timer;
    /// <summary>
    /// Z angle of onButton in degrees, eased toward 75 while a round runs and back to 0 otherwise.
    /// </summary>
    private float rotationOnButton;

    [SerializeField] private AnimationCurve curve;

    [SerializeField] private EndCracks endCracks;
    [SerializeField] private GameObject soul;
    [SerializeField] private Animator animationDoor;

    [SerializeField] private CameraNode endNode;

    private bool showingCracks;

    protected override void Start()
    {
        allFingerSequences.Add(fingerSequence1);
        allFingerSequences.Add(fingerSequence2);
        allFingerSequences.Add(fingerSequence3);
        allFingerSequences.Add(fingerSequence4);
        allFingerSequences.Add(fingerSequence5);
        allFingerSequences.Add(fingerSequence6);
        allFingerSequences.Add(fingerSequence7);
        allFingerSequences.Add(fingerSequence8);

        allImageSequences.Add(imageSequence1);
        allImageSequences.Add(imageSequence2);
        allImageSequences.Add(imageSequence3);
        allImageSequences.Add(imageSequence4);
        allImageSequences.Add(imageSequence5);
        allImageSequences.Add(imageSequence6);
        allImageSequences.Add(imageSequence7);
        allImageSequences.Add(imageSequence8);

        base.Start();

        // Entry i of this list restores puzzle step i+1, so CurrentPuzzleStep 1 replays LoadStep1.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
    }

    public override void Initialize()
    {
        base.Initialize();

        // Replays every step already reached, so a reloaded puzzle regains its subscriptions and
        // enabled objects; for example, CurrentPuzzleStep 1 runs LoadStep1 once.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        // Has the same effect as the end of OpenDoor, without its sound or half-second wait,
        // subscribing interactables 0 to 8.
        animationDoor.enabled = true;
        soul.SetActive(true);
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
        interactables[6].enabled = true;
        interactables[6].onInteractableComplete += InteractableCompleted;
        interactables[7].enabled = true;
        interactables[7].onInteractableComplete += InteractableCompleted;
        interactables[8].enabled = true;
        interactables[8].onInteractableComplete += InteractableCompleted;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Interactable 0 acts as a toggle: while a round runs it ends the round, otherwise it
        // starts a new one.
        if (interactables.IndexOf(interactable) == 0)
        {
            if (started)
            {
                Stop();
            }
            else
            {
                Reset();
            }
        }
        else if (interactables.IndexOf(interactable) != -1 && started && interactable is ButtonInteractable)
        {
            // Only ButtonInteractables in the list count as answers, and only during a round; the
            // button's list index is the answer compared with the image row.
            CheckCorrectAnswer(interactables.IndexOf(interactable));
        }
        if (interactable is PlaceInteractable)
        {
            // Once the object is placed, interactable 10 starts reporting here and interactable 9
            // is parented to it, so 9 follows 10's movement.
            interactables[10].onInteractableComplete += InteractableCompleted;
            interactables[9].transform.SetParent(interactables[10].transform);
        }
        if (interactable is RotateInteractable)
        {
            // The rotation opens the door, which in turn enables the answer buttons.
            StartCoroutine(OpenDoor());
        }
    }

    private void Update()
    {
        if (started)
        {
            // Counts down only while a round runs; reaching 0 calls Stop, which clears started, so
            // the timeout fires once.
            timer -= Time.deltaTime;
            timeSlider.transform.localScale = new Vector3(1, timer / 20, 1);
            if (timer <= 0)
            {
                Stop();
            }
            // Exponential easing: each frame covers 30 * deltaTime of the remaining gap, so at 60
            // fps the angle halves its distance to 75 every frame.
            rotationOnButton += ((75 - rotationOnButton)) * 30f * Time.deltaTime;
        }
        else
        {
            rotationOnButton += ((0 - rotationOnButton)) * 30f * Time.deltaTime;
        }
        onButton.transform.localEulerAngles = new Vector3(0, 0, rotationOnButton);
    }

    private void CheckCorrectAnswer(int index)
    {
        // Example: rng 2 gives finger 3 and image 3 first, so fingers[2] is lit and
        // interactables[3] must be pressed; the next lit finger is then fingers[3] and progress
        // becomes 1/8.
        if (currentImageSequence[currentIndex] == index)
        {
            fingers[currentFingerSequence[currentIndex] - 1].transform.GetComponent<FingerBehaviour>().SetActivated(false);
            currentIndex++;
            timer = 20;
            // Progress fills in eighths, so the eighth correct press gives scale 1.
            progresSlider.transform.localScale = new Vector3(1, currentIndex / 8f, 1);
            // Positions 0 to 7 are checked, so the eighth correct press completes instead of
            // lighting another finger.
            if (currentIndex <= 7)
            {
                fingers[currentFingerSequence[currentIndex] - 1].transform.GetComponent<FingerBehaviour>().SetActivated(true);
            }
            else
            {
                Complete();
            }
        }
        else
        {
            // Any other button ends the round, and interactable 0 must be pressed again to start
            // over.
            Stop();
        }
    }

    private void Complete()
    {
        // Unsubscribes and blocks every interactable, so no press after completion reaches this
        // puzzle.
        foreach (InteractableBase interactable in interactables)
        {
            interactable.canBeInteractedWith = false;
            interactable.onInteractableComplete -= InteractableCompleted;
        }
        // Clearing started halts the timer in Update and lets onButton ease back to 0.
        started = false;
        StartCoroutine(EndSequence());
    }

    private IEnumerator EndSequence()
    {
        CameraManager3D.instance.MoveToBaseNode(false);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);

        // The camera returns to its base node with zoom locked, and the cracks appear two seconds
        // later.
        yield return new WaitForSeconds(2);
        endCracks.ShowCracks();
    }

    private void Stop()
    {
        // Hides both bars and turns off the finger lit at currentIndex before resetting the index,
        // so the next round starts from the first position.
        progresSlider.transform.localScale = Vector3.zero;
        timer = 0;
        timeSlider.transform.localScale = Vector3.zero;
        started = false;
        if(fingers[currentFingerSequence[currentIndex] - 1] != null)
        {
            fingers[currentFingerSequence[currentIndex] - 1].transform.GetComponent<FingerBehaviour>().SetActivated(false);
        }
        currentIndex = 0;
    }

    private void Reset()
    {
        if (started)
        {
            Stop();
        }

        // Cancels every coroutine running on this component, including OpenDoor or EndSequence if
        // either is still active.
        StopAllCoroutines();
        timer = 20;
        started = true;
        currentIndex = 0;
        // The upper bound is exclusive, so rng is 0 to 7 and indexes both tables.
        int rng = Random.Range(0, 8);
        currentFingerSequence = allFingerSequences[rng];
        currentImageSequence = allImageSequences[rng];
        progresSlider.transform.localScale = Vector3.zero;
        timeSlider.transform.localScale = Vector3.one;
        fingers[currentFingerSequence[currentIndex] - 1].transform.GetComponent<FingerBehaviour>().SetActivated(true);
    }

    public IEnumerator OpenDoor()
    {
        // Recorded before the wait, so Initialize restores this state through LoadStep1 even if
        // the coroutine is cut short.
        CurrentPuzzleStep = 1;
        animationDoor.enabled = true;
        WoodCreakSound.instance.StartWoodSound(0.5f);
        // The buttons become usable half a second after the door animation and creak sound start.
        yield return new WaitForSeconds(0.5f);
        soul.SetActive(true);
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
        interactables[6].enabled = true;
        interactables[6].onInteractableComplete += InteractableCompleted;
        interactables[7].enabled = true;
        interactables[7].onInteractableComplete += InteractableCompleted;
        interactables[8].enabled = true;
        interactables[8].onInteractableComplete += InteractableCompleted;
    }
}
