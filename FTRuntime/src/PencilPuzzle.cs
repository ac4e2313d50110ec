/*
 * Runs a fill-in-the-blank choice among the puzzle's interactables. Each completed pick is
 * reported to BookPuzzle with whether its list index matches correctIndex, and a wrong pick slides
 * a mask over the chosen sprite for half a second. Only one pick stays shown at a time: the
 * previous pick is re-enabled, marked unfinished and hidden. The revealing handle and
 * selectedInteractable are shared so that a new wrong pick can cut short a running reveal and
 * restore that reveal's sprite. Start may swap the Localize term to altTerm and then forces a text
 * mesh rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using DG.Tweening;
using TMPro;

/// <summary>
/// This is the puzzle that has the player draw their own words
/// </summary>
public class PencilPuzzle : PuzzleBase
{
    /// <summary>
    /// Slot number passed to BookPuzzle.instance.Answer along with the right-or-wrong result.
    /// </summary>
    public int myIndex;
    /// <summary>
    /// Index into interactables of the right word, compared with the list index of the completed
    /// interactable.
    /// </summary>
    public int correctIndex;

    [SerializeField] private Transform mask;
    [SerializeField] private Localize altTranslate;
    [SerializeField] private string altTerm;

    /// <summary>
    /// Set only while SlowReveal runs, because the coroutine clears it at its end, so a non-null
    /// value means a reveal is still running.
    /// </summary>
    private Coroutine revealing;
    private InteractableBase selectedInteractable;

    //Set the translation to Alt term if it exists
    protected override void Start()
    {
        base.Start();
        if (GameTokenManager.instance.id == 1 && altTerm != "")
        {
            altTranslate.Term = altTerm;
        }

        //Translate the text
        if (altTranslate != null)
        {
            altTranslate.Term = altTranslate.Term;
            Debug.Log(altTranslate.FinalTerm);
            //Force text mesh pro to update since unity has issues with updating text when textMeshPro is not enabled
            altTranslate.GetComponent<TMP_Text>().ForceMeshUpdate(true, true);
        }
    }

    //When a pencil is draw, check to see if its the correct word.
    //If incorrect, then play reveal animation
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Stays -1 until the first pick, so there is no earlier choice to restore.
        if (currentIndex != -1)
        {
            interactables[currentIndex].enabled = true;
            interactables[currentIndex].SetIsFinished(false);
            interactables[currentIndex].GetComponent<SpriteRenderer>().enabled = false;
        }

        // Example: if correctIndex is 2 and the player picks interactables[2], Answer receives
        // true and no reveal plays.
        currentIndex = interactables.IndexOf(interactable);
        interactables[currentIndex].enabled = false;
        interactables[currentIndex].GetComponent<Collider>().enabled = true;
        interactables[currentIndex].GetComponent<SpriteRenderer>().enabled = true;

        //If incorrect and the pencil is active, play the reveal coroutine
        if (!BookPuzzle.instance.Answer(myIndex, currentIndex == correctIndex) && interactable.gameObject.activeSelf)
        {
            // Stopping the coroutine skips its own cleanup, so the tween is jumped to its end and
            // the earlier sprite's mask setting is reset here.
            if (revealing != null)
            {
                StopCoroutine(revealing);
                mask.DOComplete();
                selectedInteractable.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            }
            revealing = StartCoroutine(SlowReveal(interactable));
        }
    }

    private int currentIndex = -1;

    //Reveal animation
    private IEnumerator SlowReveal(InteractableBase interactable)
    {
        selectedInteractable = interactable;
        Book2DInteractable.instance.canInteractAgain = false;
        mask.gameObject.SetActive(true);
        mask.DOKill();
        // The mask starts one unit below the word, so the 0.5 second move sweeps it up onto the
        // word.
        mask.transform.position = interactable.transform.position - Vector3.up;

        interactable.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        mask.DOMove(interactable.transform.position, 0.5f);
        yield return new WaitForSeconds(0.5f);
        interactable.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

        Book2DInteractable.instance.canInteractAgain = true;
        mask.gameObject.SetActive(false);
        selectedInteractable = null;
        revealing = null;
    }

    //Turn off sprite masks
    protected override void OnEnable()
    {
        base.OnEnable();
        if (interactables.Count > 0)
        {
            interactables[0].GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            interactables[1].GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            interactables[2].GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            interactables[3].GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        }
    }
}
