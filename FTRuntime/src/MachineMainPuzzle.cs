/*
 * Rolls four symbols from 0 to 5, shows one picture for each symbol slot, and turns each symbol
 * into a short run of button indexes that is sent to the button puzzle in the scene. Start calls
 * Reset once, after the base setup has run. Reset rolls the symbols and pushes the combined
 * sequence. When an interactable completes, a coroutine waits, slides the door down along an eased
 * curve, then slides the machine out and enables its symbol animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachineMainPuzzle : PuzzleBase
{
    /// <summary>
    /// Set in Awake, so it holds whichever copy woke last.
    /// </summary>
    public static MachineMainPuzzle instance;

    [SerializeField]
    private List<GameObject> sprites1, sprites2, sprites3, sprites4;


    /// <summary>
    /// Four values from 0 to 5. The value at position i picks an entry in the matching sprites list
    /// and a case in the matching switch of ConvertHintToButtonIndexes.
    /// </summary>
    private List<int> buttonHints;

    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private Transform door, machine;

    [SerializeField]
    private Animator symbolMachine;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void Start()
    {
        base.Start();

        Reset();
    }


    public void Reset()
    {
        // The integer overload of Random.Range excludes its upper bound, so each value is 0 to 5,
        // one per switch case; repeats are possible.
        buttonHints = new List<int>(){
            Random.Range(0,6),
            Random.Range(0,6),
            Random.Range(0,6),
            Random.Range(0,6)
        };


        // Needs a ButtonMachinePuzzle in the scene. The conversion also switches the pictures, so
        // symbols and sequence always come from the same roll.
        Object.FindObjectOfType<ButtonMachinePuzzle>().SetIndexes(ConvertHintToButtonIndexes());

    }

    /// <summary>
    /// The door sequence starts on every call, whatever isFinished holds.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        StartCoroutine(OpenDoor());
    }

    /// <summary>
    /// Joins the runs for the four slots in slot order into indexes 0 to 7, from 4 to 12 long. For
    /// example, hints 4,3,0,4 give 3, then 0, then 0, then 4.
    /// </summary>
    private List<int> ConvertHintToButtonIndexes()
    {
        List<int> indexes = new();

        switch (buttonHints[0])
        {
            case 0:
                indexes.Add(1);
                indexes.Add(4);
                break;

            case 1:
                indexes.Add(2);
                indexes.Add(7);
                break;

            case 2:
                indexes.Add(5);
                indexes.Add(6);
                indexes.Add(1);
                break;

            case 3:
                indexes.Add(2);
                indexes.Add(7);
                break;

            case 4:
                indexes.Add(3);

                break;

            case 5:
                indexes.Add(4);
                indexes.Add(2);

                break;
        }

        switch (buttonHints[1])
        {
            case 0:
                indexes.Add(5);
                indexes.Add(2);
                break;

            case 1:
                indexes.Add(2);
                indexes.Add(5);
                break;

            case 2:
                indexes.Add(3);
                indexes.Add(1);
                break;

            case 3:
                indexes.Add(0);
                break;

            case 4:
                indexes.Add(7);
                break;

            case 5:
                indexes.Add(4);
                indexes.Add(6);
                indexes.Add(6);

                break;
        }

        switch (buttonHints[2])
        {
            case 0:
                indexes.Add(0);

                break;

            case 1:
                indexes.Add(0);
                indexes.Add(3);
                break;

            case 2:
                indexes.Add(6);
                indexes.Add(5);
                indexes.Add(2);

                break;

            case 3:
                indexes.Add(2);
                indexes.Add(2);
                indexes.Add(5);

                break;

            case 4:
                indexes.Add(4);
                indexes.Add(2);

                break;

            case 5:
                indexes.Add(0);
                break;


        }

        switch (buttonHints[3])
        {
            case 0:
                indexes.Add(6);
                indexes.Add(5);
                indexes.Add(3);

                break;

            case 1:
                indexes.Add(2);
                indexes.Add(2);

                break;

            case 2:
                indexes.Add(0);
                indexes.Add(2);
                indexes.Add(3);
                break;

            case 3:
                indexes.Add(1);
                indexes.Add(5);

                break;

            case 4:
                indexes.Add(4);
                break;

            case 5:
                indexes.Add(7);
                indexes.Add(7);
                break;


        }

        // Hides every picture, then shows only the rolled one. Each list needs at least six
        // entries so every roll has a picture.
        foreach (GameObject g in sprites1)
        {
            g.SetActive(false);
        }

        sprites1[buttonHints[0]].SetActive(true);


        foreach (GameObject g in sprites2)
        {
            g.SetActive(false);
        }

        sprites2[buttonHints[1]].SetActive(true);


        foreach (GameObject g in sprites3)
        {
            g.SetActive(false);
        }

        sprites3[buttonHints[2]].SetActive(true);

        foreach (GameObject g in sprites4)
        {
            g.SetActive(false);
        }

        sprites4[buttonHints[3]].SetActive(true);


        return indexes;
    }


    IEnumerator OpenDoor()
    {
        yield return new WaitForSeconds(2);

        float timer = 0;

        // The timer grows by frame time, so each slide takes about one second. The pose is set
        // before the timer advances, so the last frame uses a timer just under 1.
        while (timer < 1)
        {

            // Drops the door from a fixed start by 0.7429507 local units times the curve value.
            // For example, a curve value of 0.5 gives y = -0.6488105.
            door.localPosition = (new Vector3(-0.007991218f, -0.2773351f, -0.5005342f) - (new Vector3(0, 0.7429507f, 0)) * curve.Evaluate(timer));

            yield return null;
            timer += Time.deltaTime;
        }
        door.localPosition = (new Vector3(-0.007991218f, -0.2773351f, -0.5005342f) - (new Vector3(0, 0.7429507f, 0)) * curve.Evaluate(1));

        // Resetting the timer gives the machine slide its own full second.
        timer = 0;

        yield return new WaitForSeconds(0.4f);

        while (timer < 1)
        {

            // Subtracting a negative x moves the machine right. At a curve value of 1, x goes from
            // -0.4571275 to -0.015982.
            machine.localPosition = (new Vector3(-0.4571275f, -0.6469909f, -0.4999998f) - new Vector3(-0.4411455f, 0, 0) * curve.Evaluate(timer));

            yield return null;
            timer += Time.deltaTime;
        }
        machine.localPosition = (new Vector3(-0.4571275f, -0.6469909f, -0.4999998f) - new Vector3(-0.4411455f, 0, 0) * curve.Evaluate(1));

        // The symbol animation starts only once the machine has slid out.
        symbolMachine.enabled = true;


    }
}
