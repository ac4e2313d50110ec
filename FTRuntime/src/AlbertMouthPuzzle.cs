/*
 * Runs a two-stage mouth puzzle: completing interactables[20] opens the mouth, then tapping five
 * teeth in actionTeeth order finishes it and picks up a tooth. Start fills the step loaders before
 * base.Start, and Initialize replays them to restore a saved CurrentPuzzleStep. The first twenty
 * interactables are subscribed only once the mouth is open, live through OpenMouth or on restore
 * through LoadStep1. currentIndex carries progress through the tooth sequence between completion
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AlbertMouthPuzzle : PuzzleBase
{
    [SerializeField] List<AlbertToothInteractable> actionTeeth;
    [SerializeField] List<AlbertToothInteractable> hintTeeth;
    [SerializeField] List<AlbertToothInteractable> actionTeethAlt;
    [SerializeField] List<AlbertToothInteractable> hintTeethAlt;
    [SerializeField] PickUp2DInteractable tooth;
    [SerializeField] GameObject closedMouth;
    [SerializeField] GameObject openMouth;
    [SerializeField] SpriteRenderer mouth;
    [SerializeField] Sprite mouth1;
    [SerializeField] Sprite mouth2;
    /// <summary>
    /// Position in the five-tooth sequence; 0 means nothing matched yet and 5 means solved.
    /// </summary>
    int currentIndex;
    bool readyToOpen = true;

    [SerializeField] AudioEvent openMouthEvent;
    [SerializeField] AudioEvent toothPickup;
    AudioSource myAudio;

    int idVersion;

    public override void Initialize()
    {
        base.Initialize();

        // Runs LoadStep1..LoadStepN for a saved step N, so step 2 applies both the opened mouth
        // and the removed tooth.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        closedMouth.SetActive(false);
        openMouth.SetActive(true);

        // Teeth only report completions after this subscription, so they are inert while the mouth
        // is shut.
        for (int i = 0; i < 20; i++)
        {
            interactables[i].onInteractableComplete += InteractableCompleted;
        }

        foreach (Renderer rend in ((PlaceInteractable)interactables[20]).RenderersToEnable)
        {
            ((SpriteRenderer)rend).enabled = true;
        }

        mouth.sprite = mouth1;
    }

    void LoadStep2()
    {
        mouth.sprite = mouth2;
        actionTeeth[4].gameObject.SetActive(false);
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        if(GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        // The alternate lists are swapped in before base.Start so that every later lookup uses the
        // chosen order.
        if(idVersion == 1)
        {
            actionTeeth = actionTeethAlt;
            hintTeeth = hintTeethAlt;
        }

        base.Start();

        myAudio = GetComponent<AudioSource>();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Any completion that fails this test, including index 20 itself when readyToOpen is
        // false, is checked against the tooth sequence below.
        if (interactables.IndexOf(interactable) == 20 && readyToOpen)
        {
            CurrentPuzzleStep = 1;
            openMouthEvent.Play(myAudio);
            StartCoroutine(OpenMouth());
            mouth.sprite = mouth1;
        }
        else
        {
            if (currentIndex < 5)
            {
                // Only the tooth at currentIndex advances; for example, with currentIndex 3,
                // tapping actionTeeth[3] makes it 4, and at 5 the puzzle completes.
                if (actionTeeth[currentIndex] == interactable)
                {
                    actionTeeth[currentIndex].Activate(false);
                    hintTeeth[currentIndex].Activate(true);

                    // The previous hint keeps bouncing until the next correct tap stops it.
                    if (currentIndex > 0)
                        hintTeeth[currentIndex - 1].StopBounce(false);

                    currentIndex++;

                    if (currentIndex == 5)
                    {
                        CompletePuzzle();
                    }
                }
                else
                {
                    // A wrong tooth restarts the sequence from the first tooth and stops every
                    // bounce.
                    currentIndex = 0;
                    foreach (var item in actionTeeth)
                    {
                        item.StopBounce(true);
                    }

                    foreach (var item in hintTeeth)
                    {
                        item.StopBounce(true);
                    }
                }
            }
        }
    }

    void CompletePuzzle()
    {
        CurrentPuzzleStep = 2;
        toothPickup.Play(myAudio);
        mouth.sprite = mouth2;
        actionTeeth[4].gameObject.SetActive(false);
        tooth.PickUp();
    }

    IEnumerator OpenMouth()
    {
        closedMouth.SetActive(false);
        openMouth.SetActive(true);
        openMouth.transform.localScale = new Vector3(1f, 1.1f, 1f);
        openMouth.transform.DOScale(1f, .55f).SetEase(Ease.OutBounce);
        // Waits one frame before subscribing the teeth, so taps are not counted in the frame the
        // mouth opens.
        yield return null;

        for (int i = 0; i < 20; i++)
        {
            interactables[i].onInteractableComplete += InteractableCompleted;
        }
    }

    public void ReadyToOpen()
    {
        readyToOpen = true;
    }
}
