/*
 * Runs a six-pane glass door puzzle: clicks on panes 0–5 flip flags in currentState, and each
 * click compares those flags against three target sets in turn, each match moving the clock
 * pointers to the next pattern. Start swaps in the Alt lists when the token id is 1 and registers
 * LoadStep1 so that Initialize can restore a solved door from a save. Activate must run before
 * pane clicks count. After the third match, OpenDoor turns the locks and waits for two things in
 * either order: the locks finishing their turn and the camera changing view. Whichever comes last
 * starts RestDoor, which slides the door open, swaps the music for a while and enables the new
 * camera views.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DoorInsidePuzzle : PuzzleBase
{
    /// <summary>
    /// Set in Awake, so it points to the most recently awakened puzzle.
    /// </summary>
    public static DoorInsidePuzzle instance;
    /// <summary>
    /// Indexed like interactables 0–5: pane i fades to alpha 0 when selected, to 0.7 when
    /// deselected, and back to white on reset.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> doorRenderers;
    /// <summary>
    /// Each solution list holds the pane indices that must be selected; every other pane must be
    /// unselected.
    /// </summary>
    [SerializeField] private List<int> solution1;
    [SerializeField] private List<int> solution2;
    [SerializeField] private List<int> solution3;
    /// <summary>
    /// One value per pointer, turned into a rotation of value × 30 degrees, so 3 gives 90°.
    /// </summary>
    [SerializeField] private List<int> solutionResult1;
    [SerializeField] private List<int> solutionResult2;
    [SerializeField] private List<int> solutionResult3;
    [SerializeField] private List<int> solutionResult4;
    /// <summary>
    /// These replace the matching main lists in Start when the token id is 1.
    /// </summary>
    [SerializeField] private List<int> solution1Alt;
    [SerializeField] private List<int> solution2Alt;
    [SerializeField] private List<int> solution3Alt;
    [SerializeField] private List<int> solutionResult1Alt;
    [SerializeField] private List<int> solutionResult2Alt;
    [SerializeField] private List<int> solutionResult3Alt;
    [SerializeField] private List<int> solutionResult4Alt;
    [SerializeField] private List<Transform> pointers;
    /// <summary>
    /// Rotated with the same index into the result lists as pointers, so each result list needs as
    /// many entries as the longer of the two pointer lists.
    /// </summary>
    [SerializeField] private List<Transform> pointersCopy;
    [SerializeField] private Transform doorLeft;
    [SerializeField] private Transform doorRight;
    [SerializeField] private Camera2DView zoomedOutView;
    [SerializeField] private Transform topLock;
    [SerializeField] private Transform botLock;
    [SerializeField] private Transform topLockOther;
    [SerializeField] private Transform botLockOther;
    [SerializeField] private ChangeCameraView2D oldView;
    [SerializeField] private List<ChangeCameraView2D> newViews;
    [SerializeField] private SpriteRenderer eyeCentre;
    [SerializeField] private SpriteRenderer eyeCentreSmall;
    /// <summary>
    /// Number of stages matched so far (0–3); stages 2 and 3 are only checked once the previous one
    /// has been reached.
    /// </summary>
    int progress;
    [SerializeField] private SimpleAudioEvent glassSelect;
    [SerializeField] private AudioEvent glassDeselect;
    [SerializeField] private AudioEvent doorOpen;
    [SerializeField] private AudioEvent clockChanged;
    [SerializeField] private AudioEvent screwTurn;
    [SerializeField] private AudioEvent glassReset;
    /// <summary>
    /// Pane and reset clicks are ignored while false; Activate sets it and OpenDoor clears it.
    /// </summary>
    private bool activated;
    [SerializeField] private Camera2DView thisView;
    /// <summary>
    /// Blink coroutines of the pointer sprites, stopped at the start of every SetPointers call so
    /// two blink sets never overlap.
    /// </summary>
    private List<Coroutine> routines = new List<Coroutine>();
    private List<Coroutine> routinesEye = new List<Coroutine>();
    /// <summary>
    /// One flag per pane, true meaning selected.
    /// </summary>
    private List<bool> currentState = new List<bool>() { false, false, false, false, false, false };
    private AudioSource myAudio;
    [SerializeField] private AudioClip doorAudio;
    [SerializeField] private AudioClip normalTrack;

    private int idVersion = 0;

    /// <summary>
    /// The door opens only once both flags are true; whichever of OpenDoor and Changed sets the
    /// second one starts RestDoor.
    /// </summary>
    private bool doneRotating;
    private bool hasZoomedOut;

    override protected void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Replays the restore method of each completed step; with CurrentPuzzleStep 1 this runs
        // LoadStep1.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    override protected void Start()
    {
        // Entry i restores the state reached after step i + 1. The list is filled before
        // base.Start runs.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        base.Start();

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1)
        {
            // Permute
            solution1 = solution1Alt;
            solution2 = solution2Alt;
            solution3 = solution3Alt;

            solutionResult1 = solutionResult1Alt;
            solutionResult2 = solutionResult2Alt;
            solutionResult3 = solutionResult3Alt;
            solutionResult4 = solutionResult4Alt;
        }
        myAudio = GetComponent<AudioSource>();
        StartCoroutine(SetPointers(solutionResult1, false));    
    }

    private void LoadStep1()
    {
        // Final lock angles, the same ones OpenDoor ends on.
        botLock.transform.eulerAngles = new Vector3(0, 0, 0);
        botLockOther.transform.eulerAngles = new Vector3(0, 0, 0);
        topLock.transform.eulerAngles = new Vector3(0, 0, 180);
        topLockOther.transform.eulerAngles = new Vector3(0, 0, 180);

        oldView.enabled = false;
        oldView.GetComponent<Collider>().enabled = false;

        // Open Doors
        float displacement = 0;
        Vector3 originalLeft = doorLeft.localPosition;
        Vector3 originalRight = doorRight.localPosition;
        // Nothing yields inside this loop, so it runs within one frame and the doors snap straight
        // to their open positions, 1.652 units along +x for doorLeft and −x for doorRight in local
        // space.
        while (displacement < 1.652f)
        {
            doorLeft.localPosition = originalLeft - Vector3.left * displacement;
            doorRight.localPosition = originalRight - Vector3.right * displacement;
            displacement += Time.deltaTime / 2;
        }

        // Enable Other View
        foreach (var view in newViews)
        {
            view.enabled = true;
        }

        // Runs one frame later, after the restore, so the view check sees the loaded current view.
        StartCoroutine(CheckDisabledView());
    }

    private IEnumerator CheckDisabledView()
    {
        yield return null;
        // Keeps a restored game from starting in the puzzle's close-up view.
        if (SettingsHolder.instance.MyCurrentView == thisView.name)
        {
            SettingsHolder.instance.MyCurrentView = zoomedOutView.name;
        }
    }


    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Index 7 is the door and is checked before activated, because OpenDoor clears activated
        // before enabling it.
        if (interactables.IndexOf(interactable) == 7)
        {
            interactables[7].enabled = false;
            StartCoroutine(RestDoor());
            return;
        }
        
        if (!activated) return;

        // Index 6 is the reset control: it shows the first pattern again without the clock sound
        // and clears every pane.
        if (interactables.IndexOf(interactable) == 6)
        {
            progress = 0;
            StartCoroutine(SetPointers(solutionResult1, false));
            glassReset.Play(myAudio, 0);
            Reset();
            return;
        }

        // Only indices 0–5 reach this line, matching the six entries of currentState.
        currentState[interactables.IndexOf(interactable)] = !currentState[interactables.IndexOf(interactable)];

        if (currentState[interactables.IndexOf(interactable)])
        {
            interactable.GetComponent<AudioSource>().PlayOneShot(glassSelect.clips[interactables.IndexOf(interactable)]);
            doorRenderers[interactables.IndexOf(interactable)].DOKill();
            doorRenderers[interactables.IndexOf(interactable)].DOColor(new Color(1, 1, 1, 0), 0.25f);
        }
        else
        {
            glassDeselect.Play(interactable.GetComponent<AudioSource>(), 0);
            doorRenderers[interactables.IndexOf(interactable)].DOKill();
            doorRenderers[interactables.IndexOf(interactable)].DOColor(new Color(1, 1, 1, 0.7f), 0.25f);
        }

        // These checks are separate ifs, so solution1 is tested on every click. At progress 2,
        // selecting exactly solution1 sets progress back to 1 and shows solutionResult2 again.
        if (CheckSolution(solution1))
        {
            progress = 1;
            StartCoroutine(DelayPointers(solutionResult2)); 
        }
        // Each match clears the panes 0.45 s later through DelayPointers, so the next pattern is
        // entered from an empty door.
        if (progress > 0 && CheckSolution(solution2))
        { 
            progress = 2;
            StartCoroutine(DelayPointers(solutionResult3));
        }
        if (progress > 1 && CheckSolution(solution3))
        {
            progress = 3;
            StartCoroutine(DelayPointers(solutionResult4));
            // Starts in the same call as the last pointer change, so the locks turn while the
            // final pattern appears.
            StartCoroutine(OpenDoor());
        }
    }

    private void Reset()
    {
        // A fresh list, so the flags start from all false no matter what was selected.
        currentState = new List<bool>() { false, false, false, false, false, false };

        foreach (var renderer in doorRenderers)
        {
            renderer.DOKill();
            renderer.DOColor(Color.white, 0.25f);
        }
    }

    private bool CheckSolution(List<int> solution)
    {
        for(int i = 0; i < currentState.Count; i++)
        {
            // Pane i passes only if it is selected exactly when i is in the list. For solution {0,
            // 3}, the state T,F,F,T,F,F matches, while any extra or missing pane fails. Duplicate
            // entries make no difference.
            if (solution.Contains(i) && currentState[i] || !solution.Contains(i) && !currentState[i])
            {
                continue;
            }
            return false;
        }
        return true;
    }

    private IEnumerator DelayPointers(List<int> indexes, bool playAudio = true)
    {
        StartCoroutine(SetPointers(indexes, playAudio));
        // The wait lets the selected pane's fade-out be seen before Reset clears it.
        yield return new WaitForSeconds(0.45f);
        Reset();
    }

    /// <summary>
    /// Takes about 0.8 s in total: the pointer sprites fade out, the pointers rotate, the sprites
    /// fade back to 0.8 and then start blinking. Each sprite is the first grandchild of its
    /// pointer.
    /// </summary>
    private IEnumerator SetPointers(List<int> indexes, bool playAudio = true)
    {
        foreach (var routine in routines)
        {
            StopCoroutine(routine);
        }

        if (playAudio)
        {
            clockChanged.Play(myAudio, 0);
        }

        foreach (var pointer in pointers) // Reset pointers
        {
            pointer.GetChild(0).GetChild(0).DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(1,1,1,0), 0.2f);
        }

        foreach (var pointer in pointersCopy) // Reset pointers
        {
            pointer.GetChild(0).GetChild(0).DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 0.2f);
        }

        yield return new WaitForSeconds(0.3f);
        StopPointerBlinks();

        foreach (var pointer in pointers)
        {
            pointer.DOKill();
            // Pointer i takes indexes[i] × 30 degrees around z, so 4 gives 120°.
            pointer.DORotate(new Vector3(0,0, indexes[pointers.IndexOf(pointer)] * 30), 0.2f).SetEase(Ease.OutCirc);
        }


        foreach (var pointer in pointersCopy)
        {
            pointer.DOKill();
            pointer.DORotate(new Vector3(0, 0, indexes[pointersCopy.IndexOf(pointer)] * 30), 0.2f).SetEase(Ease.OutCirc);
        }

        yield return new WaitForSeconds(0.3f);

        foreach (var pointer in pointers)
        {
            pointer.GetChild(0).GetChild(0).DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0.8f), 0.2f);
        }

        foreach (var pointer in pointersCopy)
        {
            pointer.GetChild(0).GetChild(0).DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOKill();
            pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0.8f), 0.2f);
        }

        yield return new WaitForSeconds(0.2f);
        StopPointerBlinks();

        foreach (var pointer in pointersCopy)
        {
            routines.Add(StartCoroutine(BlinkSprite(pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>())));
        }

        foreach (var pointer in pointers)
        {
            routines.Add(StartCoroutine(BlinkSprite(pointer.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>())));
        }
    }

    private void StopPointerBlinks()
    {
        foreach (var routine in routines)
        {
            StopCoroutine(routine);
        }
        routines.Clear();
    }

    private IEnumerator BlinkSprite(SpriteRenderer renderer)
    {
        // Runs until stopped or until the object is destroyed. Each half-cycle lasts a random
        // 0.4–0.6 s, so the sprites drift out of step.
        while (true)
        {
            float time = Random.Range(0.4f, 0.6f);
            renderer.DOColor(new Color(1, 1, 1, 0.95f), time);
            yield return new WaitForSeconds(time);
            time = Random.Range(0.4f, 0.6f);
            renderer.DOColor(new Color(1, 1, 1, 0.75f), time);
            yield return new WaitForSeconds(time);
        }
    }

    private IEnumerator OpenDoor()
    {
        // Drops the vignette handler set up in Activate and starts watching for the view change
        // the door waits for.
        CameraManager2D.instance.onViewChanged -= ReduceWhiteNoise;        
        CameraManager2D.instance.onViewChanged += Changed;
        // A save made from here on restores through LoadStep1.
        CurrentPuzzleStep = 1;
        activated = false;
        screwTurn.Play(myAudio, 0);

        FindObjectOfType<RoseMaskPuzzle>().DoorDone();
        FindObjectOfType<AlbertLetterPuzzle>().Activate();

        FindObjectOfType<SnowEffectBehaviour>().GetComponent<CanvasGroup>().DOFade(0, 0.1f);

        // Turns the locks 90° at 30°/s, about 3 s in all. The bottom locks go from 90 to 0 and the
        // top ones from −90 to −180. Afterwards the angles are set exactly, since 180 is the same
        // turn as −180.
        for (float rot = 0; rot < 90; rot += 30 * Time.deltaTime)
        {
            botLock.transform.eulerAngles = new Vector3(0, 0, 90 - rot);
            botLockOther.transform.eulerAngles = new Vector3(0, 0, 90 - rot);
            topLock.transform.eulerAngles = new Vector3(0, 0, -90 - rot);
            topLockOther.transform.eulerAngles = new Vector3(0, 0, -90 - rot);
            yield return null;
        }

        botLock.transform.eulerAngles = new Vector3(0, 0, 0);
        botLockOther.transform.eulerAngles = new Vector3(0, 0, 0);
        topLock.transform.eulerAngles = new Vector3(0, 0, 180);
        topLockOther.transform.eulerAngles = new Vector3(0, 0, 180);

        interactables[7].enabled = true;
        interactables[7].onInteractableComplete += InteractableCompleted;

        doneRotating = true;
        // If the view already changed during the turn, the door opens without moving the camera.
        if (hasZoomedOut)
        {
            CameraManager2D.instance.onViewChanged -= Changed;
            interactables[7].enabled = false;
            StartCoroutine(RestDoor(false));
        }
    }

    private void Changed(Camera2DView view)
    {
        oldView.enabled = false;
        oldView.GetComponent<Collider>().enabled = false;

        // Any view change after the solve counts. If the locks are still turning, OpenDoor
        // finishes the job instead.
        hasZoomedOut = true;
        if (doneRotating)
        {
            CameraManager2D.instance.onViewChanged -= Changed;
            interactables[7].enabled = false;
            StartCoroutine(RestDoor(true));
        }
    }

    private IEnumerator RestDoor(bool switchView = true)
    {
        // The door clip plays as level music, and normalTrack returns after one clip length.
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(doorAudio, 0.1f, true));

        doorOpen.Play(myAudio, 0);
        StartCoroutine(WaitChangeBackMusic(doorAudio.length));

        // Unsubscribing again keeps Changed from starting a second opening when RestDoor came from
        // interactable 7.
        CameraManager2D.instance.onViewChanged -= Changed;
        oldView.enabled = false;
        oldView.GetComponent<Collider>().enabled = false;

        if (switchView)
        {       
            CameraManager2D.instance.SetCameraNode(zoomedOutView, E_ViewDirection.Back);
        
            // Gives the camera move time to begin before the doors slide.
            yield return new WaitForSeconds(0.4f);
        }

        float displacement = 0;
        Vector3 originalLeft = doorLeft.localPosition;
        Vector3 originalRight = doorRight.localPosition;
        // Moves at 0.5 units/s, so the 1.652-unit slide takes about 3.3 s; each frame's position
        // is set before displacement grows, so the first frame shows the doors closed.
        while (displacement < 1.652f)
        {
            doorLeft.localPosition = originalLeft - Vector3.left * displacement;
            doorRight.localPosition = originalRight - Vector3.right * displacement;
            yield return null;
            displacement += Time.deltaTime / 2;
        }

        foreach (var view in newViews)
        {
            view.enabled = true;
        }
        MoodEnhancer2D.instance.DisableColor(1);
        MoodEnhancer2D.instance.DisableVignette(1);
    }

    private IEnumerator WaitChangeBackMusic(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(normalTrack, 0.1f, true));
    }

    public void Activate()
    {
        activated = true;
        eyeCentre.color = Color.white;
        eyeCentreSmall.color = Color.white;
        foreach (var pointer in pointers)
        {
            pointer.gameObject.SetActive(true);
        }
        // The eye sprites blink from this point on through routinesEye, separately from the
        // pointer blinks.
        routinesEye.Add(StartCoroutine(BlinkSprite(eyeCentre)));
        routinesEye.Add(StartCoroutine(BlinkSprite(eyeCentreSmall)));
        // Shows the first pattern without the clock sound.
        StartCoroutine(SetPointers(solutionResult1, false));
        CameraManager2D.instance.onViewChanged += ReduceWhiteNoise;
    }

    private void ReduceWhiteNoise(Camera2DView view)
    {
        if (view == thisView)
        {
            // The vignette is a 0.425 grey while this puzzle's view is shown and 0.85 grey in any
            // other view.
            MoodEnhancer2D.instance.LerpVignette(new Color(0.85f, 0.85f, 0.85f) / 2, 0.2f);
        }
        else
        { 
            MoodEnhancer2D.instance.LerpVignette(new Color(0.85f, 0.85f, 0.85f), 0.2f);
        }
    }
}
