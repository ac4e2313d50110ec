/*
 * Runs a board puzzle in which the player toggles circle cells on and off to match hidden
 * patterns. Each matched pattern releases an object that animates until clicked, then drops so it
 * can be picked up. Cell taps arrive through InteractableCompleted and eraser buttons through
 * CheckRemoveCircle; both flip entries in the shared activated list and rescore it against the
 * hammer, key and scroll patterns. The hammer pattern is only scored before key mode starts and
 * the key pattern only after, while the scroll pattern is scored throughout. Progress is kept in
 * CurrentPuzzleStep, and Initialize replays the LoadStep methods up to that step to rebuild the
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SchoolboardPuzzle : PuzzleBase
{
    [SerializeField]
    private Transform mask;
    /// <summary>
    /// One entry per circle cell, true when drawn. Index i matches interactables[i]. The list is
    /// filled in the interactables' order by LoadStep1 or RevealSchoolBoard and stays empty until
    /// one of them runs.
    /// </summary>
    private List<bool> activated = new List<bool>();
    /// <summary>
    /// Hammer target states for the 18 cells. A cell matches when activated[i] equals its entry,
    /// and the hammer test compares every entry.
    /// </summary>
    private List<bool> correctHammer = new List<bool> { false, true, false, false, false, true, false, false, true, false, true, true, false, false, true, true, true, false };
    /// <summary>
    /// Key target. Both key checks skip the last entry, so cell 17 may be in either state.
    /// </summary>
    private List<bool> correctKey = new List<bool> { true, false, false, false, false, true, false, false, false, false, false, true, true, false, false, false, true, true };
    /// <summary>
    /// Scroll target. As with the key, the last entry is never compared.
    /// </summary>
    private List<bool> correctScroll = new List<bool> { false, false, false, false, true, false, true, true, false, false, false, true, true, true, true, false, false, false };
    /// <summary>
    /// Running fade per cell, or null when idle. InteractableCompleted ignores taps on a cell while
    /// its slot is non-null, and FadeColor resets the slot to null when it finishes.
    /// </summary>
    private List<Coroutine> coroutines = new List<Coroutine>();
    /// <summary>
    /// Latches like this one, keyDone and scrollDone make each reward fire only once, even if its
    /// pattern is matched again.
    /// </summary>
    private bool hammerDone;
    private bool keyDone;
    [SerializeField] private GameObject hammer;
    [SerializeField] private GameObject dropHammer;
    [SerializeField] private GameObject dropScroll;
    [SerializeField] private GameObject scroll;
    [SerializeField] private GameObject scrollSmall;
    [SerializeField] private GameObject droppedScroll;
    [SerializeField] private GameObject otherBoard;
    [SerializeField] private GameObject hammerSmall;
    [SerializeField] private GameObject droppedHammer;
    [SerializeField] private GameObject key;
    [SerializeField] private GameObject dropKey;
    [SerializeField] private GameObject keySmall;
    [SerializeField] private GameObject dropKeySmall;
    [SerializeField] private List<Sprite> keySprites;
    /// <summary>
    /// Chooses which pattern cell taps are scored against: the hammer pattern while false, the key
    /// pattern once ActivateKey or LoadStep5 sets it.
    /// </summary>
    private bool keyActivated;
    private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent drawBoard;
    [SerializeField] private SimpleAudioEvent drawCircle;
    [SerializeField] private SimpleAudioEvent removeCircle;
    [SerializeField] private SimpleAudioEvent vibrateSymbol;
    [SerializeField] private SimpleAudioEvent hammerFall;
    [SerializeField] private SimpleAudioEvent keyFall;
    /// <summary>
    /// Eraser buttons, one per cell: removers[i] clears cell i in CheckRemoveCircle.
    /// </summary>
    [SerializeField]
    private List<ButtonInteractable> removers;
    private bool scrollDone;
    public override void Initialize()
    {
        base.Initialize();
        // Replays the loaders for every finished step. For CurrentPuzzleStep 3 this runs
        // LoadStep1, LoadStep2 and LoadStep3: LoadStep2 skips the hammer setup because 3 is not
        // below 3, while LoadStep3 drops the hammer because 3 is below 4.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    //Load up the interactables for step 1, reveal the schoolboard
    private void LoadStep1()
    {
        // Index 18 is the place that opens the board in InteractableCompleted. When loading past
        // that step it is disabled, and the board is shown at once rather than through
        // RevealSchoolBoard.
        interactables[18].enabled = false;
        otherBoard.SetActive(true);
        mask.DOLocalMoveX(15f, .1f);
        foreach (InteractableBase interactable in interactables)
        {
            // Same registration as RevealSchoolBoard: every other place gets a false entry in
            // activated and an empty coroutine slot. This assumes those interactables come before
            // index 18, so that list positions line up.
            if (interactable is PlaceInteractable && interactables.IndexOf(interactable) != 18)
            {
                interactable.enabled = true;
                interactable.onInteractableComplete += InteractableCompleted;
                activated.Add(false);
                coroutines.Add(null);
            }
        }
        foreach (ButtonInteractable ib in removers)
        {
            ib.onInteractableComplete += CheckRemoveCircle;
        }
    }
    //Load up interactables for step 2, reveal hammerdrop
    private void LoadStep2()
    {
        // hammerDone is set whatever the step, so the hammer pattern cannot fire again. The
        // shaking hammer is only rebuilt if it has not yet been clicked, which would set step 3.
        hammerDone = true;
        if (CurrentPuzzleStep < 3)
        {
            // The place component is removed, so a tap on the hammer clicks it instead of toggling
            // a cell.
            Destroy(hammer.GetComponent<PlaceInteractable>());
            hammer.GetComponent<ButtonInteractable>().enabled = true;
            hammer.GetComponent<ButtonInteractable>().onInteractableComplete += HammerClicked;
            // The eraser at index 17 is turned off once the hammer is out.
            removers[17].GetComponent<ButtonInteractable>().enabled = false;
            StartCoroutine(ShakeHammer());
        }
    }
    //Load up interactables for step 3, hammer dropped
    private void LoadStep3()
    {
        // The hammer is hidden for any later step, but the dropped hammer is shown only if it was
        // not yet picked up (step 4). The 0.1 s move puts it at rest almost at once, unlike the 1
        // s bounce in HammerClicked.
        hammerSmall.SetActive(false);
        hammer.SetActive(false);
        if (CurrentPuzzleStep < 4)
        {
            droppedHammer.SetActive(true);
            dropHammer.GetComponent<SpriteRenderer>().enabled = true;
            dropHammer.GetComponent<PickUpInteractable>().enabled = true;
            dropHammer.transform.DOLocalMoveY(-8.024f, .1f).SetEase(Ease.OutBounce);
            dropHammer.GetComponent<PickUpInteractable>().onInteractableComplete += HammerPickedUp;
        }
    }
    //Load Up interactables for step four, hammer picked up
    private void LoadStep4()
    {

    }
    //load up interactables for step five, reveal key drawings
    private void LoadStep5()
    {
        // Restores key scoring without fading the cells as ActivateKey does.
        keyActivated = true;
    }
    //step six, key done
    private void LoadStep6()
    {
        // Mirrors KeyDone without setting the step, and calls ShakeKey silently so no looping
        // vibrate sound starts on load.
        keyDone = true;
        removers[3].GetComponent<ButtonInteractable>().enabled = false;
        Destroy(key.GetComponent<PlaceInteractable>());
        key.GetComponent<ButtonInteractable>().enabled = true;
        key.GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
        key.GetComponent<ButtonInteractable>().onInteractableComplete += KeyClicked;
        StartCoroutine(ShakeKey(false));
    }
    //step seven, key dropped
    private void LoadStep7()
    {
        // Mirrors KeyClicked without sound or step change; the dropped key is only shown if it has
        // not been picked up (step 8).
        keySmall.SetActive(false);
        key.SetActive(false);
        if (CurrentPuzzleStep < 8)
        {
            dropKeySmall.SetActive(true);
            dropKey.GetComponent<SpriteRenderer>().enabled = true;
            dropKey.GetComponent<PickUpInteractable>().enabled = true;
            dropKey.transform.DOLocalMoveY(-8.151f, 1f).SetEase(Ease.OutBounce);
            dropKey.GetComponent<PickUpInteractable>().onInteractableComplete += KeyPicked;
        }
    }
    //finished
    private void LoadStep8()
    {

    }
    protected override void Start()
    {
        // Position i holds the loader for step i+1, which Initialize depends on when it invokes
        // the first CurrentPuzzleStep entries.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        // The audio source for board-wide sounds is taken from the first child, so that child must
        // carry an AudioSource.
        myAudio = transform.GetChild(0).GetComponent<AudioSource>();
        base.Start();
    }
    //Check if color should be erased
    private void CheckRemoveCircle(bool isFinished, InteractableBase interactable)
    {
        // Erasing before the cells are registered returns early instead of indexing an empty list.
        if (activated == null || activated.Count == 0)
        {
            return;
        }
        // The remover's position in removers is used as the cell index.
        int index = removers.IndexOf((ButtonInteractable)interactable);
        // Only a drawn cell is erased. It starts fading, is set to false, and the board is then
        // rescored.
        if (activated[index])
        {
            removeCircle.Play(interactables[index].GetComponent<AudioSource>());
            coroutines[index] = StartCoroutine(FadeColor(interactables[index].GetComponentInChildren<MeshRenderer>(), index));
            activated[index] = !activated[index];
            CheckPatterns();
        }
    }
    //Check the board against the hammer, key and scroll patterns
    private void CheckPatterns()
    {
        // Used after erasing. Instead of counting cells it compares prefixes: Take(18) for the
        // hammer and Take(17) for key and scroll. The last key and scroll entries are therefore
        // ignored here just as in InteractableCompleted.
        if (!keyActivated)
        {
            if (!hammerDone && activated.Take(correctHammer.Count).SequenceEqual(correctHammer))
            {
                HammerDone();
            }
        }
        else if (!keyDone && activated.Take(correctKey.Count - 1).SequenceEqual(correctKey.Take(correctKey.Count - 1)))
        {
            KeyDone();
        }
        if (!scrollDone && activated.Take(correctScroll.Count - 1).SequenceEqual(correctScroll.Take(correctScroll.Count - 1)))
        {
            ScrollDone();
        }
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // The opening place at index 18 starts step 1 and the reveal; the reveal registers the
        // cells once it has finished.
        if (interactable is PlaceInteractable && interactables.IndexOf(interactable) == 18)
        {
            CurrentPuzzleStep = 1;
            otherBoard.SetActive(true);
            StartCoroutine(RevealSchoolBoard());
        }
        // Handles cell taps. A cell whose fade is still running is skipped, so a tap during its
        // roughly 0.2 s fade does nothing.
        if (interactable is PlaceInteractable && interactables.IndexOf(interactable) != 18 && coroutines[interactables.IndexOf(interactable)] == null)
        {
            bool active = !activated[interactables.IndexOf(interactable)];
            activated[interactables.IndexOf(interactable)] = active;
            if(active)
            {
                drawCircle.Play(interactable.GetComponent<AudioSource>());
            }
            else
            {
                removeCircle.Play(interactable.GetComponent<AudioSource>());
            }
            // Hammer scoring: all 18 cells must match, so correctCircles must reach 18.
            int correctCircles = 0;
            if (!keyActivated)
            {
                correctCircles = 0;
                for (int i = 0; i < correctHammer.Count; i++)
                {
                    if (activated[i] == correctHammer[i])
                    {
                        correctCircles++;
                    }
                }
                if (correctCircles == correctHammer.Count && !hammerDone)
                {
                    HammerDone();
                }
            }
            else
            {
                correctCircles = 0;
                // Key scoring: the last index always counts as correct, so 17 matching cells plus
                // that one give the required 18.
                for (int i = 0; i < correctKey.Count; i++)
                {
                    if (i != correctKey.Count - 1)
                    {
                        if (activated[i] == correctKey[i])
                        {
                            correctCircles++;
                        }
                    }
                    else
                    {
                        correctCircles++;
                    }
                }
                Debug.Log(correctCircles);
                if (correctCircles == correctKey.Count && !keyDone)
                {
                    KeyDone();
                }
            }

            // A drawn cell shows its clip at full opacity and plays it. A cleared cell fades out,
            // and its fade is recorded in coroutines.
            if (active)
            {
                interactable.GetComponentInChildren<MeshRenderer>().enabled = true;
                interactable.GetComponentInChildren<FTRuntime.SwfClip>().tint = Color.white;
                interactable.GetComponentInChildren<FTRuntime.SwfClipController>().Play(true);
            }
            else
            {
                coroutines[interactables.IndexOf(interactable)] = StartCoroutine(FadeColor(interactable.GetComponentInChildren<MeshRenderer>(), interactables.IndexOf(interactable)));
            }
            correctCircles = 0;
            // The scroll is scored on every tap, in hammer or key mode, with the same free last
            // entry.
            for (int i = 0; i < correctScroll.Count; i++)
            {
                if (i != correctScroll.Count - 1)
                {
                    if (activated[i] == correctScroll[i])
                    {
                        correctCircles++;
                    }
                }
                else
                {
                    correctCircles++;
                }
            }
            if (correctCircles == correctScroll.Count && !scrollDone)
            {
                ScrollDone();
            }
        }
    }
    //show scroll
    private void ScrollDone()
    {
        // Works like HammerDone, but also clears cell 13 at once and turns off its eraser. It does
        // not change CurrentPuzzleStep, and no LoadStep method rebuilds the scroll.
        scrollDone = true;
        Destroy(scroll.GetComponent<PlaceInteractable>());
        scroll.GetComponent<ButtonInteractable>().enabled = true;
        scroll.GetComponent<ButtonInteractable>().onInteractableComplete += ScrollClicked;
        removers[13].GetComponent<ButtonInteractable>().enabled = false;
        StartCoroutine(ShakeScroll());
        coroutines[13] = StartCoroutine(FadeColor(scroll.GetComponentInChildren<MeshRenderer>(), 13));
        activated[13] = false;
    }
    private IEnumerator ShakeScroll()
    {
        // Loops the vibrate sound and, every 0.1 s, tweens the scroll to a new random tilt between
        // -10 and 10 degrees until ScrollClicked hides it.
        myAudio.loop = true;
        vibrateSymbol.Play(myAudio, 0.2f);
        while (scroll.gameObject.activeSelf)
        {
            scroll.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(-10f, 10f)), .1f);
            yield return new WaitForSeconds(.1f);
        }
        yield break;
    }

    private void ScrollClicked(bool isFinished, InteractableBase interactable)
    {
        Debug.Log("Test");
        myAudio.loop = false;
        myAudio.Stop();
        hammerFall.Play(myAudio);
        // The volume is lowered after the fall sound starts and is not restored here.
        myAudio.volume = .05f;
        scrollSmall.SetActive(false);
        droppedScroll.SetActive(true);
        scroll.SetActive(false);
        dropScroll.GetComponent<SpriteRenderer>().enabled = true;
        dropScroll.GetComponent<PickupScrollInteractable>().enabled = true;
        dropScroll.GetComponent<PickupScrollInteractable>().onInteractableComplete += ScrollPickedUp;
        dropScroll.transform.DOLocalMoveY(-8.117f, 1f).SetEase(Ease.OutBounce);
    }
    private void ScrollPickedUp(bool picked, InteractableBase chalk)
    {
        // Picking up the scroll only triggers the achievement; puzzle steps are unaffected.
        AchievementManager.instance.Scroll4();
    }

    //hammer done
    private void HammerDone()
    {
        // Step 2 is stored first, so a reload runs LoadStep2 and rebuilds the shaking hammer.
        CurrentPuzzleStep = 2;
        hammerDone = true;
        Destroy(hammer.GetComponent<PlaceInteractable>());
        hammer.GetComponent<ButtonInteractable>().enabled = true;
        hammer.GetComponent<ButtonInteractable>().onInteractableComplete += HammerClicked;
        removers[17].GetComponent<ButtonInteractable>().enabled = false;
        StartCoroutine(ShakeHammer());
    }
    /// <summary>
    /// Same shake loop as ShakeScroll; it ends when HammerClicked hides the hammer.
    /// </summary>
    private IEnumerator ShakeHammer()
    {
        myAudio.loop = true;
        vibrateSymbol.Play(myAudio, 0.2f);
        while (hammer.gameObject.activeSelf)
        {
            hammer.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(-10f, 10f)), .1f);
            yield return new WaitForSeconds(.1f);
        }
        yield break;
    }
    private void HammerClicked(bool isFinished, InteractableBase interactable)
    {
        Debug.Log("Test");
        // Step 3 is stored before the animation, so a reload places the hammer on the floor
        // through LoadStep3.
        CurrentPuzzleStep = 3;
        myAudio.loop = false;
        myAudio.Stop();
        hammerFall.Play(myAudio);
        hammerSmall.SetActive(false);
        droppedHammer.SetActive(true);
        hammer.SetActive(false);
        dropHammer.GetComponent<SpriteRenderer>().enabled = true;
        dropHammer.GetComponent<PickUpInteractable>().enabled = true;
        dropHammer.GetComponent<PickUpInteractable>().onInteractableComplete += HammerPickedUp;
        dropHammer.transform.DOLocalMoveY(-8.024f, 1f).SetEase(Ease.OutBounce);
    }
    private void HammerPickedUp(bool picked, InteractableBase chalk)
    {
        CurrentPuzzleStep = 4;
    }

    //key done
    private void KeyDone()
    {
        CurrentPuzzleStep = 6;
        keyDone = true;
        removers[3].GetComponent<ButtonInteractable>().enabled = false;
        Destroy(key.GetComponent<PlaceInteractable>());
        key.GetComponent<ButtonInteractable>().enabled = true;
        // The cell handler is detached from the key's button, so a click only drops the key.
        key.GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
        key.GetComponent<ButtonInteractable>().onInteractableComplete += KeyClicked;
        StartCoroutine(ShakeKey());
    }
    /// <summary>
    /// Cycles through the first three keySprites every 0.05 s. count goes 0, 1, 2, 0, so keySprites
    /// needs at least three entries.
    /// </summary>
    private IEnumerator ShakeKey(bool makeSound = true)
    {
        if(makeSound)
        {
            myAudio.loop = true;
            vibrateSymbol.Play(myAudio, 0.2f);
        }
        int count = 0;
        SpriteRenderer keySpriteRenderer = key.GetComponent<SpriteRenderer>();
        while (key.gameObject.activeSelf)
        {
            keySpriteRenderer.sprite = keySprites[count];
            count = (count + 1) % 3;
            yield return new WaitForSeconds(.05f);
        }
        yield break;
    }

    private void KeyClicked(bool isFinished, InteractableBase interactable)
    {
        // Step 7 lets a reload show the dropped key through LoadStep7 until it is picked up.
        CurrentPuzzleStep = 7;
        myAudio.loop = false;
        myAudio.Stop();
        keyFall.Play(myAudio);
        keySmall.SetActive(false);
        dropKeySmall.SetActive(true);
        key.SetActive(false);
        dropKey.GetComponent<SpriteRenderer>().enabled = true;
        dropKey.GetComponent<PickUpInteractable>().enabled = true;
        dropKey.transform.DOLocalMoveY(-8.151f, 1f).SetEase(Ease.OutBounce);
        dropKey.GetComponent<PickUpInteractable>().onInteractableComplete += KeyPicked;
    }
    private void KeyPicked(bool yes, InteractableBase key)
    {
        // Final step: the first AlbertTalkPuzzle in the scene is told it can move, so one must
        // exist.
        CurrentPuzzleStep = 8;
        FindObjectOfType<AlbertTalkPuzzle>().ReadyToMove();
    }
    private IEnumerator RevealSchoolBoard()
    {
        SpriteMask mask = this.mask.GetComponent<SpriteMask>();
        drawBoard.Play(myAudio);
        // alphaCutoff rises by deltaTime/3 each frame, so the board appears over about three
        // seconds.
        for (float i = 0; i < 1f;)
        {
            i += Time.deltaTime / 3f;
            mask.alphaCutoff = i;
            yield return null;
        }
        yield return new WaitForSeconds(.3f);
        
        // Cells are registered only after the reveal and a 0.3 s pause, so taps before then do
        // nothing.
        foreach (InteractableBase interactable in interactables)
        {
            if (interactable is PlaceInteractable && interactables.IndexOf(interactable) != 18)
            {
                interactable.enabled = true;
                interactable.onInteractableComplete += InteractableCompleted;
                activated.Add(false);
                coroutines.Add(null);
            }
        }
        foreach (ButtonInteractable ib in removers)
        {
            ib.onInteractableComplete += CheckRemoveCircle;
        }
        yield break;
    }
    private IEnumerator FadeColor(MeshRenderer mesh, int index)
    {
        // Alpha drops by 5 per second. At 60 fps that is about 0.083 per frame, reaching 0 after
        // about 12 frames (0.2 s). The tint is then set to exactly 0 and the slot cleared, so the
        // cell accepts taps again.
        float alpha = 1f;
        while (alpha > 0)
        {
            mesh.GetComponent<FTRuntime.SwfClip>().tint = new Color(1f, 1f, 1f, alpha);
            alpha -= Time.deltaTime * 5f;
            yield return null;
        }
        mesh.GetComponent<FTRuntime.SwfClip>().tint = new Color(1f, 1f, 1f, 0f);
        coroutines[index] = null;
        yield break;
    }
    //Reveal keys after event in Albert Room
    public void ActivateKey()
    {
        // Runs only once. Cells 0 to 16 fade and are cleared, cell 17 is left as it is, and the
        // step is raised to 5 but never lowered before key scoring begins.
        if (!keyActivated)
        {
            for (int i = 0; i <= 16; i++)
            {
                if (interactables[i] != null && interactables[i].GetComponentInChildren<MeshRenderer>() != null)
                {
                    coroutines[i] = StartCoroutine(FadeColor(interactables[i].GetComponentInChildren<MeshRenderer>(), i));
                    activated[i] = false;
                }
            }
            if (CurrentPuzzleStep < 5)
            {
                CurrentPuzzleStep = 5;
            }

            keyActivated = true;
        }
    }

    public void HideAllSprites()
    {
        // The erasers are detached first, so no rescoring happens while cells are being cleared.
        foreach(ButtonInteractable button in removers)
        {
            button.onInteractableComplete -= CheckRemoveCircle;
        }
        mask.GetComponent<SpriteMask>().alphaCutoff = 0f;
        // Every ButtonInteractable in interactables fades and is cleared, so its position must
        // also exist in activated and coroutines.
        foreach (ButtonInteractable i in interactables.Where(i => i is ButtonInteractable))
        {
            coroutines[interactables.IndexOf(i)] = StartCoroutine(FadeColor(i.GetComponentInChildren<MeshRenderer>(), interactables.IndexOf(i)));
            activated[interactables.IndexOf(i)] = false;
        }
        otherBoard.SetActive(false);
        // The mask returns to 8.82, unlike the 15 used when the board is shown.
        mask.DOLocalMoveX(8.82f, .01f);

        for (int i = 0; i <= 16; i++)
        {
            if (interactables[i] && interactables[i].GetComponentInChildren<MeshRenderer>() != null)
            {
                coroutines[i] = StartCoroutine(FadeColor(interactables[i].GetComponentInChildren<MeshRenderer>(), i));
                activated[i] = false;
            }
        }
        // Cells 0 to 16 are finally disabled so the board stops reacting. The checks skip
        // destroyed entries, because Unity's null comparison treats those as null.
        for (int i = 0; i <= 16; i++)
        {
            if (interactables[i] != null)
            {
                interactables[i].enabled = false;
            }
        }
    }
}
