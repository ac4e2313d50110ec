/*
 * Runs a coffin puzzle of sixteen letter toggles. Each click on a letter flips its flag,
 * cross-fades its coloured sprite against a grey copy and plays that letter's own clip. When every
 * flag matches the target pattern, OpenCoffin turns the camera to the coffin and makes the lid
 * clickable; clicking the lid slides it away and swaps the old coffin model for the new one.
 * Initialize replays the step loaders up to CurrentPuzzleStep to restore saved progress. Returning
 * to this puzzle's own view clears all toggles.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlbertLetterPuzzle : PuzzleBase
{
    /// <summary>
    /// Current on/off state per letter, indexed in the same order as interactables and greyLetters.
    /// </summary>
    private List<bool> albertLetters = new List<bool>() { false, false, false, false, false, false, false,
        false, false, false, false, false, false, false, false, false };
    
    /// <summary>
    /// Target pattern; true at indices 1, 6, 7, 10, 11 and 13.
    /// </summary>
    private List<bool> correctLetters = new List<bool>() { false, true, false, false, false, false, true,
        true, false, false, true, true, false, true, false, false };

    /// <summary>
    /// Pattern swapped in by Start when the token manager's id is 1.
    /// </summary>
    private List<bool> correctLettersAlt = new List<bool>() { true, false, false, false, true, true, false, false, true, false, false, false, true, false, false, true };
    
    [SerializeField] private Camera2DView coffinView;

    [SerializeField] private GameObject coffinLid;

    [SerializeField] private GameObject coffinOld;

    [SerializeField] private GameObject coffinNew;

    [SerializeField] private Camera2DView myView;

    [SerializeField] private List<SpriteRenderer> greyLetters;

    private bool activated = false;

    [SerializeField] private AudioEvent openEvent;
    [SerializeField] private AudioEvent slideEvent;
    [SerializeField] private AudioEvent selectLetter;
    [SerializeField] private AudioEvent deselectLetter;
    
    private AudioSource myAudio;

    /// <summary>
    /// Stays 0 when GameTokenManager.instance is null, which keeps the default pattern.
    /// </summary>
    private int idVersion = 0;
    
    public override void Initialize()
    {
        base.Initialize();
        // Step 1 runs LoadStep1 only; step 2 runs LoadStep1 and then LoadStep2.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    /// <summary>
    /// Enables the letters and routes their completion events into this puzzle.
    /// </summary>
    void LoadStep1()
    {
        activated = true;
        foreach (InteractableBase interactable in interactables)
        {
            interactable.enabled = true;
            interactable.onInteractableComplete += InteractableCompleted;
        }
    }
    
    /// <summary>
    /// Restores the state after the lid has been removed, with no animation or sound.
    /// </summary>
    private void LoadStep2()
    {
        Destroy(coffinLid.GetComponent<ChangeCameraView2D>());
		coffinLid.gameObject.SetActive(false);
        coffinOld.SetActive(false);
        coffinNew.SetActive(true);
    }
    
    protected override void Start()
    {

        // Initialize indexes this list, so it is filled before base.Start().
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        base.Start();
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // Assigns the alternate list by reference, so later reads of correctLetters use the
        // alternate pattern.
        if (idVersion == 1)
        {
            correctLetters = correctLettersAlt;
        }
        
        myAudio = GetComponent<AudioSource>();

        CameraManager2D.instance.onViewChanged += CheckView;
    }

    /// <summary>
    /// Any change into myView wipes the player's selection.
    /// </summary>
    private void CheckView(Camera2DView view)
    {
        if (view == myView)
        {
            Reset();
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        ClickLetter(interactable);
    }

    /// <summary>
    /// Handles both letter clicks and the coffin lid click, told apart by membership in
    /// interactables.
    /// </summary>
    private void ClickLetter(InteractableBase interactable)
    {
        if (activated == false)
        {
            return;
        }

        // Only the lid, which OpenCoffin subscribed, is outside interactables.
        if (interactables.IndexOf(interactable) == -1)
        {
            slideEvent.Play(myAudio);
            StartCoroutine(MoveLid());
            coffinOld.SetActive(false);
            coffinNew.SetActive(true);
            return;
        }
        albertLetters[interactables.IndexOf(interactable)] = !albertLetters[interactables.IndexOf(interactable)];
        if (albertLetters[interactables.IndexOf(interactable)] == true)
        {
            interactable.GetComponent<AudioSource>().enabled = true;
            // Picks a random volume within the select event's range, then plays the clip at the
            // letter's own index.
            float vol = Random.Range(((SimpleAudioEvent)selectLetter).volume.minValue, ((SimpleAudioEvent)selectLetter).volume.maxValue);
            interactable.GetComponent<AudioSource>().volume = vol;
            interactable.GetComponent<AudioSource>().PlayOneShot(((SimpleAudioEvent)selectLetter).clips[interactables.IndexOf(interactable)]);
            // DOKill stops any running fade first, so a quick re-click does not leave two tweens
            // fighting over the colour.
            greyLetters[interactables.IndexOf(interactable)].DOKill();
            greyLetters[interactables.IndexOf(interactable)].DOColor(new Color(1, 1, 1, 0), 1f).SetEase(Ease.OutCirc);
            interactable.GetComponent<SpriteRenderer>().DOKill();
            interactable.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 1), 0.5f).SetEase(Ease.OutCirc);
        }
        else
        {
            deselectLetter.Play(interactable.GetComponent<AudioSource>());
            greyLetters[interactables.IndexOf(interactable)].DOKill();
            greyLetters[interactables.IndexOf(interactable)].DOColor(new Color(1, 1, 1, 1), 0.2f).SetEase(Ease.OutCirc);
            interactable.GetComponent<SpriteRenderer>().DOKill();
            interactable.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 0.5f).SetEase(Ease.OutCirc);
        }
        // Counts positions where the flag equals the target. With every flag false, the default
        // pattern gives 10 of 16, because its six true positions mismatch.
        int correctCount = 0;
        for (int i = 0; i < albertLetters.Count; i++)
        {
            if (albertLetters[i] == correctLetters[i])
            {
                correctCount++;
            }
        }

        // Sixteen means every position matches; the step check stops the coffin from opening a
        // second time after step 2.
        if (correctCount == 16 && CurrentPuzzleStep < 2)
        {
            StartCoroutine(OpenCoffin());
        }
    }

    /// <summary>
    /// Same as LoadStep1, but it also sets the step to 1.
    /// </summary>
    public void Activate()
    {
        CurrentPuzzleStep = 1;
        activated = true;
        foreach (InteractableBase interactable in interactables)
        {
            interactable.enabled = true;
            interactable.onInteractableComplete += InteractableCompleted;
        }
    }
    
    /// <summary>
    /// The step is set before the waits, so clicks during them cannot start a second opening.
    /// </summary>
    IEnumerator OpenCoffin()
    {
        CurrentPuzzleStep = 2;
        CameraManager2D.instance.SetCameraNode(coffinView, E_ViewDirection.Back);
        
        // Brief pause after the camera move before the lid animates.
        yield return new WaitForSeconds(0.25f);
        
        Destroy(coffinLid.GetComponent<ChangeCameraView2D>());
        coffinLid.GetComponent<Animator>().enabled = true;
        openEvent.Play(myAudio);

        // The lid becomes clickable only after a further 0.25 s.
        yield return new WaitForSeconds(0.25f);
        
        coffinLid.GetComponent<ButtonInteractable>().enabled = true;
        coffinLid.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        coffinLid.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Snaps colours at once: the coloured sprites become transparent and the grey copies opaque.
    /// </summary>
    void Reset()
    {
        albertLetters = new List<bool>() { false, false, false, false, false, false, false,
            false, false, false, false, false, false, false, false, false };

        foreach (InteractableBase interactable in interactables)
        {
            interactable.GetComponent<SpriteRenderer>().DOKill();
            interactable.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            greyLetters[interactables.IndexOf(interactable)].DOKill();
            greyLetters[interactables.IndexOf(interactable)].color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Unsubscribes and disables the lid's button first, so the lid cannot trigger the slide twice.
    /// </summary>
    IEnumerator MoveLid()
    {
        coffinLid.GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
        coffinLid.GetComponent<Animator>().enabled = false;
        coffinLid.GetComponent<ButtonInteractable>().enabled = false;
        coffinLid.GetComponent<Collider>().enabled = true;
        float i = 0;
        Vector3 defaultPos = coffinLid.transform.localPosition;
        // The offset grows by 1.5 units per second, so it takes about 3.3 s to reach 5 units below
        // the starting position.
        while (i < 5)
        {
            coffinLid.transform.localPosition = defaultPos - Vector3.up * i;
            i += Time.deltaTime * 1.5f;
            yield return null;
        }
        
        // Hidden at the end, matching the state that LoadStep2 restores.
        coffinLid.gameObject.SetActive(false);
    }
}
