/*
 * Runs a puzzle where three place interactables are filled in any order; CurrentPuzzleStep records
 * which pieces are placed and count how many. After all three are placed, the paper holder rises
 * and its button becomes active, and pressing it drops the paper and sets step 8; step 9 is set
 * from outside through LastCubePlaced. Each placement starts a short shake driven by Update.
 * Initialize restores a saved step through the LoadStep methods, most of which act only on an
 * exact step value.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlbertPartPuzzle : PuzzleBase
{
    /// <summary>
    /// Number of pieces placed; reaching 3 reveals the paper holder, so the loaders reset it to
    /// match the restored step.
    /// </summary>
    int count;
    [SerializeField] Transform paperHolder;
    [SerializeField] GameObject layingPaper;
    [SerializeField] List<Transform> shakeElements;
    /// <summary>
    /// Rest positions of shakeElements, index-aligned and recorded once in Start.
    /// </summary>
    List<Vector3> shakeElementsStarts = new List<Vector3>();
    [SerializeField] SpriteRenderer otherPaper;
    /// <summary>
    /// Seconds of shake remaining; Update jitters while positive and fades the audio once it goes
    /// below zero.
    /// </summary>
    float shakeTimer;
    [SerializeField] Transform otherHolder;

    [SerializeField] AudioEvent rumble;
    [SerializeField] AudioEvent popup;
    [SerializeField] AudioEvent paperDrop;
    AudioSource myAudio;

    [SerializeField] SpriteRenderer switchHintPage;
    [SerializeField] Sprite otherHintSprite;

    int idVersion;
    [SerializeField] Transform arrow;

    public override void Initialize()
    {
        base.Initialize();

        // Steps 1–6 each describe a different set of placed pieces rather than building on one
        // another, which is why LoadStep1–6 check for an exact step match.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        // Step 1 means only piece 0 is placed; the piece is shown filled and disabled so it cannot
        // be placed again.
        if (CurrentPuzzleStep == 1)
        {
            count = 1;

            interactables[0].enabled = false;
            interactables[0].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    void LoadStep2()
    {
        if (CurrentPuzzleStep == 2)
        {
            count = 1;

            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            count = 1;

            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    void LoadStep4()
    {
        if (CurrentPuzzleStep == 4)
        {
            // Step 4 is pieces 0 and 1 placed, so count is 2.
            count = 2;

            interactables[0].enabled = false;
            interactables[0].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                rend.enabled = true;
            }
            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    void LoadStep5()
    {
        if (CurrentPuzzleStep == 5)
        {
            // Step 5 is pieces 1 and 2 placed.
            count = 2;

            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[1]).RenderersToEnable)
            {
                rend.enabled = true;
            }
            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    void LoadStep6()
    {
        if (CurrentPuzzleStep == 6)
        {
            // Step 6 is pieces 0 and 2 placed.
            count = 2;

            interactables[0].enabled = false;
            interactables[0].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[0]).RenderersToEnable)
            {
                rend.enabled = true;
            }
            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = true;
            foreach (Renderer rend in ((PlaceInteractable)interactables[2]).RenderersToEnable)
            {
                rend.enabled = true;
            }
        }
    }

    /// <summary>
    /// Unguarded, so it also runs when restoring step 8 or 9: all three pieces are shown and the
    /// paper holder is put in its raised state.
    /// </summary>
    void LoadStep7()
    {
        count = 3;

        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;
        foreach (Renderer rend in ((PlaceInteractable)interactables[0]).RenderersToEnable)
        {
            rend.enabled = true;
        }
        interactables[1].enabled = false;
        interactables[1].GetComponent<SpriteRenderer>().enabled = true;
        foreach (Renderer rend in ((PlaceInteractable)interactables[1]).RenderersToEnable)
        {
            rend.enabled = true;
        }
        interactables[2].enabled = false;
        interactables[2].GetComponent<SpriteRenderer>().enabled = true;
        foreach (Renderer rend in ((PlaceInteractable)interactables[2]).RenderersToEnable)
        {
            rend.enabled = true;
        }

        otherHolder.localPosition = new Vector3(.021f, -1.29f, 0);
        // Sets y to -1.716 instantly, the same target the live tween moves to; for example, with y
        // at -0.5 this adds -1.216.
        paperHolder.transform.localPosition += Vector3.up * (-1.716f - paperHolder.transform.localPosition.y);
        paperHolder.GetComponent<ButtonInteractable>().enabled = true;
        // Subscribed here because the live subscription only happens when the third piece is
        // placed.
        paperHolder.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
    }

    void LoadStep8()
    {
        count = 3;

        otherHolder.GetChild(1).gameObject.SetActive(false);
        otherPaper.enabled = true;
        paperHolder.GetComponent<ButtonInteractable>().transform.GetChild(1).gameObject.SetActive(false);
        layingPaper.SetActive(true);
        // Replays the paper drop, which also runs on restore to step 9 because LoadStep8 is
        // unguarded.
        layingPaper.transform.DOLocalMoveY(-3.045f, .7f).SetEase(Ease.OutBounce);
        paperHolder.GetComponent<ButtonInteractable>().enabled = false;
    }

    void LoadStep9()
    {
        // Step 9 is entered from outside through LastCubePlaced; restoring it puts the golden cube
        // puzzle in its final position.
        FindObjectOfType<GoldenCubePuzzle>().SetFinalPosition();
    }

    protected override void Start()
    {
        if(GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        if(idVersion == 1)
        {
            arrow.localEulerAngles = new Vector3(0, 0, 180);
            switchHintPage.sprite = otherHintSprite;
        }

        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        puzzleStepMethods.Add(LoadStep9);

        // The step list must be filled before base.Start, whose work can include restoring the
        // saved step.
        base.Start();

        // Rest positions are captured after base.Start, so any position changes made during
        // base.Start are included in the rest state.
        foreach (var item in shakeElements)
        {
            shakeElementsStarts.Add(item.localPosition);
        }

        myAudio = GetComponent<AudioSource>();
    }

    public void LastCubePlaced()
    {
        CurrentPuzzleStep = 9;
    }

    void Update()
    {
        if (shakeTimer > 0)
        {
            foreach (var item in shakeElements)
            {
                // Each element jitters within 0.01 units of its recorded start, not of its last
                // jittered position, so it does not drift.
                item.localPosition = shakeElementsStarts[shakeElements.IndexOf(item)] + (Vector3)Random.insideUnitCircle * .01f;
            }

            shakeTimer -= Time.deltaTime;
        }
        else if (shakeTimer < 0)
        {
            myAudio.DOFade(0f, .2f);
            shakeTimer = 0;
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            // Transitions add the placed piece to the current set: 1={0}, 2={1}, 3={2}, 4={0,1},
            // 5={1,2}, 6={0,2}, 7=all; for example, step 2 plus piece 0 gives 4.
            if (interactables.IndexOf(interactable) == 0)
            {
                if (CurrentPuzzleStep == 0)
                {
                    CurrentPuzzleStep = 1;
                }
                else if (CurrentPuzzleStep == 2)
                {
                    CurrentPuzzleStep = 4;
                }
                else if (CurrentPuzzleStep == 3)
                {
                    CurrentPuzzleStep = 6;
                }
                else if (CurrentPuzzleStep == 5)
                {
                    CurrentPuzzleStep = 7;
                }
            }
            else if (interactables.IndexOf(interactable) == 1)
            {
                if (CurrentPuzzleStep == 0)
                {
                    CurrentPuzzleStep = 2;
                }
                else if (CurrentPuzzleStep == 1)
                {
                    CurrentPuzzleStep = 4;
                }
                else if (CurrentPuzzleStep == 3)
                {
                    CurrentPuzzleStep = 5;
                }
                else if (CurrentPuzzleStep == 6)
                {
                    CurrentPuzzleStep = 7;
                }
            }
            else
            {
                if (CurrentPuzzleStep == 0)
                {
                    CurrentPuzzleStep = 3;
                }
                else if (CurrentPuzzleStep == 1)
                {
                    CurrentPuzzleStep = 6;
                }
                else if (CurrentPuzzleStep == 2)
                {
                    CurrentPuzzleStep = 5;
                }
                else if (CurrentPuzzleStep == 4)
                {
                    CurrentPuzzleStep = 7;
                }
            }

            shakeTimer = 1;

            rumble.Play(myAudio, .2f);

            count++;

            // The third placement triggers the achievement, the clock effect and the rising paper
            // holder, whose button is then subscribed.
            if (count == 3)
            {
                if (AchievementManager.instance != null)
                {
                    AchievementManager.instance.Level12DAchievement2();
                }

                ClockTimePuzzle.instance.CanPlaySecondEffect();

                otherHolder.localPosition = new Vector3(.021f, -1.29f, 0);

                paperHolder.transform.DOLocalMoveY(-1.716f, .7f).SetEase(Ease.OutCirc);
                paperHolder.GetComponent<ButtonInteractable>().enabled = true;
                paperHolder.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
                popup.Play(paperHolder.GetComponent<AudioSource>());
            }
        }

        // The only ButtonInteractable subscribed in this code is the paper holder's button.
        if (interactable is ButtonInteractable)
        {
            CurrentPuzzleStep = 8;

            otherHolder.GetChild(1).gameObject.SetActive(false);
            otherPaper.enabled = true;
            interactable.transform.GetChild(1).gameObject.SetActive(false);
            layingPaper.SetActive(true);
            layingPaper.transform.DOLocalMoveY(-3.045f, .7f).SetEase(Ease.OutBounce);
            // Disabling the button keeps later presses from repeating step 8.
            interactable.enabled = false;
            StartCoroutine(DelayPaperSound());
        }
    }

    IEnumerator DelayPaperSound()
    {
        // Delay so the drop sound comes partway into the 0.7 second fall tween.
        yield return new WaitForSeconds(.2f);
        paperDrop.Play(myAudio);
    }
}
