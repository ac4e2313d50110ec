/*
 * Runs a three-gem puzzle in which each gem reports through GemCorrect, a creature moves to the
 * next table as the number of correct gems rises, and a cutscene plays once all three are correct.
 * Start registers LoadStep1 as the only step, and Initialize replays steps below
 * CurrentPuzzleStep, so a restored game reaches the opened state without the live OpenAnimation
 * path. OpenAnimation sets the same state during play. CSPosition is shared between the opening
 * paths and CheckForCSAnimation so that each creature move fires once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class StainedGlassPuzzle : PuzzleBase
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static StainedGlassPuzzle instance;

    [SerializeField]
    private List<Transform> doors;
    [SerializeField]
    private List<Transform> statues;
    [SerializeField]
    private MeshRenderer stainedRenderer;
    [SerializeField]
    private GameObject cube;
    [SerializeField]
    private CameraNode zoomedOut;
    [SerializeField]
    private SimpleAudioEvent turnStatues;
    [SerializeField]
    private SimpleAudioEvent turnStatuesCutscene;
    [SerializeField]
    private GameObject backArrow;
    [SerializeField]
    private CameraNode myNode;

    /// <summary>
    /// One slot per gem index, so GemCorrect only accepts indexes 0 to 2.
    /// </summary>
    private bool[] gemCorrect = new bool[3];
    /// <summary>
    /// Once cleared by any wrong report, it stays false even after the gem is corrected, which
    /// blocks the achievement.
    /// </summary>
    private bool noMistakes = true;



    /// <summary>
    /// Starts at 0, becomes 1 on opening, then 2 and 3 as the creature reaches tables 2 and 3.
    /// </summary>
    int CSPosition = 0;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();

        puzzleStepMethods = new List<Action>();

        puzzleStepMethods.Add(LoadStep1);

    }

    public override void Initialize()
    {
        base.Initialize();
        // With CurrentPuzzleStep 0 nothing runs, and with 1 only LoadStep1 runs.
        for(int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }
    
    private void LoadStep1()
    {
        CSPosition = 1;
        GetComponentInChildren<Animator>().enabled = true;
        // Plays the opening animation at four times speed when restoring instead of at normal
        // pace.
        GetComponentInChildren<Animator>().speed = 4.0f;
        if (FindObjectOfType<CorruptedSoulAnims>() != null)
        {
            FindObjectOfType<CorruptedSoulAnims>().MoveToTable1Save();
        }
        foreach (GemPuzzle gem in FindObjectsOfType<GemPuzzle>())
        {
            gem.Activate();
        }
        // Deferred to a coroutine so the saved view is checked a frame later.
        StartCoroutine(CheckDisabledView());
    }
    [SerializeField]
    AudioClip part2Sound;
    int placed = 0;
    int pressed = 0;
    [SerializeField]
    private CameraNode zoomedOutNode;
    IEnumerator CheckDisabledView()
    {
        yield return null;
        Debug.Log(SettingsHolder.instance.MyCurrentView);
        Debug.Log(zoomedOutNode.name);
        // A save made while zoomed out is redirected to this puzzle's own node.
        if(SettingsHolder.instance.MyCurrentView == zoomedOutNode.name)
        {
            SettingsHolder.instance.MyCurrentView = myNode.name;
        }
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if(interactable is PlaceInteractable)
        {
            placed++;
        }
        if ((interactable is ButtonInteractable))
        {
            pressed++;
            // Disabling the button after one press keeps each press counted once.
            interactable.enabled = false;
        }
    }

    public void LightDoor(int index)
    {
        // The keyword must be enabled for the emission colour set next to show.
        doors[index].GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
        doors[index].GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.white * 1.3f);
    }

    public void PlayNewMusic()
    {
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(part2Sound, 0.1f, true));
    }

    public void OpenAnimation()
    {
        CSPosition = 1;
        CurrentPuzzleStep = 1;
        FindObjectOfType<PrinterCodeBehaviour>().BeeDone();
        GetComponentInChildren<Animator>().enabled = true;
        turnStatues.Play(GetComponent<AudioSource>());
        foreach (GemPuzzle gem in FindObjectsOfType<GemPuzzle>())
        {
            gem.Activate();
        }
    }

    public void openDoors()
    {
        foreach (Transform door in doors)
        {
            door.gameObject.SetActive(false);
        }
    }

    private IEnumerator MoveStatues()
    {
        backArrow.GetComponent<CameraZoomArrow>().enabled = false;
        backArrow.GetComponent<UnityEngine.UI.Image>().enabled = false;
        CameraManager3D.instance.CanZoomOut = false;
        CameraManager3D.instance.SetCameraNode(myNode,false,false,false);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, true);
        // Uses the second AudioSource, so the object needs at least two.
        turnStatuesCutscene.Play(GetComponents<AudioSource>()[1]);
        yield return new WaitForSeconds(0.5f);
        SearchLightPuzzle.instance.ReverseTelescope();
        for (int i = 0; i < 3; i++)
        {
            float lerptimer = 0;
            Color startColor = Color.black;
            while (lerptimer < 1)
            {
                // The timer rises three times per second of frame time, so each statue fades from
                // black to triple white in about a third of a second.
                lerptimer += Time.deltaTime * 3;
                statues[i].GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(startColor, Color.white * 3, lerptimer));
                // Statue i is paired with interactables[i] from the base class.
                interactables[i].GetComponent<HighlightGem>().DoSolutionHighlight();
                yield return new WaitForSeconds(Time.deltaTime);
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(0.2f);
        InteractionManager.instance.lastAction = E_Action.Interact;
        GetComponentInChildren<Animator>().enabled = false;
        yield return new WaitForSeconds(0.2f);
        // Doors start 0.2 s apart, and each RotateDoor runs about 8.8 s.
        StartCoroutine(RotateDoor(doors[0]));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(RotateDoor(doors[1]));
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(RotateDoor(doors[2]));
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForSeconds(1.0f);
        FindObjectOfType<DissolveCube>().StartFillCubeBlack();
        yield return new WaitForSeconds(7);
        // The fill starts 1.6 s after door 0, so 7 s later doors 0, 1 and 2 have spun about 8.6,
        // 8.4 and 8.2 s and are still slowing. This stops them before they are tweened back.
        StopAllCoroutines();
        doors[0].DORotate(Vector3.zero, 1.0f).SetEase(Ease.InCirc);
        doors[1].DORotate(Vector3.zero, 1.0f).SetEase(Ease.InCirc);
        doors[2].DORotate(Vector3.zero, 1.0f).SetEase(Ease.InCirc);
    }

    private IEnumerator RotateDoor(Transform Statue)
    {
        float speed = 180;
        float timer = 0;
        while (timer < 7)
        {
            
            Statue.Rotate(new Vector3(0, speed * Time.deltaTime));
            // Speed grows 1% per frame within 180 to 360 degrees per second, so at 60 fps it hits
            // the cap after about 70 frames.
            speed = Mathf.Clamp(speed * 1.010f, 180, 360);
            timer += Time.deltaTime;
            yield return null;
        }
        timer = 0;
        while(timer < 1.8f)
        {
            Statue.Rotate(new Vector3(0, speed * Time.deltaTime));
            // The slowdown divides by 1.025 each frame down to a floor of 60 degrees per second.
            speed = Mathf.Clamp(speed / 1.025f, 60, 360);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    public void GemCorrect(bool correct,int index)
    {
        gemCorrect[index] = correct;
        if (!correct)
        {
            noMistakes = false;
        }
        // Runs before the completion test so the creature still moves on the final gem.
        CheckForCSAnimation();
        if (gemCorrect[0] && gemCorrect[1] && gemCorrect[2])
        {
            if (noMistakes && AchievementManager.instance != null)
            {
                AchievementManager.instance.Level23DAchievement6();
            }
            StartCoroutine(MoveStatues());
            foreach (Transform door in doors)
            {
                // Each door must carry a GemPuzzle component.
                door.GetComponent<GemPuzzle>().DeactivateGems();
            }
        }
    }

    private void CheckForCSAnimation()
    {
        int total = 0;
        foreach(bool gem in gemCorrect)
        {
            if(gem)
            {
                total++;
            }
        }
        // Counts current true slots, so the first correct gem at position 1 moves the creature to
        // table 2. A gem turning wrong lowers the total but never moves the creature back.
        if(total == 1 && CSPosition == 1)
        {
            CorruptedSoulAnims.instance.MoveToTable2();
            CSPosition = 2;
        }
        if (total == 2 && CSPosition == 2)
        {
            CorruptedSoulAnims.instance.MoveToTable3();
            CSPosition = 3;
        }
    }
}
