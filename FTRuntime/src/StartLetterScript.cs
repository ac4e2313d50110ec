/*
 * Drives a five-step opening sequence. Completing the ToggleActive slides the closed letter aside
 * (1), and displacing opens the letter (2). Setting nine SpriteToggles to the combination for the
 * current token id reveals a matchbox (3). Picking up the matchbox links the back view to another
 * room (4), and the next view change records step 5 and starts a right-arrow hint. Entering the
 * other token id's combination schedules an incorrect-mode popup instead. Initialize replays
 * LoadStep1 onward near-instantly and without sound.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class StartLetterScript : PuzzleBase
{
    private bool letterOpened = false;
    private bool boxSwitched = false;

    [SerializeField] private GameObject closedLetter;
    [SerializeField] private GameObject openletter;
    [SerializeField] private Camera2DView newView;
    [SerializeField] private GameObject oldBox;
    [SerializeField] private GameObject newBox;
    private AudioSource myAudio;

    [SerializeField] private AudioEvent myInteractAudio;
    [SerializeField] private AudioEvent openBox;

    [SerializeField] private PickUp2DInteractable matchbox;

    [SerializeField] private TMP_Text baseText;
    [SerializeField] private TMP_Text yearText;

    /// <summary>
    /// Token id from GameTokenManager, 0 when no manager exists; it selects which toggle
    /// combination opens the box.
    /// </summary>
    private int idVersion;

    public override void Initialize()
    {
        base.Initialize();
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
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);

        // Read before base.Start, so anything base.Start runs already sees it.
        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        base.Start();

        if (GetComponent<AudioSource>() != null)
        {
            myAudio = GetComponent<AudioSource>();
        }

        // The letter hint is shown only while no step has been reached.
        if (CurrentPuzzleStep < 1)
        {
            TutorialManager.instance.ActivateHint("Letter", 5f);
        }
    }

    private void LoadStep1()
    {
        TutorialManager.instance.DeactivateHint("Letter");

        interactables[0].onInteractableComplete += InteractableCompleted;

        // A 0.01-second tween places the letter at its slid-out x almost at once; the live handler
        // takes 1 second.
        closedLetter.transform.DOMoveX(38.45241f, 0.01f).SetEase(Ease.OutCubic);
        ((ToggleActive)interactables[1]).SwitchState();
    }

    private void LoadStep2()
    {
        letterOpened = true;
        closedLetter.SetActive(false);
        openletter.SetActive(true);
        // Forces TextMeshPro to rebuild both text meshes right after openletter is activated; the
        // live handler updates only baseText.
        baseText.ForceMeshUpdate(true, true);
        yearText.ForceMeshUpdate(true, true);
        openletter.transform.DOScale(new Vector3(1.13f, -1.13f, 1f), 0.01f).SetEase(Ease.OutBounce);
    }

    private void LoadStep3()
    {
        //Setup match box to be interactable 
        boxSwitched = true;
        oldBox.SetActive(false);
        newBox.SetActive(true);

        // Replay enables the matchbox without the openBox sound played on the live path.
        matchbox.enabled = true;

        matchbox.onInteractableComplete += InteractableCompleted;
    }

    private void LoadStep4()
    {
        matchbox.enabled = false;
        matchbox.GetComponent<SpriteRenderer>().enabled = false;

        //Set next view to other room
        GetComponent<Camera2DView>().backView = newView;
        CameraManager2D.instance.CheckCameraView();

        // When replaying at step 5, the back-arrow hint, ZoomedOut listener and arrow flicker are
        // skipped, since that step is already passed.
        if (CurrentPuzzleStep < 5)
        {
            TutorialManager.instance.ActivateHint("BackArrow", 5f);
            CameraManager2D.instance.onViewChanged += ZoomedOut;
            CameraManager2D.instance.FlickerArrowDirection(E_ViewDirection.Back);
        }
    }
    
    private void LoadStep5()
    {
    }

    //Happens when an interactable has been completed
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is ToggleActive)
        {
            CurrentPuzzleStep = 1;
            TutorialManager.instance.DeactivateHint("Letter");

            // interactables[0] is subscribed only now, so its completion reaches this handler only
            // after step 1.
            interactables[0].onInteractableComplete += InteractableCompleted;

            closedLetter.transform.DOMoveX(38.45241f, 1f).SetEase(Ease.OutCubic);
        }

        if (interactable is DisplaceInteractable)
        {
            CurrentPuzzleStep = 2;
            letterOpened = true;
            closedLetter.SetActive(false);
            openletter.SetActive(true);
            baseText.ForceMeshUpdate(true, true);
            openletter.transform.DOScale(new Vector3(1.13f, -1.13f, 1f), 0.45f).SetEase(Ease.OutBounce);

            if (myAudio != null)
            {
                myInteractAudio.Play(myAudio, 0f);
            }
        }

        if (interactable is SpriteToggle)
        {
            // Any toggle change cancels a pending incorrect-mode popup before the combination is
            // checked again.
            if(popUpRoutine != null)
            {
                StopCoroutine(popUpRoutine);
            }
        }

        if (interactable is SpriteToggle && !boxSwitched)
        {
            // && binds tighter than ||, so this reads as (idVersion 0 and pattern A) or (idVersion
            // 1 and pattern B), with true meaning the initial sprite is shown. Pattern A needs
            // toggles 3, 5, 7 and 9 true and 2, 4, 6, 8 and 10 false; pattern B needs 2, 6 and 8
            // true and the rest false. The casts throw if interactables[2] to [10] are not
            // SpriteToggles, and an idVersion other than 0 or 1 never matches.
            if (idVersion == 0 && 
                !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                !((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() &&
                !((SpriteToggle)interactables[6]).GetCurrentState() && ((SpriteToggle)interactables[7]).GetCurrentState() &&
                !((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState() &&
                !((SpriteToggle)interactables[10]).GetCurrentState()
                                              ||
                    idVersion == 1 
                    && ((SpriteToggle)interactables[2]).GetCurrentState() && !((SpriteToggle)interactables[3]).GetCurrentState() &&
                    !((SpriteToggle)interactables[4]).GetCurrentState() && !((SpriteToggle)interactables[5]).GetCurrentState() &&
                    ((SpriteToggle)interactables[6]).GetCurrentState() && !((SpriteToggle)interactables[7]).GetCurrentState() &&
                    ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState() &&
                    !((SpriteToggle)interactables[10]).GetCurrentState()
                )
            {
                // Setting boxSwitched here also makes the popup check below skip this same call.
                CurrentPuzzleStep = 3;

                boxSwitched = true;
                oldBox.SetActive(false);
                newBox.SetActive(true);
                openBox.Play(newBox.GetComponent<AudioSource>(), 0f);
                matchbox.enabled = true;
                matchbox.onInteractableComplete += InteractableCompleted;
            }
        }

        if (interactable is SpriteToggle && !boxSwitched)
        {
            // Uses the same two patterns with the token ids swapped, so the popup is scheduled
            // only when the other id's combination is entered.
            if (idVersion == 1 &&
                !((SpriteToggle)interactables[2]).GetCurrentState() && ((SpriteToggle)interactables[3]).GetCurrentState() &&
                !((SpriteToggle)interactables[4]).GetCurrentState() && ((SpriteToggle)interactables[5]).GetCurrentState() &&
                !((SpriteToggle)interactables[6]).GetCurrentState() && ((SpriteToggle)interactables[7]).GetCurrentState() &&
                !((SpriteToggle)interactables[8]).GetCurrentState() && ((SpriteToggle)interactables[9]).GetCurrentState() &&
                !((SpriteToggle)interactables[10]).GetCurrentState()
                                              ||
                idVersion == 0
                && ((SpriteToggle)interactables[2]).GetCurrentState() && !((SpriteToggle)interactables[3]).GetCurrentState() &&
                !((SpriteToggle)interactables[4]).GetCurrentState() && !((SpriteToggle)interactables[5]).GetCurrentState() &&
                ((SpriteToggle)interactables[6]).GetCurrentState() && !((SpriteToggle)interactables[7]).GetCurrentState() &&
                ((SpriteToggle)interactables[8]).GetCurrentState() && !((SpriteToggle)interactables[9]).GetCurrentState() &&
                !((SpriteToggle)interactables[10]).GetCurrentState()
                )
            {
                // The handle is kept so that the next toggle change can stop the popup within its
                // 2-second delay.
                popUpRoutine = StartCoroutine(DelayPopup());
            }
        }

        if (interactable is PickUp2DInteractable)
        {
            CurrentPuzzleStep = 4;
            //Set next view to other room
            GetComponent<Camera2DView>().backView = newView;
            CameraManager2D.instance.CheckCameraView();
            TutorialManager.instance.ActivateHint("BackArrow", 5f);

            // ZoomedOut fires on the next view change of any kind.
            CameraManager2D.instance.onViewChanged += ZoomedOut;
        }
    }

    private IEnumerator DelayPopup()
    {
        yield return new WaitForSeconds(2.0f);
        // Needs a SettingBaseMenu in the scene; FindObjectOfType returns null otherwise and this
        // call throws.
        FindObjectOfType<SettingBaseMenu>().ShowIncorrectModePopup();
    }

    private void ZoomedOut(Camera2DView view)
    {
        CurrentPuzzleStep = 5;
        TutorialManager.instance.DeactivateHint("BackArrow");
        // Unsubscribes itself so it runs once, then hands off to CheckWentRight with the view it
        // landed on remembered.
        CameraManager2D.instance.onViewChanged -= ZoomedOut;

        TutorialManager.instance.ActivateHint("RightArrow", 5f);
        zoomedOutview = view;

        CameraManager2D.instance.onViewChanged += CheckWentRight;
    }

    private Camera2DView zoomedOutview;
    private Coroutine popUpRoutine;

    private void CheckWentRight(Camera2DView view)
    {
        // Moving to either side neighbour of the remembered view ends the hint and the listener.
        // Moving anywhere else removes the hint but keeps listening, and returning to the
        // remembered view shows the hint again.
        if (view == zoomedOutview.rightView || view == zoomedOutview.leftView)
        {
            TutorialManager.instance.DeactivateHint("RightArrow");
            CameraManager2D.instance.onViewChanged -= CheckWentRight;
        }
        else if (view != zoomedOutview)
        {
            TutorialManager.instance.DeactivateHint("RightArrow");
            TutorialManager.instance.RemoveIdentifier("RightArrow");
        }
        else if (view == zoomedOutview)
        {
            TutorialManager.instance.ActivateHint("RightArrow", 5f);
        }
    }
}
