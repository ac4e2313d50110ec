/*
 * Runs a three-step soup and diamond puzzle. A completed PlaceInteractable whose name contains "1"
 * sinks the soup and drops in a diamond (step 2). Any other completion shows the soup (step 1),
 * and picking up the diamond records step 3. Live play animates through InteractableCompleted,
 * RemoveSoup and DiamondPickedUp. Initialize rebuilds a saved step by replaying LoadStep1 onward
 * in order.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoupPuzzle : PuzzleBase
{
    [SerializeField] private SpriteRenderer soup;
    [SerializeField] private SpriteRenderer soupBubbles;
    [SerializeField] private SpriteRenderer soupPieces;
    [SerializeField] private SpriteRenderer diamond;
    [SerializeField] private SpriteRenderer diamondAlt;

    /// <summary>
    /// Holds GameTokenManager's id when a manager exists and stays 0 otherwise; only the value 1
    /// changes behaviour here.
    /// </summary>
    private int idVersion;

    public override void Initialize()
    {
        base.Initialize();
        // Step methods are run by index, so CurrentPuzzleStep must not exceed the three entries
        // added in Start. At step 3, LoadStep1, LoadStep2 and LoadStep3 run in turn, ending with
        // the diamond hidden.
        for (int x = 0; x < CurrentPuzzleStep; x++)
        {
            puzzleStepMethods[x].Invoke();
        }
    }

    //RUNS ON PUZZLE START
    protected override void Start()
    {
        //Set puzzle step methods
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

        base.Start();

        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // The swap runs after base.Start, so anything base.Start does with diamond uses the
        // serialized renderer.
        if(idVersion == 1)
        {
            diamond = diamondAlt;
        }
    }

    private void LoadStep1()
    {
        interactables[0].enabled = true;   //FIRST INTERACTIBLE ENABLED
        interactables[0].onInteractableComplete += InteractableCompleted;
        soup.enabled = true;
        soupBubbles.enabled = true;
        interactables[1].enabled = false;
        // The target y is read before the 0.2 shift down, so the tween rises back to the original
        // height while growing from 0.8 to full scale. The negative y scale keeps the sprite
        // flipped.
        float y = soup.transform.localPosition.y;
        soup.transform.localScale = new Vector3(0.8f, -0.8f, 1);
        soup.transform.DOScale(new Vector3(1, -1, 1), 0.4f).SetEase(Ease.OutCirc);
        soup.transform.localPosition -= Vector3.up * 0.2f;
        soup.transform.DOLocalMoveY(y, 0.4f).SetEase(Ease.OutCirc);
    }

    private void LoadStep2()
    {
        interactables[0].enabled = false;
        soup.transform.DOScale(new Vector3(0.8f, -0.8f, 1), 0.4f).SetEase(Ease.OutCirc);
        float y = soup.transform.localPosition.y;
        soup.transform.DOLocalMoveY(y - 0.2f, 0.4f).SetEase(Ease.OutCirc);
        // The soup renderer is turned off in the same frame the shrink tween starts, so a replay
        // shows the end state at once.
        soup.enabled = false;
        soupBubbles.enabled = false;
        soupPieces.enabled = true;
        diamond.GetComponent<SpriteRenderer>().enabled = true;
        diamond.transform.GetChild(0).gameObject.SetActive(true);
        diamond.GetComponent<PickUp2DInteractable>().enabled = true;

        //Move Diamond
        y = diamond.transform.localPosition.y; 
        // Starts the diamond 0.2 above its resting y and lets OutBounce drop it back over 0.5
        // seconds.
        diamond.transform.localPosition = diamond.transform.localPosition + Vector3.up * 0.2f;
        diamond.transform.DOLocalMoveY(y, 0.5f).SetEase(Ease.OutBounce);
        diamond.GetComponent<PickUpInteractable>().enabled = true;
        diamond.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;
    }

    private void LoadStep3()
    {
        diamond.GetComponent<PickUpInteractable>().enabled = false;
        diamond.GetComponent<SpriteRenderer>().enabled = false;
        diamond.transform.GetChild(0).gameObject.SetActive(false);
    }

    //Happens when an interactable has been completed
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Any completion that is not a PlaceInteractable named with "1" falls to the else branch
        // and places the soup again at step 1.
        if (interactable is PlaceInteractable && interactable.name.Contains("1"))
        {
            CurrentPuzzleStep = 2;
            StartCoroutine(RemoveSoup());
        }
        else
        {
            CurrentPuzzleStep = 1;

            PlaceSoup();
        }
    }

    /// <summary>
    /// Does the same as LoadStep1, except that interactables[1] is left as it is.
    /// </summary>
    private void PlaceSoup()
    {
        interactables[0].enabled = true;   //FIRST INTERACTIBLE ENABLED
        interactables[0].onInteractableComplete += InteractableCompleted;
        soup.enabled = true;
        soupBubbles.enabled = true;
        float y = soup.transform.localPosition.y;
        soup.transform.localScale = new Vector3(0.8f, -0.8f, 1);
        soup.transform.DOScale(new Vector3(1, -1, 1), 0.4f).SetEase(Ease.OutCirc);
        soup.transform.localPosition -= Vector3.up * 0.2f;
        soup.transform.DOLocalMoveY(y, 0.4f).SetEase(Ease.OutCirc);
    }

    private IEnumerator RemoveSoup()
    {
        // Defers the animation by one frame, until after the handler that started the coroutine
        // has returned.
        yield return null;
        
        soup.transform.DOScale(new Vector3(0.8f, -0.8f, 1), 0.4f).SetEase(Ease.OutCirc);
        float y = soup.transform.localPosition.y;
        soup.transform.DOLocalMoveY(y - 0.2f, 0.4f).SetEase(Ease.OutCirc);
        // Waiting the tween's 0.4 seconds lets the shrink and sink play out before the soup is
        // hidden and the diamond appears.
        yield return new WaitForSeconds(0.4f);
        soup.enabled = false;
        soupBubbles.enabled = false;
        soupPieces.enabled = true;
        diamond.GetComponent<SpriteRenderer>().enabled = true;
        diamond.transform.GetChild(0).gameObject.SetActive(true);
        diamond.GetComponent<PickUp2DInteractable>().enabled = true;

        //Move Diamond
        y = diamond.transform.localPosition.y;
        diamond.transform.localPosition = diamond.transform.localPosition + Vector3.up * 0.2f;
        diamond.transform.DOLocalMoveY(y, 0.5f).SetEase(Ease.OutBounce);
        diamond.GetComponent<PickUpInteractable>().enabled = true;
        diamond.GetComponent<PickUpInteractable>().onInteractableComplete += DiamondPickedUp;
    }

    private void DiamondPickedUp(bool pickedUp, InteractableBase gem)
    {
        // Ignores both arguments, so any completion of the diamond's PickUpInteractable moves to
        // step 3.
        CurrentPuzzleStep = 3;
    }
}
