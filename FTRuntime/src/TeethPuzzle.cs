/*
 * Runs a sequence puzzle where the player must press the normal tooth that pairs with the
 * flickering rotten tooth. Each correct press advances toothIndex and moves the flicker to the
 * next rotten tooth, and a wrong press restarts from the first tooth after a short delay. The
 * fifth correct press awards the achievement and starts MoveDoor, which raises the door, records
 * step 2 and restores the teeth to their starting state. Once Open has armed the door, Update
 * watches the camera and slides the door down when the player faces across it and stands past it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TeethPuzzle : PuzzleBase
{
    public static TeethPuzzle instance;
    bool completed;

    [SerializeField] List<PressButtonInteractable> rottenTeeth;
    [SerializeField] List<PressButtonInteractable> normalTeeth;

    [SerializeField] List<PressButtonInteractable> rottenTeethAlt;
    [SerializeField] List<PressButtonInteractable> normalTeethAlt;
    /// <summary>
    /// Position in the sequence, used as an index into both rottenTeeth and normalTeeth.
    /// </summary>
    int toothIndex;
    [SerializeField] Transform topTeeth;
    [SerializeField] Transform botTeeth;
    [SerializeField] Transform door;

    [SerializeField] CameraNode toothView;
    [SerializeField] Material onLightMat;

    /// <summary>
    /// canOpen is set by Open, and opened becomes true once the door has started sliding down.
    /// </summary>
    bool canOpen;
    bool opened;

    [SerializeField] AudioEvent open;
    [SerializeField] AudioEvent close;
    [SerializeField] AudioEvent hatchUnlocked;
    AudioSource myAudio;

    /// <summary>
    /// Copied from GameTokenManager.id and stays 0 when there is no manager, which keeps the
    /// default tooth lists.
    /// </summary>
    int idVersion;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Replays the saved steps in order, so a saved step of 2 runs LoadStep1 and then
        // LoadStep2. This relies on puzzleStepMethods having been filled in Start.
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

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // The lists are swapped before Reset, so the first flicker targets the chosen set.
        if (idVersion == 1)
        {
            rottenTeeth = rottenTeethAlt;
            normalTeeth = normalTeethAlt;
        }

        myAudio = GetComponent<AudioSource>();
        Reset();
        base.Start();
    }

    void LoadStep1()
    {
        ComputerPuzzle.instance.doorsDoneList[0] = true;
        // Only step 1 restores the open door. The loop has no yield, so the door reaches its
        // lowered position within this single call.
        if (CurrentPuzzleStep < 2)
        {
            opened = true;
            door.localPosition = new Vector3(-0.0051f, 0, 0);
            door.gameObject.SetActive(true);
            while (door.localPosition.y > -0.1685f)
                door.localPosition -= Vector3.up * Time.deltaTime / 8;
        }
    }

    void LoadStep2()
    {

    }

    public void Open()
    {
        if (canOpen || opened)
        {
            StartCoroutine(MoveDoor());
            opened = false;
        }

        hatchUnlocked.Play(myAudio);
        door.gameObject.SetActive(true);
        canOpen = true;
    }

    void Update()
    {
        if (canOpen && !opened && !completed)
        {
            Vector3 posDiff = Camera.main.transform.position - door.transform.position;

            // Values strictly between -0.4 and 0.4 count as the camera looking across the door.
            float dot = Vector3.Dot(Camera.main.transform.forward, Quaternion.Euler(door.transform.forward) * Vector3.right);
            if (dot < 0.4f && dot > -0.4f)
            {
                // Triggers only when the camera sits more than 0.25 units behind the door along
                // world z.
                if (posDiff.z < -0.25f)
                {
                    opened = true;
                    open.Play(myAudio);
                    StartCoroutine(OpenDoor());
                }
            }
        }
    }

    IEnumerator OpenDoor()
    {
        // Records step 1 so that a reload restores the door through LoadStep1. At 1/8 unit per
        // second the slide from 0 to -0.1685 takes about 1.35 s.
        CurrentPuzzleStep = 1;
        door.localPosition = new Vector3(-0.0051f, 0, 0);
        door.gameObject.SetActive(true);
        while (door.localPosition.y > -0.1685f)
        {
            door.localPosition -= Vector3.up * Time.deltaTime / 8;
            yield return null;
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Once the puzzle is completed, presses are still passed to the base class but are ignored
        // here.
        if (completed)
        {
            return;
        }

        if (normalTeeth[toothIndex] == interactable)
        {
            toothIndex++;

            if (toothIndex < 5)
            {
                rottenTeeth[toothIndex].DetermineButtonState(true);
                // Only one flicker coroutine runs at a time. The tooth just cleared is then fixed
                // at double brightness.
                StopAllCoroutines();
                StartCoroutine(FlickerLastTooth(rottenTeeth[toothIndex].GetComponent<MeshRenderer>()));

                rottenTeeth[toothIndex - 1].GetComponent<MeshRenderer>().material.color = Color.white * 2f;
            }
            else if (toothIndex < 6)
            {
                if (AchievementManager.instance != null)
                {
                    AchievementManager.instance.Level13DAchievement5();
                }
                StartCoroutine(MoveDoor());
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(FlickerLastTooth(rottenTeeth[toothIndex].GetComponent<MeshRenderer>()));

                rottenTeeth[toothIndex - 1].GetComponent<MeshRenderer>().material.color = Color.white * 2f;

                toothIndex--;
                rottenTeeth[toothIndex - 1].GetComponent<MeshRenderer>().material.color = Color.white * 2f;
            }
        }
        else
            Reset();
    }

    void Reset()
    {
        StopAllCoroutines();
        StartCoroutine(DelayReset());
    }

    IEnumerator DelayReset()
    {
        yield return new WaitForSeconds(.3f);
        // Clears the tint on the tooth that was flickering before toothIndex is zeroed. The first
        // rotten tooth is then pressed back on and flickers again.
        rottenTeeth[toothIndex].GetComponent<MeshRenderer>().material.color = Color.white;
        toothIndex = 0;
        foreach (PressButtonInteractable teeth in interactables.Where(teeth => teeth is PressButtonInteractable))
        {
            teeth.DetermineButtonState(false);
        }
        rottenTeeth[0].DetermineButtonState(true);
        StartCoroutine(FlickerLastTooth(rottenTeeth[toothIndex].GetComponent<MeshRenderer>()));
    }

    void CompletePuzzle()
    {
        if (!completed)
        {
            completed = true;
            // The completed flag means endSequence runs only once. That coroutine locks and
            // presses each button, two frames apart.
            StartCoroutine(endSequence());
        }
    }

    IEnumerator endSequence()
    {
        yield return new WaitForSeconds(.2f);
        foreach (PressButtonInteractable button in interactables)
        {
            button.canBeInteractedWith = false;
            button.DetermineButtonState(true);
            yield return null;
            yield return null;
        }
    }

    IEnumerator FlickerLastTooth(MeshRenderer renderer)
    {
        while (true)
        {
            yield return null;
            renderer.material.color = Color.white * (1f + Mathf.PingPong(Time.realtimeSinceStartup * 3, 1));
        }
    }

    public IEnumerator MoveDoor(bool external = false)
    {
        Debug.Log("MovingDoor");
        // Records step 2 and sets completed, which blocks tooth presses while the door rises from
        // -0.1685 to 0.
        CurrentPuzzleStep = 2;
        close.Play(myAudio);
        canOpen = false;
        completed = true;
        door.localPosition = Vector3.up * -0.1685f + new Vector3(-0.0051f, 0, 0);
        door.gameObject.SetActive(true);

        while (door.localPosition.y < -0)
        {
            door.localPosition += Vector3.up * Time.deltaTime / 8;
            yield return null;
        }

        if (toothIndex > 0)
        {
            toothIndex--;
        }

        StopAllCoroutines();
        rottenTeeth[toothIndex].GetComponent<MeshRenderer>().material.color = Color.white;
        toothIndex = 0;
        foreach (PressButtonInteractable teeth in interactables.Where(teeth => teeth is PressButtonInteractable))
        {
            teeth.DetermineButtonState(false);
        }
        rottenTeeth[0].DetermineButtonState(true);
        StartCoroutine(FlickerLastTooth(rottenTeeth[toothIndex].GetComponent<MeshRenderer>()));
        // ActivatePreview removes itself on the first node selection, so the preview runs once per
        // close.
        CameraManager3D.instance.baseNode.onNodeSelected += ActivatePreview;

        Reset();


        // Clearing completed lets the sequence be played again after the door closes.
        completed = false;
    }

    void ActivatePreview(bool selected, CameraNode node)
    {
        CameraManager3D.instance.baseNode.onNodeSelected -= ActivatePreview;
        FindObjectOfType<TankEvent>().PreviewCS();
    }
}
