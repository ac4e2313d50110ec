/*
 * Runs a timed pump rhythm behind a door. A completed hold on the button starts a sequence of
 * countdown intervals, and each interval must be answered near zero: a press when the countdown is
 * shown, a release when "?" is shown. InteractableCompleted records each input and Update checks
 * it once per frame, moving through timeValues, draining the blood scale and finally saving step
 * 2. Stop resets the run after any early, extra or missing input. Activate opens the door and
 * saves step 1, and Initialize replays the step loaders to restore a saved step without animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PipeTimingPuzzle : PuzzleBase

{
    [SerializeField] private Transform pointer;

    /// <summary>
    /// Interval lengths in seconds, indexed by timeValueIndex. A run starts at index 1 and
    /// completes when the index reaches 6, so the intervals played are 4.5, 6, 2, 4 and 6.
    /// </summary>
    private List<float> timeValues = new List<float>()
    {
        5, 4.5f, 6,
        2, 4, 6,
        4, 5, 3, 
        2, 5,  4,
        2,
        3,
        6
    };

    /// <summary>
    /// The parity of this index sets known. Even indices show a countdown and expect a press; odd
    /// ones show "?" and expect a release.
    /// </summary>
    private int timeValueIndex;
    private float currentAngle = 90;
    private int[] sequence = new int[4];

    private int[] correctSequence = new int[]
    {
        3, 9, 7, 6
    };

    [SerializeField] private Transform door;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform blood;
    [SerializeField] private TMPro.TMP_Text countDownText;
    [SerializeField] private SpriteRenderer arrow;
    [SerializeField] private SpriteRenderer onLight;
    [SerializeField] private Transform pumpElement;
    [SerializeField] private Vector3 pumpElementLocation;
    [SerializeField] private MeshRenderer pumpLight;

    private Vector3 startPumpElementLocation;


    private float currentTimer;

    private bool isActive;
    private bool isHolding;
    private float currentRotation;

    private bool known = true;
    /// <summary>
    /// Set once the current interval has its correct input. Update consumes it when the timer
    /// passes -1.5, and any further input while it is set calls Stop.
    /// </summary>
    private bool pressed;
    private bool completed;
    private bool doorOpen;
    private bool activated;

    /// <summary>
    /// Index i of puzzleStepMethods restores step i+1. The pump element's resting position is
    /// captured here, before Update can move it.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        startPumpElementLocation = pumpElement.transform.localPosition;
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
    }

    /// <summary>
    /// For saved step N this runs LoadStep1 through LoadStepN, so step 2 also restores the open
    /// door and the button hookup.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    /// <summary>
    /// Restores the opened state at once: the door is set to the curve's end value instead of
    /// animating through OpenPumpDoor.
    /// </summary>
    void LoadStep1()
    {
        doorOpen = true;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
        blood.localScale = new Vector3(1, 1, 1);
        door.localEulerAngles = new Vector3(-130, 0, 0) * curve.Evaluate(1);
    }

    void LoadStep2()
    {
        completed = true;
        blood.localScale = new Vector3(1, 0, 1);
        countDownText.text = "";
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Only the hold button drives the sequence, and its input is ignored until the door has
        // been opened.
        if (interactable is ButtonHoldInteractable)
        {
            if (!doorOpen)
                return;
            // An input after the interval was already answered is a mistake. Stop clears isActive,
            // so if this input is a finished hold, the branch below immediately starts a fresh
            // run.
            if (pressed)
                Stop();
            // A new run sets index 1, giving a 4.5 second first interval. Since 1 is odd, known is
            // false and that interval is answered by releasing.
            if (!isActive && isFinished)
            {
                isHolding = true;
                onLight.color = Color.green;
                isActive = true;
                timeValueIndex = 1;
                currentTimer = timeValues[timeValueIndex];
                arrow.enabled = false;
                pressed = false;
                known = timeValueIndex % 2 == 0;
            }
            else if (isActive)
            {
                if (isFinished)
                {
                    isHolding = true;
                    // The answer window opens when the timer drops below 1 and closes when Update
                    // checks it at -1.5, a span of 2.5 seconds. Input while the timer is above 1
                    // fails the run. The wrong kind of input inside the window is ignored.
                    if (currentTimer < 1 && known)
                    {
                        pressed = true;
                    }
                    else if (currentTimer > 1)
                    {
                        Stop();
                    }
                }
                else
                {
                    isHolding = false;
                    if (currentTimer < 1 && !known)
                    {
                        pressed = true;
                    }
                    else if (currentTimer > 1)
                    {
                        Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the pump: animates the door, enables and subscribes the hold button, and saves step 1.
    /// </summary>
    public void Activate()
    {
        doorOpen = true;
        StartCoroutine(OpenPumpDoor());
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
        CurrentPuzzleStep = 1;
    }

    /// <summary>
    /// Resets after a mistake: index back to 1, blood refilled, hold button stopped and light
    /// blinked. The timer keeps counting down in Update until the next start sets it.
    /// </summary>
    void Stop()
    {
        isActive = false;
        timeValueIndex = 1;
        arrow.enabled = false;
        countDownText.text = "";

        blood.localScale = new Vector3(1, 1, 1);
        isHolding = false;
        ((ButtonHoldInteractable)interactables[0]).Stop();
        StartCoroutine(BlinkRed());
    }

    void Update()
    {
        // The pump element moves at most 0.01 units per frame toward its held or resting position,
        // and this continues after completion.
        if (isHolding)
        {
            pumpElement.localPosition =
                Vector3.MoveTowards(pumpElement.localPosition, pumpElementLocation, 0.01f);
        }
        else
        {
            pumpElement.localPosition =
                Vector3.MoveTowards(pumpElement.localPosition, startPumpElementLocation, 0.01f);
        }

        if (completed)
            return;
        if (isActive)
        {
            currentRotation += (0 - currentRotation) * 15 * Time.deltaTime;
            if (known)
            {
                // Ceil shows whole seconds, so 2.3 remaining displays 3. Below 0 the number is
                // replaced by the arrow cue.
                countDownText.text = Mathf.Ceil(currentTimer).ToString();

                if (currentTimer < 0)
                {
                    countDownText.text = "";
                    arrow.enabled = true;
                }
            }
            else
            {
                countDownText.text = "?";
            }

            if (currentTimer < -1.5f)
            {
                if (pressed)
                {
                    pressed = false;
                    timeValueIndex++;
                    // At this point known still describes the interval just answered, so blood
                    // drains only after countdown intervals. For example, answering index 2 moves
                    // the index to 3 and the scale to 1 - 3/8 = 0.625.
                    if (known)
                    {
                        blood.localScale = new Vector3(1, 1 - timeValueIndex / 8f, 1);
                    }
                    if (timeValueIndex < 6)
                    {
                        // The timer is near -1.5 here, so adding the next length plus 1.5 starts
                        // the new countdown at about that length, keeping any frame overshoot.
                        currentTimer += timeValues[timeValueIndex] + 1.5f;
                        known = timeValueIndex % 2 == 0;
                        arrow.enabled = false;
                    }

                    else
                    {
                        completed = true;
                        blood.localScale = new Vector3(1, 0, 1);
                        countDownText.text = "";
                        CurrentPuzzleStep = 2;
                        CameraManager3D.instance.MoveToBaseNode(false);
                    }
                }
                else
                {
                    Stop();
                }
            }
        }
        else
        {
            currentRotation += (90 - currentRotation) * 15 * Time.deltaTime;
        }

        // Counts down every frame until completion, including when no run is active.
        currentTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Over about one second, grows the blood scale from 0 to 1 while rotating the door along the
    /// curve. The door is then snapped to the curve's end, because the loop exits before timer
    /// reaches 1.
    /// </summary>
    IEnumerator OpenPumpDoor()
    {
        WoodCreakSound.instance.StartWoodSound(1);
        for (float timer = 0; timer < 1; timer += Time.deltaTime)
        {
            blood.localScale = new Vector3(1, timer, 1);
            door.localEulerAngles = new Vector3(-130, 0, 0) * curve.Evaluate(timer);
            yield return null;
        }
        door.localEulerAngles = new Vector3(-130, 0, 0) * curve.Evaluate(1);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it sets the blood
    /// scale and pointer to their resting values.
    /// </summary>
    void Reset()
    {
        blood.localScale = new Vector3(1, 1, 1);
        pointer.localEulerAngles = new Vector3(0, 0, 90);
    }

    /// <summary>
    /// Flashes the pump light red twice, 0.1 seconds per phase, and leaves it white.
    /// </summary>
    IEnumerator BlinkRed()
    {
        pumpLight.material.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        pumpLight.material.color = Color.white;
        yield return new WaitForSeconds(0.1f);
        pumpLight.material.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        pumpLight.material.color = Color.white;

    }
}
