/*
 * Runs a multi-step scene puzzle in which picking up an item, placing two coins and then a chain
 * of button presses move CurrentPuzzleStep through values up to 9. Each step's scene changes exist
 * twice: once live inside InteractableCompleted, and once as a LoadStepN method that Initialize
 * replays to rebuild a saved step. The count field links the two paths, because each placement or
 * button completion raises it and the load methods set it to the value the live path would have
 * reached. Several changes are deferred through coroutines, DOTween moves and
 * CameraManager2D.onViewChanged handlers that remove themselves after they fire.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AlbertCoinPuzzle : PuzzleBase
{
    /// <summary>
    /// Raised once per coin placement and once per button completion, and tested for 2, 3 and 4 to
    /// trigger the transformation, the coffin climb and the crawl. LoadStep4, 5 and 6 reset it to
    /// 2, 3 and 4 so that the next live event lands on the right value.
    /// </summary>
    int count;

    [SerializeField] List<GameObject> preta1;
    [SerializeField] List<GameObject> pretaOff;
    [SerializeField] List<GameObject> preta2;
    [SerializeField] List<GameObject> preta3;

    /// <summary>
    /// Index 4 is switched on at step 6 and off again at step 8 and in TurnOffPretas; all entries
    /// are disabled once the coins turn.
    /// </summary>
    [SerializeField] List<ChangeCameraView2D> views;

    [SerializeField] GameObject old;
    [SerializeField] GameObject firstNew;

    [SerializeField] GameObject secondNew;
    [SerializeField] GameObject shadow;

    [SerializeField] List<ChangeCameraView2D> viewsCS;
    [SerializeField] List<GameObject> oldHeaterStuff = new List<GameObject>();
    [SerializeField] List<GameObject> newHeaterStuff = new List<GameObject>();
    [SerializeField] ButtonInteractable pretaHeater;
    [SerializeField] ButtonInteractable pretaTable;
    [SerializeField] ButtonInteractable pretaCoffin;

    [SerializeField] AudioEvent pretaTransform;
    AudioSource myAudio;

    [SerializeField] SimpleAudioEvent RaiseFromCoffin;
    [SerializeField] SimpleAudioEvent ClimbOutCoffin;
    [SerializeField] SimpleAudioEvent Crawl;

    [SerializeField] AudioClip newDarkerAudio;

    [SerializeField] GameObject photoIda;
    [SerializeField] GameObject photoRose;
    [SerializeField] Sprite altPeekhole;
    [SerializeField] Sprite altMirror;
    [SerializeField] SpriteRenderer bloodImage;

    [SerializeField] GameObject peekholeCodeNormal;
    [SerializeField] GameObject peekholeCodeAlt;

    /// <summary>
    /// Stays 0 when no GameTokenManager exists; only the value 1 switches Start to the alternate
    /// photo, peekhole and mirror sprites.
    /// </summary>
    int idVersion;

    /// <summary>
    /// Counts completions of the button named "Image 2"; only every second one runs the reset
    /// branch.
    /// </summary>
    int talkCount;

    [SerializeField] Sprite coinTurnWhite;

    [SerializeField] List<GameObject> AlbertStuff;
    [SerializeField] List<GameObject> newObjects;

    [SerializeField] SpriteRenderer peekholeCodeBig;
    [SerializeField] SpriteRenderer peekholeCodeBigDone;
    [SerializeField] Animator newPretaAnim;
    [SerializeField] ChangeCameraView2D ear;

    /// <summary>
    /// TimeReady compares each new view against this one to decide when the clock effect may play.
    /// </summary>
    [SerializeField] Camera2DView lastView;

    /// <summary>
    /// Replays the load methods for every step already passed: with CurrentPuzzleStep 4, LoadStep1
    /// through LoadStep4 run in order. It indexes puzzleStepMethods, so Start must have filled that
    /// list before this runs.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        // Index i holds LoadStep(i+1), so step k restores the first k load methods and never the
        // one for a step not yet reached.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    /// <summary>
    /// Disables interactable 4 and hides its sprite for any saved step of 1 or more.
    /// </summary>
    void LoadStep1()
    {
        interactables[4].enabled = false;
        interactables[4].GetComponent<SpriteRenderer>().enabled = false;
    }

    void LoadStep2()
    {
        // At step 4 and beyond, LoadStep4 restores both coins itself, so this only restores the
        // single first coin when the save stopped at step 2.
        if (CurrentPuzzleStep == 2)
        {
            count = 1;
            interactables[0].enabled = false;
            interactables[0].GetComponent<SpriteRenderer>().enabled = true;
        }
    }
    /// <summary>
    /// Same guard as LoadStep2, for the case where coin 1 was placed first and the save stopped at
    /// step 3.
    /// </summary>
    void LoadStep3()
    {
        if (CurrentPuzzleStep == 3)
        {
            count = 1;
            interactables[1].enabled = false;
            interactables[1].GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// Rebuilds the state left after both coins were placed, skipping the sound, the music change
    /// and the 1.55 second delay of the live path. count 2 means the next button completion reaches
    /// 3.
    /// </summary>
    void LoadStep4()
    {
        count = 2;

        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;

        interactables[1].enabled = false;
        interactables[1].GetComponent<SpriteRenderer>().enabled = true;

        newPretaAnim.GetComponent<ChangeCameraView2D>().enabled = true;

        foreach (ChangeCameraView2D view in views)
        {
            view.enabled = false;
        }
        newPretaAnim.gameObject.SetActive(true);
        interactables[0].GetComponent<SpriteRenderer>().sprite = coinTurnWhite;
        interactables[1].GetComponent<SpriteRenderer>().sprite = coinTurnWhite;
        interactables[0].transform.DOScale(-0.2f, 0.1f);
        interactables[1].transform.DOScale(-0.2f, 0.1f);

        // From step 9 onward the color and vignette lerp is skipped.
        if (CurrentPuzzleStep < 9)
        {
            MoodEnhancer2D.instance.LerpSceneColor(new Color(0.68f, 0.6f, 0.59f), 2);
            MoodEnhancer2D.instance.LerpVignette(new Color(0, 0, 0, 0.6f), 2);
        }

        old.SetActive(false);
        firstNew.SetActive(true);

        // Subscribes at once, where the live path waits for a view change and then two seconds in
        // DelayButton.
        firstNew.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
    }
    /// <summary>
    /// count 3 matches the value after the first coffin button. The drop animation and its delayed
    /// subscription only replay when step 5 is the saved step.
    /// </summary>
    void LoadStep5()
    {
        count = 3;
        firstNew.SetActive(false);

        if (CurrentPuzzleStep == 5)
        {
            shadow.SetActive(true);
            secondNew.SetActive(true);
            secondNew.transform.DOLocalMoveY(0.861f, 1).SetEase(Ease.OutBounce);
            StartCoroutine(ActivateLater());
        }
    }
    void LoadStep6()
    {
        count = 4;

        // Below step 9 the new objects are shown again and the Achievement handler is attached to
        // newObjects[1].
        if (CurrentPuzzleStep < 9)
        {
            views[4].enabled = true;

            foreach (GameObject item in AlbertStuff)
            {
                item.SetActive(false);
            }

            newObjects[0].SetActive(true);
            newObjects[1].SetActive(true);
            newObjects[1].GetComponent<ButtonInteractable>().onInteractableComplete += Achievement;
        }
        // Only a save at exactly step 6 repositions the preta1 figures; later steps handle them in
        // their own load methods.
        if (CurrentPuzzleStep == 6)
        {
            secondNew.GetComponent<Animator>().enabled = true;
            foreach (GameObject item in preta1)
            {
                item.SetActive(true);
                item.GetComponent<Animator>().Play("StangAnim", -1, 0.01f);
                item.GetComponent<Animator>().Update(Time.deltaTime);
                item.GetComponent<Animator>().StopPlayback();
            }
        }

        foreach (GameObject item in pretaOff)
        {
            item.SetActive(false);
        }

        // Removing before adding keeps exactly one subscription, because Start attaches the same
        // handler to this child button.
        preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
        preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

        foreach (GameObject item in oldHeaterStuff)
        {
            item.SetActive(false);
        }

        foreach (GameObject item in newHeaterStuff)
        {
            item.SetActive(true);
        }
    }
    void LoadStep7()
    {
        if (CurrentPuzzleStep == 7)
        {
            foreach (GameObject item in preta2)
            {
                item.SetActive(true);
            }

            preta1[0].GetComponent<Animator>().enabled = true;

            foreach (ChangeCameraView2D view in viewsCS)
            {
                view.enabled = false;
            }

            // pretaTable is only filled live when "Image 22" completes, so after a reload it may
            // still be unset and this block is skipped.
            if (pretaTable != null)
            {
                pretaTable.enabled = true;

                pretaTable.onInteractableComplete -= InteractableCompleted;
                pretaTable.onInteractableComplete += InteractableCompleted;
                FindObjectOfType<PretaSoupTable>().Reset();
            }
        }
    }
    void LoadStep8()
    {
        foreach (GameObject item in preta3)
        {
            item.SetActive(true);
        }

        // pretaCoffin is filled on the second "Image 2" completion, so it may be null here.
        if (CurrentPuzzleStep == 8)
        {
            if (pretaCoffin != null)
            {
                FindObjectOfType<PretaTalk>().Reset();

                pretaCoffin.enabled = true;

                pretaCoffin.onInteractableComplete -= InteractableCompleted;
                pretaCoffin.onInteractableComplete += InteractableCompleted;
            }
            // Waits for the player to reach lastView before the clock puzzle's third effect is
            // allowed.
            CameraManager2D.instance.onViewChanged += TimeReady;
        }
    }
    /// <summary>
    /// Step 9 has no live counterpart here; it is the state that TurnOffPretas produces.
    /// </summary>
    void LoadStep9()
    {
        TurnOffPretas();
    }

    /// <summary>
    /// The variant sprites are applied before base.Start, and puzzleStepMethods is filled in step
    /// order because Initialize indexes it by step number.
    /// </summary>
    protected override void Start()
    {
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1)
        {
            photoIda.SetActive(false);
            photoRose.SetActive(true);
            preta3[0].GetComponent<SpriteRenderer>().sprite = altPeekhole;
            peekholeCodeBig.sprite = altPeekhole;
            peekholeCodeBigDone.sprite = altPeekhole;
            preta2[1].GetComponent<SpriteRenderer>().sprite = altMirror;
            bloodImage.sprite = altMirror;
            peekholeCodeNormal.SetActive(false);
            peekholeCodeAlt.SetActive(true);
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

        base.Start();
        // Removed and then added so that, combined with LoadStep6 and the count 4 branch, this
        // child button never ends up with two subscriptions.
        preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
        preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        myAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Registered when count reaches 2 and fires on the next view change, then removes itself so
    /// that the coffin swap happens only once.
    /// </summary>
    void ChangedBack(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= ChangedBack;
        old.SetActive(false);
        firstNew.SetActive(true);
        RaiseFromCoffin.Play(myAudio, 0);
        StartCoroutine(DelayButton());
    }

    /// <summary>
    /// Delays the first new figure's button subscription by two seconds, so presses during the rise
    /// animation are not counted.
    /// </summary>
    IEnumerator DelayButton()
    {
        yield return new WaitForSeconds(2);
        firstNew.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// After the one second bounce, the second figure's button is hooked up and the shadow is
    /// parented to it so that it follows later movement.
    /// </summary>
    IEnumerator ActivateLater()
    {
        yield return new WaitForSeconds(1);
        newPretaAnim.GetComponent<ChangeCameraView2D>().enabled = false;
        secondNew.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        shadow.transform.SetParent(secondNew.transform);
        Debug.Log(1);
    }

    /// <summary>
    /// Fires once: the button is disabled and the handler removed before the achievement is
    /// reported, and the report is skipped when no AchievementManager exists.
    /// </summary>
    void Achievement(bool done, InteractableBase bone)
    {
        bone.GetComponent<Animator>().enabled = true;
        newObjects[1].GetComponent<ButtonInteractable>().enabled = false;
        newObjects[1].GetComponent<ButtonInteractable>().onInteractableComplete -= Achievement;
        if(AchievementManager.instance != null)
        {
            AchievementManager.instance.Level12DAchievement6();
        }
    }

    IEnumerator DelaySoulClick()
    {
        yield return new WaitForSeconds(2);
        newPretaAnim.GetComponent<ChangeCameraView2D>().enabled = true;
    }

    /// <summary>
    /// Sorts completions by interactable type. Only ButtonInteractable completions reach
    /// base.InteractableCompleted: pickups return early and placements never call it.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if (interactable is PickUpInteractable)
        {
            // Only the first pickup moves step 0 to 1; any later pickup is ignored.
            if (CurrentPuzzleStep == 0) CurrentPuzzleStep = 1;
            return;
        }
        if (interactable is PlaceInteractable)
        {
            // The coin index decides the step. Example: coin 1 is placed at step 1, so count
            // becomes 1 and the step becomes 3; coin 0 is placed next at step 3, so it takes the
            // else branch, the step becomes 4 and count 2 starts the transformation.
            count++;
            if (interactables.IndexOf(interactable) == 0)
            {
                ear.enabled = false;
                if (CurrentPuzzleStep == 1)
                {
                    CurrentPuzzleStep = 2;
                }
                else
                {
                    StartCoroutine(DelaySoulClick());
                    CurrentPuzzleStep = 4;
                }
            }
            else if (interactables.IndexOf(interactable) == 1)
            {
                if (CurrentPuzzleStep == 1)
                {
                    CurrentPuzzleStep = 3;
                }
                else
                {
                    StartCoroutine(DelaySoulClick());
                    CurrentPuzzleStep = 4;
                }
            }

            // count reaches 2 only after both coins have been placed, because no button has been
            // counted yet.
            if (count == 2)
            {

                StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(newDarkerAudio, 0.25f, true, false));

                pretaTransform.Play(myAudio, 0);

                // ChangedBack waits for the next view change before swapping the figure in the
                // coffin.
                CameraManager2D.instance.onViewChanged += ChangedBack;
                foreach (ChangeCameraView2D view in views)
                {
                    view.enabled = false;
                }
                newPretaAnim.gameObject.SetActive(true);
                StartCoroutine(DelayTurnWhite());
                MoodEnhancer2D.instance.LerpSceneColor(new Color(0.68f, 0.6f, 0.59f), 2);
                MoodEnhancer2D.instance.LerpVignette(new Color(0, 0, 0, 0.6f), 2);

            }
        }
        if (interactable is ButtonInteractable)
        {
            // Every button completion raises count, including the named buttons handled below, so
            // the 3 and 4 branches fire once each and later presses push count past them.
            count++;
            interactable.enabled = false;

            // The first new figure's button completes, so it climbs out and the bounce and delayed
            // hookup of LoadStep5 run live.
            if (count == 3)
            {
                ClimbOutCoffin.Play(myAudio, 0);
                CurrentPuzzleStep = 5;
                shadow.SetActive(true);
                firstNew.SetActive(false);
                secondNew.SetActive(true);
                secondNew.transform.DOLocalMoveY(0.861f, 1).SetEase(Ease.OutBounce);
                StartCoroutine(ActivateLater());
            }
            // The second figure's button completes; this mirrors LoadStep6 and also activates the
            // stove and plays the crawl sound.
            if (count == 4)
            {
                views[4].enabled = true;

                foreach (GameObject item in AlbertStuff)
                {
                    item.SetActive(false);
                }

                newObjects[0].SetActive(true);
                newObjects[1].SetActive(true);
                newObjects[1].GetComponent<ButtonInteractable>().onInteractableComplete += Achievement;
                FindObjectOfType<HeaterPuzzle>().ActivateCreepyStove();
                Crawl.Play(myAudio, 0.2f);
                CurrentPuzzleStep = 6;
                secondNew.GetComponent<Animator>().enabled = true;
                foreach (GameObject item in preta1)
                {
                    item.SetActive(true);
                    item.GetComponent<Animator>().Play("StangAnim", -1, 0.01f);
                    item.GetComponent<Animator>().Update(Time.deltaTime);
                    item.GetComponent<Animator>().StopPlayback();
                }

                foreach (GameObject item in pretaOff)
                {
                    item.SetActive(false);
                }

                preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete -= InteractableCompleted;
                preta1[0].transform.GetChild(0).GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

                foreach (GameObject item in oldHeaterStuff)
                {
                    item.SetActive(false);
                }

                foreach (GameObject item in newHeaterStuff)
                {
                    item.SetActive(true);
                }
            }
            // These buttons are recognised by object name, and the completed button is stored so
            // that later branches can reach it.
            if (interactable.name == "Image 0")
            {
                CurrentPuzzleStep = 7;
                pretaHeater = (ButtonInteractable)interactable;
                foreach (GameObject item in preta2)
                {
                    item.SetActive(true);
                }

                preta1[0].GetComponent<Animator>().enabled = true;

                foreach (ChangeCameraView2D view in viewsCS)
                {
                    view.enabled = false;
                }

                if (pretaTable != null)
                {
                    pretaTable.enabled = true;

                    pretaTable.onInteractableComplete -= InteractableCompleted;
                    pretaTable.onInteractableComplete += InteractableCompleted;
                    FindObjectOfType<PretaSoupTable>().Reset();
                }
            }
            // Stores the table button and shows the third group, arming TimeReady for the clock.
            if (interactable.name == "Image 22")
            {
                CurrentPuzzleStep = 8;
                pretaTable = (ButtonInteractable)interactable;
                views[4].enabled = false;
                foreach (GameObject item in preta3)
                {
                    item.SetActive(true);
                }
                if (pretaCoffin != null)
                {
                    FindObjectOfType<PretaTalk>().Reset();

                    pretaCoffin.enabled = true;

                    pretaCoffin.onInteractableComplete -= InteractableCompleted;
                    pretaCoffin.onInteractableComplete += InteractableCompleted;
                }
                CameraManager2D.instance.onViewChanged += TimeReady;
            }

            // Each completion resets the step to 6, but the figures change only on every second
            // one. Example: on the first press talkCount goes from 0 to 1; on the second press it
            // returns to 0 and the branch runs.
            if (interactable.name == "Image 2")
            {
                CurrentPuzzleStep = 6;

                if (talkCount == 1)
                {
                    talkCount = 0;
                    pretaCoffin = (ButtonInteractable)interactable;
                    preta3[1].SetActive(false);
                    // If the heater figure is hidden, the preta1 group is reshown frozen near the
                    // start of StangAnim; otherwise the heater figure is reset, lifted 2.8 units
                    // and its button is hooked up again.
                    if (!pretaHeater.gameObject.activeInHierarchy)
                    {
                        Debug.Log(1);
                        foreach (GameObject item in preta1)
                        {
                            item.SetActive(true);
                            item.GetComponent<Animator>().Play("StangAnim", -1, 0.01f);
                            item.GetComponent<Animator>().Update(Time.deltaTime);
                            item.GetComponent<Animator>().StopPlayback();
                        }
                    }
                    else if (pretaHeater != null)
                    {
                        Debug.Log(2);
                        pretaHeater.transform.parent.GetComponent<Animator>().Play("StangAnim", -1, 0);
                        pretaHeater.transform.parent.GetComponent<Animator>().enabled = false;
                        pretaHeater.transform.parent.localPosition += 2.8f * Vector3.up;
                        pretaHeater.enabled = true;
                        pretaHeater.onInteractableComplete -= InteractableCompleted;
                        pretaHeater.onInteractableComplete += InteractableCompleted;
                    }
                }
                else
                {
                    talkCount++;
                }
            }

            base.InteractableCompleted(isFinished, interactable);
        }
    }

    private void TimeReady(Camera2DView view)
    {
        // Other view changes are ignored and the handler stays subscribed until lastView is shown.
        if (view == lastView)
        {
            CameraManager2D.instance.onViewChanged -= TimeReady;
            ClockTimePuzzle.instance.CanPlayThirdEffect();
        }
    }

    /// <summary>
    /// Disables the remaining figures and camera links, leaves preta3[0] at 30 percent opacity, and
    /// marks the final step 9.
    /// </summary>
    public void TurnOffPretas()
    {
        views[4].enabled = false;
        preta3[0].GetComponent<ChangeCameraView2D>().enabled = false;
        preta3[1].SetActive(false);
        preta3[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.3f);

        foreach (GameObject item in preta2)
        {
            item.SetActive(false);
        }

        foreach (GameObject item in preta1)
        {
            item.SetActive(false);
        }

        CurrentPuzzleStep = 9;
    }

    IEnumerator DelayTurnWhite()
    {
        // The 1.55 second delay holds the coin sprite change back until after the transformation
        // sound and lerps have started.
        yield return new WaitForSeconds(1.55f);
        interactables[0].GetComponent<SpriteRenderer>().sprite = coinTurnWhite;
        interactables[1].GetComponent<SpriteRenderer>().sprite = coinTurnWhite;
        interactables[0].transform.DOScale(-0.2f, 0.2f);
        interactables[1].transform.DOScale(-0.2f, 0.2f);
    }
}
