/*
 * Drives a five-step chess puzzle: the pieces are placed on two slots, the piece on the board is
 * played, and then a coin is revealed and collected. Progress is kept in CurrentPuzzleStep from
 * PuzzleBase. During play it moves forward in InteractableCompleted, Complete and CoinPickedUp. On
 * load, Initialize replays the LoadStep methods in order to rebuild the scene for the saved step,
 * so Start must fill puzzleStepMethods before anything indexes it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class AlbertChessPuzzle : PuzzleBase
{
    [SerializeField] GameObject blackPiece;
    [SerializeField] GameObject whitePiece;
    [SerializeField] GameObject coinThingy;
    
    /// <summary>
    /// Set once a slot's piece is shown. The board interaction on blackPiece is activated only when
    /// both flags are true, whichever slot was filled first.
    /// </summary>
    bool whiteDone;
    bool blackDone;

    [SerializeField] SimpleAudioEvent hatchOpen;

    public override void Initialize()
    {
        base.Initialize();

        // Runs loaders 0 to CurrentPuzzleStep-1. For example, saved step 4 runs LoadStep1 to
        // LoadStep4: the first two skip themselves because their step check fails, and LoadStep3
        // restores both slots.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        // Only step 1 means interactables[0] alone was filled. At step 2 that slot is still empty,
        // and from step 3 on LoadStep3 restores both slots itself.
        if (CurrentPuzzleStep == 1)
        {
            //activate the black chess piece and the place interactable for the white chess piece
            blackDone = true;
            blackPiece.SetActive(true);
            PlaceInteractable whitePlace = interactables[0] as PlaceInteractable;
            foreach (var renderer in whitePlace.RenderersToEnable)
            {
                renderer.enabled = true;
            }
            // The slot's renderers now show the placed piece while its interactable component is
            // switched off.
            interactables[0].enabled = false;
        }
    }

    void LoadStep2()
    {
        // Mirrors LoadStep1 for interactables[1], and applies only when that slot alone has been
        // filled.
        if (CurrentPuzzleStep == 2)
        {
            PlaceInteractable blackPlace = interactables[1] as PlaceInteractable;
            foreach (var renderer in blackPlace.RenderersToEnable)
            {
                renderer.enabled = true;
            }
            interactables[1].enabled = false;
            whitePiece.SetActive(true);
            whiteDone = true;
        }
    }

    void LoadStep3()
    {
        PlaceInteractable whitePlace = interactables[0] as PlaceInteractable;
        foreach (var renderer in whitePlace.RenderersToEnable)
        {
            renderer.enabled = true;
        }
        PlaceInteractable blackPlace = interactables[1] as PlaceInteractable;
        foreach (var renderer in blackPlace.RenderersToEnable)
        {
            renderer.enabled = true;
        }
        interactables[0].enabled = false;
        interactables[1].enabled = false;

        blackDone = true;
        blackPiece.SetActive(true);
        whitePiece.SetActive(true);
        whiteDone = true;

        // At step 3 the board is reached but not solved, so the piece's interactable is
        // reactivated. From step 4 on, LoadStep4 puts it in its final state instead.
        if (CurrentPuzzleStep < 4)
        {
            blackPiece.GetComponent<AlbertChessInteractable>().activated = true;
            blackPiece.GetComponent<AlbertChessInteractable>().Reset(true);
        }
    }

    void LoadStep4()
    {
        blackPiece.GetComponent<AlbertChessInteractable>().SetFinal();

        coinThingy.SetActive(true);
        // Uses the same X that Complete tweens to over 0.4 s, but over only 0.1 s, so a reload
        // puts the coin in its revealed spot almost at once.
        coinThingy.transform.DOLocalMoveX(2.132f, 0.1f);

        // The pickup is re-armed only while the coin has not been taken. At step 5, LoadStep5
        // hides it instead.
        if (CurrentPuzzleStep < 5)
        {
            coinThingy.GetComponentInChildren<PickUpInteractable>().enabled = true;
            coinThingy.GetComponentInChildren<PickUpInteractable>().onInteractableComplete += CoinPickedUp;
        }
    }

    void LoadStep5()
    {
        // Hides the collected coin's sprite and first child while leaving coinThingy active.
        coinThingy.GetComponentInChildren<PickUpInteractable>().GetComponent<SpriteRenderer>().enabled = false;
        coinThingy.GetComponentInChildren<PickUpInteractable>().transform.GetChild(0).gameObject.SetActive(false);
    }

    protected override void Start()
    {
        // List order is the step order: index i restores what step i+1 set up.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);

        base.Start();
    }

    void CoinPickedUp(bool picked, InteractableBase coin)
    {
        // Both arguments are ignored, so any completion of the subscribed pickup moves the puzzle
        // to step 5.
        CurrentPuzzleStep = 5;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        //0 is black piece
        if(interactables.IndexOf(interactable) == 0)
        {
            //set step
            if(CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 1;
            }
            else
            {
                // Reached when the other slot was filled first. For example, filling index 1 gives
                // step 2, and then filling index 0 gives step 3.
                CurrentPuzzleStep = 3;
            }
            //activate black, after white is placed
            blackDone = true;
            blackPiece.SetActive(true);
            if(whiteDone)
            {
                // Both pieces are now placed, so the board interaction starts in the same
                // Reset(true) state that LoadStep3 restores on reload.
                blackPiece.GetComponent<AlbertChessInteractable>().activated = true;
                blackPiece.GetComponent<AlbertChessInteractable>().Reset(true);
            }
        }
        //1 is white piece
        if(interactables.IndexOf(interactable) == 1)
        {
            //set step
            if(CurrentPuzzleStep == 0)
            {
                CurrentPuzzleStep = 2;
            }
            else
            {
                CurrentPuzzleStep = 3;
            }
            //activate white, after black is placed
            whitePiece.SetActive(true);
            whiteDone = true;
            if(blackDone)
            {
                blackPiece.GetComponent<AlbertChessInteractable>().activated = true;
                blackPiece.GetComponent<AlbertChessInteractable>().Reset(true);
            }
        }
        //2 is black arm
        if(interactables.IndexOf(interactable) == 2)
        {
            //activate black arm
            blackPiece.GetComponent<AlbertChessInteractable>().Reset(false);
            blackPiece.GetComponent<AlbertChessInteractable>().activated = true;
        }
    }

    public IEnumerator Complete()
    {
        //activate chess
        CurrentPuzzleStep = 4;

        // Complete is a coroutine and only runs through StartCoroutine. CurrentPuzzleStep becomes
        // 4 at once, and the hatch sound and coin follow three seconds later.
        yield return new WaitForSeconds(3f);

        //open secret door
        hatchOpen.Play(GetComponent<AudioSource>());
        
        //activate pickup
        coinThingy.SetActive(true);
        coinThingy.transform.DOLocalMoveX(2.132f, 0.4f);

        coinThingy.GetComponentInChildren<PickUpInteractable>().enabled = true;
        // Makes the same subscription as LoadStep4 on reload, so picking up the coin finishes the
        // puzzle.
        coinThingy.GetComponentInChildren<PickUpInteractable>().onInteractableComplete += CoinPickedUp;
    }
}
