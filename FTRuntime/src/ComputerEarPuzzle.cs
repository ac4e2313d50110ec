/*
 * Drives a four-button computer screen through several phases. The phases are a gear hint, a
 * start-up, a six-press directional password, a maze walked with the same buttons, and finally an
 * ear that drops once the camera reaches earView. A set of boolean flags decides which phase a
 * press belongs to; coroutines flip them as each screen transition finishes. Transitions swap
 * screens under a SpriteMask, stepping through spriteMaskSprites or its reversed copy. A
 * GameTokenManager id of 1 switches to the alternate solution, start point, edge and code sprite.
 * Initialize replays LoadStep1 and LoadStep2 to restore the logged-in and maze-done states.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComputerEarPuzzle : PuzzleBase
{
    bool startingUp;
    bool startedUp;
    bool loggedin;
    [SerializeField] GameObject gearHintScreen;
    [SerializeField] GameObject startUpScreen;
    [SerializeField] List<SpriteRenderer> passwordDots;
    [SerializeField] Sprite dot;
    [SerializeField] Sprite arrow;
    bool gearsShowing;
    bool gearsShown;
    bool mazeDone;
    [SerializeField] GameObject gridScreen;
    [SerializeField] Transform hook;
    [SerializeField] MazePoint startPoint;
    [SerializeField] MazePoint startPointAlt;
    MazePoint currentPoint;
    [SerializeField] GameObject EarScreen;
    [SerializeField] MazePoint edge;
    [SerializeField] MazePoint edgeAlt;
    [SerializeField] List<GameObject> rewards;
    [SerializeField] GameObject ear;
    [SerializeField] Camera2DView earView;
    [SerializeField] List<Sprite> spriteMaskSprites;
    [SerializeField] SpriteMask mask;
    [SerializeField] Transform earPC;
    [SerializeField] List<GameObject> shadowSprites;
    [SerializeField] List<GameObject> presserSprites;
    Coroutine blinkingHook;
    /// <summary>
    /// Holds one press-animation routine per button, indexed by the button's position in
    /// interactables, so that position must stay below 4.
    /// </summary>
    Coroutine[] pressRoutines = new Coroutine[4];
    List<Sprite> spriteMaskSpritesReversed;
    int amountReward = 0;
    /// <summary>
    /// Each entry is the button index expected at that password position. Button 0 also moves down
    /// in the maze, 1 left, 2 up and 3 right.
    /// </summary>
    List<int> solution = new List<int>() { 1, 2, 2, 0, 1, 2 };
    List<int> currentIndexes = new List<int>();
    int idVersion;
    List<int> solutionAlt = new List<int>() { 3, 1, 1, 2, 3, 0 };
    [SerializeField] AudioSource hummSource;
    [SerializeField] SimpleAudioEvent hummEvent;
    [SerializeField] SimpleAudioEvent MazeStepEvent;
    [SerializeField] SimpleAudioEvent MazeFindEvent;
    [SerializeField] SimpleAudioEvent MazeFailEvent;
    [SerializeField] SimpleAudioEvent earDrop;
    [SerializeField] SimpleAudioEvent earDropBig;
    [SerializeField] SpriteRenderer codeRenderer;
    [SerializeField] Sprite altCode;
    AudioSource myAudio;
    /// <summary>
    /// Counts successful maze steps, so that stepIndex % 2 alternates between two step clips.
    /// </summary>
    int stepIndex = 0;
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
            puzzleStepMethods[i]();
    }
    void LoadStep1()
    {
        loggedin = true;
        startedUp = true;
        gearsShown = true;
        mask.sprite = null;
        gridScreen.SetActive(true);
        startUpScreen.SetActive(false);
    }
    void LoadStep2()
    {
        mazeDone = true;
        EarScreen.SetActive(true);
        for (int i = 0; i < 5; i++)
            earPC.transform.localPosition -= Vector3.up * 0.5f;
        // Leaves the last covering mask frame in place, matching the state LayerOnMask ends in.
        // spriteMaskSpritesReversed is only built at the end of Start, so this must run after
        // Start.
        mask.sprite = spriteMaskSpritesReversed[spriteMaskSpritesReversed.Count - 1];
        gridScreen.SetActive(false);
        earDropBig.Play(ear.transform.GetChild(0).GetComponent<AudioSource>(), 0);
        ear.SetActive(true);
        // Same ear position as CheckEarView reaches, but tweened in 0.1s instead of 3s and without
        // waiting for the view.
        ear.transform.DOLocalMoveY(33.537f, 0.1f);
    }
    protected override void Start()
    {
        if (GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        // The swap happens before currentPoint is set from startPoint, so the maze begins at the
        // alternate start. If there is no manager, idVersion stays 0 and the default set is used.
        if (idVersion == 1)
        {
            edge = edgeAlt;
            solution = solutionAlt;
            codeRenderer.sprite = altCode;
            startPoint = startPointAlt;
        }
        StartCoroutine(BlinkSlider());
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        myAudio = GetComponent<AudioSource>();
        hummEvent.Play(hummSource, 0);
        base.Start();
        currentPoint = startPoint;
        spriteMaskSpritesReversed = new List<Sprite>();
        spriteMaskSpritesReversed.AddRange(spriteMaskSprites);
        spriteMaskSpritesReversed.Reverse();
    }
    IEnumerator BlinkSlider()
    {
        // Blinks forever on a 1s cycle: off for 0.3s, then on for 0.7s.
        while (true)
        {
            codeRenderer.enabled = false;
            yield return new WaitForSeconds(0.3f);
            codeRenderer.enabled = true;
            yield return new WaitForSeconds(0.7f);
        }
    }
    IEnumerator pressedButton(int index)
    {
        shadowSprites[index].GetComponent<SpriteRenderer>().enabled = false;
        presserSprites[index].SetActive(true);
        yield return new WaitForSeconds(0.2f);
        shadowSprites[index].GetComponent<SpriteRenderer>().enabled = true;
        presserSprites[index].SetActive(false);
    }
    bool clearing;
    IEnumerator DelayClear()
    {
        // Blocks password input for the 0.1s before the dots reset, so no press lands on a seventh
        // dot.
        clearing = true;
        yield return new WaitForSeconds(0.1f);
        clearing = false;
        currentIndexes.Clear();
        foreach (var dot in passwordDots)
            dot.sprite = this.dot;
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Cuts short this button's previous press animation so a rapid repeat restarts the 0.2s
        // press.
        if (pressRoutines[interactables.IndexOf(interactable)] != null)
            StopCoroutine(pressRoutines[interactables.IndexOf(interactable)]);

        // Presses during the start-up or gear-hint transitions are ignored entirely.
        if ((startingUp && !startedUp) || (gearsShowing && !gearsShown))
            return;
        pressRoutines[interactables.IndexOf(interactable)] = StartCoroutine(pressedButton(interactables.IndexOf(interactable)));
        // The very first press on any button only shows the gear hint.
        if (!gearsShowing && !gearsShown)
        {
            StartCoroutine(ShowGearHint());
            return;
        }
        else if (gearsShown && !startingUp && !startedUp && interactables.IndexOf(interactable) == 0)
        {
            StartCoroutine(StartUp());
            return;
        }

        else if (startedUp && !loggedin && !clearing)
        {
            // Marks the next dot with an arrow rotated by -90 degrees per button index. For
            // example, button 2 gives -180.
            passwordDots[currentIndexes.Count].sprite = arrow;
            passwordDots[currentIndexes.Count].transform.localEulerAngles = new Vector3(0, 0, -interactables.IndexOf(interactable) * 90);
            currentIndexes.Add(interactables.IndexOf(interactable));
            if (currentIndexes.Count == 6)
            {
                bool correct = false;
                int loopCount = 0;
                // Counts position-by-position matches, so only all six matching in order logs in.
                for (int i = 0; i < solution.Count; i++)
                {
                    if (currentIndexes[i] == solution[i])
                        loopCount++;
                }
                if (loopCount == solution.Count)
                {
                    correct = true;
                }
                // Login sets loggedin before its first yield, so the very next press already goes
                // to the maze branch.
                if (correct)
                    StartCoroutine(Login());
                else
                {
                    MazeFailEvent.Play(myAudio);
                    StartCoroutine(DelayClear());
                }
            }
        }
        else if (loggedin && !mazeDone)
        {
            if (interactables.IndexOf(interactable) == 0)
            {
                if (currentPoint.down != null)
                {
                    // Stepping onto the edge point is refused silently: there is no sound, no move
                    // and no reward check.
                    if (currentPoint.down == edge)
                        return;
                    stepIndex++;
                    myAudio.PlayOneShot(MazeStepEvent.clips[stepIndex % 2]);
                    currentPoint = currentPoint.down;
                }
                else
                {
                    // Moving where no neighbour exists counts as a failure. It restarts the hook
                    // blink and sends the hook back to startPoint.
                    MazeFailEvent.Play(myAudio);
                    if (blinkingHook != null)
                        StopCoroutine(blinkingHook);
                    blinkingHook = StartCoroutine(BlinkHook());
                    currentPoint = startPoint;
                }
                hook.position = currentPoint.transform.position;
            }

            if (interactables.IndexOf(interactable) == 1)
            {
                if (currentPoint.left != null)
                {
                    if (currentPoint.left == edge)
                        return;
                    stepIndex++;
                    myAudio.PlayOneShot(MazeStepEvent.clips[stepIndex % 2]);
                    currentPoint = currentPoint.left;
                }
                else
                {
                    MazeFailEvent.Play(myAudio);
                    if (blinkingHook != null)
                        StopCoroutine(blinkingHook);
                    blinkingHook = StartCoroutine(BlinkHook());
                    currentPoint = startPoint;
                }
                hook.position = currentPoint.transform.position;
            }

            if (interactables.IndexOf(interactable) == 2)
            {
                if (currentPoint.up != null)
                {
                    if (currentPoint.up == edge)
                        return;
                    stepIndex++;
                    myAudio.PlayOneShot(MazeStepEvent.clips[stepIndex % 2]);
                    currentPoint = currentPoint.up;
                }
                else
                {
                    MazeFailEvent.Play(myAudio);
                    if (blinkingHook != null)
                        StopCoroutine(blinkingHook);
                    blinkingHook = StartCoroutine(BlinkHook());
                    currentPoint = startPoint;
                }
                hook.position = currentPoint.transform.position;
            }

            if (interactables.IndexOf(interactable) == 3)
            {
                if (currentPoint.right != null)
                {
                    if (currentPoint.right == edge)
                        return;
                    stepIndex++;
                    myAudio.PlayOneShot(MazeStepEvent.clips[stepIndex % 2]);
                    currentPoint = currentPoint.right;
                }
                else
                {
                    MazeFailEvent.Play(myAudio);
                    if (blinkingHook != null)
                        StopCoroutine(blinkingHook);
                    blinkingHook = StartCoroutine(BlinkHook());
                    currentPoint = startPoint;
                }
                hook.position = currentPoint.transform.position;
            }

            // mazeReward is 1-based: a value of 2 blinks rewards[1]. Resetting it to -1 stops a
            // revisit from counting twice. The third reward finishes the maze.
            if (currentPoint.mazeReward != -1)
            {
                MazeFindEvent.Play(myAudio);
                StartCoroutine(BlinkReward(rewards[currentPoint.mazeReward - 1].transform.GetChild(0).gameObject));
                amountReward++;
                currentPoint.mazeReward = -1;
                if (amountReward == 3)
                {
                    StartCoroutine(MazeDone());
                }
            }
        }

    }
    IEnumerator BlinkHook()
    {
        var hookSprite = hook.GetComponent<SpriteRenderer>();
        hookSprite.enabled = false;
        yield return new WaitForSeconds(0.2f);
        hookSprite.enabled = true;
        yield return new WaitForSeconds(0.2f);
        hookSprite.enabled = false;
        yield return new WaitForSeconds(0.2f);
        hookSprite.enabled = true;
        // Cleared so the next failure knows no blink is running.
        blinkingHook = null;
    }
    IEnumerator BlinkReward(GameObject child)
    {
        // Toggles the reward seven times at 0.2s steps, 1.4s in all, and ends visible.
        child.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        child.SetActive(true);
    }
    IEnumerator ShowGearHint()
    {
        gearsShowing = true;
        gearHintScreen.SetActive(true);
        foreach (var text in gearHintScreen.GetComponentsInChildren<TMP_Text>())
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
            text.DOFade(1, 2);
        }
        // gearsShown only becomes true after the mask is fully revealed plus one frame. That is
        // what unlocks button 0 for start-up.
        yield return StartCoroutine(RevealMask());
        yield return null;
        gearsShown = true;
    }
    IEnumerator StartUp()
    {
        startingUp = true;
        yield return new WaitForSeconds(0.2f);
        foreach (var text in gearHintScreen.GetComponentsInChildren<TMP_Text>())
        {
            text.DOFade(0, 2);
        }
        yield return LayerOnMask();
        startUpScreen.SetActive(true);
        foreach (var text in startUpScreen.GetComponentsInChildren<SpriteRenderer>())
        {
            text.color = new Color(1, 1, 1, 0);
            text.DOFade(1, 2);
        }
        // This reveal is not awaited, so startedUp is set a frame later while the mask is still
        // opening. Password entry can begin during the reveal.
        StartCoroutine(RevealMask());
        yield return null;
        startedUp = true;
    }
    IEnumerator RevealMask()
    {
        foreach (var mask in spriteMaskSprites)
        {
            this.mask.sprite = mask;
            yield return new WaitForSeconds(0.15f);
        }
        // A null sprite uncovers the whole screen once all mask frames have played.
        this.mask.sprite = null;
    }
    IEnumerator LayerOnMask()
    {
        foreach (var mask in spriteMaskSpritesReversed)
        {
            this.mask.sprite = mask;
            yield return new WaitForSeconds(0.15f);
        }
    }
    IEnumerator Login()
    {
        MazeFindEvent.Play(myAudio);
        // The step is recorded at once, before any of the transition waits.
        CurrentPuzzleStep = 1;

        loggedin = true;
        yield return new WaitForSeconds(0.2f);
        foreach (var text in startUpScreen.GetComponentsInChildren<SpriteRenderer>())
        {
            text.DOFade(0, 2);
        }
        // Covers the old screen before the grid is shown; the grid then appears with the mask
        // cleared directly rather than revealed.
        yield return LayerOnMask();
        mask.sprite = null;
        gridScreen.SetActive(true);
        foreach (var grid in gridScreen.GetComponentsInChildren<SpriteRenderer>())
        {
            grid.color = new Color(1, 1, 1, 0);
            grid.DOFade(1, 2);
        }
        startUpScreen.SetActive(false);

    }
    IEnumerator MazeDone()
    {
        mazeDone = true;
        CurrentPuzzleStep = 2;
        foreach (var text in gridScreen.GetComponentsInChildren<SpriteRenderer>())
        {
            text.DOFade(0, 2);
        }
        yield return LayerOnMask();
        EarScreen.SetActive(true);
        foreach (var grid in EarScreen.GetComponentsInChildren<SpriteRenderer>())
        {
            grid.color = new Color(1, 1, 1, 0);
            grid.DOFade(1, 2);
        }
        yield return new WaitForSeconds(0.5f);
        earDrop.Play(myAudio);
        yield return new WaitForSeconds(1.5f);
        // Lowers earPC by 2.5 units in five 0.5 steps, 0.2s apart. LoadStep2 applies the same
        // offset instantly.
        for (int i = 0; i < 5; i++)
        {
            earPC.transform.localPosition -= Vector3.up * 0.5f;
            yield return new WaitForSeconds(0.2f);
        }
        gridScreen.SetActive(false);
        // The ear only drops once the player moves the camera to earView.
        CameraManager2D.instance.onViewChanged += CheckEarView;
    }
    void CheckEarView(Camera2DView view)
    {
        if (view == earView)
        {
            earDropBig.Play(ear.transform.GetChild(0).GetComponent<AudioSource>());
            ear.SetActive(true);
            // Unsubscribes on the first match, so the drop and the achievement happen once.
            CameraManager2D.instance.onViewChanged -= CheckEarView;
            ear.transform.DOLocalMoveY(33.537f, 3);
            if (AchievementManager.instance != null)
                AchievementManager.instance.Level22DAchievement1();
        }
    }
}
