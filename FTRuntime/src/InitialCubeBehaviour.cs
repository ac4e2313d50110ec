/*
 * Drives the opening cube puzzle as a chain of steps kept in CurrentPuzzleStep. Leaving the paper
 * view opens the cube after three seconds, which sets step 1. Picking up the floating black cube
 * sets step 2, and backing out to newView sets step 3. A sideways turn then hands off to
 * PowerCubePuzzle. ActivateExplode sets step 4, three taps count down to an explosion at step 5,
 * and picking up the powder sets step 6. Camera and interactable listeners are added and removed
 * as each stage is reached, and the LoadStepN methods, replayed in order by Initialize, restore
 * the scene for a step already reached without the live path's sounds and effects.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class InitialCubeBehaviour : PuzzleBase
{
    [SerializeField] private SpriteRenderer textRenderer;
    [SerializeField] private Transform blackCube;
    [SerializeField] private Camera2DView newView;
    [SerializeField] private Camera2DView myView;
    [SerializeField] private Sprite number3;
    [SerializeField] private Sprite number2;
    [SerializeField] private Sprite number1;
    [SerializeField] private SpriteRenderer otherTextRenderer;
    [SerializeField] private GameObject otherCube;
    [SerializeField] private GameObject powder;
    [SerializeField] private GameObject powderSmall;
    [SerializeField] private SpriteRenderer flashWhite;
    [SerializeField] private SpriteRenderer table;
    [SerializeField] private Sprite emptyTable;

    /// <summary>
    /// Local rest position captured in MoveBlackCube before BounceCube starts, so the bounce
    /// oscillates around where the cube was when it began floating.
    /// </summary>
    private Vector3 StartPosBlackCube;

    private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent openCube;
    [SerializeField] private SimpleAudioEvent humm;
    [SerializeField] private SimpleAudioEvent explode;
    [SerializeField] private SimpleAudioEvent countDown;
    [SerializeField] private SimpleAudioEvent floatCube;

    private bool canExplode;

    private Camera2DView zoomedOutview;
    [SerializeField] private Camera2DView paperView;
    /// <summary>
    /// Set when the paper view is entered; the next view change clears it and starts the
    /// three-second ActivateOpen timer.
    /// </summary>
    private bool zoomedInOnce;
    private bool activatedOpen;
    [SerializeField] private Transform randomPixel;

    [SerializeField] private AudioMixer master;

    /// <summary>
    /// Taps left before the explosion: TryExplode shows 2 at count 2, 1 at count 1 and explodes at
    /// 0, decrementing after every tap. The step loaders do not reset it.
    /// </summary>
    private int count = 2;
    /// <summary>
    /// Handle of the pending ActivateOpen run, kept so returning to the paper view can cancel it.
    /// </summary>
    private Coroutine activatingCube;


    public override void Initialize()
    {
        base.Initialize();
        // Replays the loader of every step already reached, e.g. CurrentPuzzleStep 4 runs
        // LoadStep1 through LoadStep4 in order, so later loaders build on what earlier ones set
        // up.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    /// <summary>
    /// Restores the opened cube as ActivateOpen leaves it, without the opening sound, and drops the
    /// paper-view listener so the opening timer cannot start again.
    /// </summary>
    private void LoadStep1()
    {
        CameraManager2D.instance.onViewChanged -= PaperViewed;
        TutorialManager.instance.DeactivateHint("Cube");
        randomPixel.GetComponent<SpriteRenderer>().enabled = false;
        StartCoroutine(DelayAudioHumm());
        interactables[0].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;
        textRenderer.enabled = true;
        GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Hides and disables the black cube that was picked up and routes the back view to newView.
    /// </summary>
    private void LoadStep2()
    {
        blackCube.GetComponent<PickUpInteractable>().enabled = false;
        blackCube.GetComponent<SpriteRenderer>().enabled = false;
        blackCube.GetComponent<PickUpInteractable>().onInteractableComplete -= InteractableCompleted;

        myView.backView = newView;
        CameraManager2D.instance.CheckCameraView();
        // Only when the game sits exactly at step 2 is the back-arrow tutorial re-armed; at step 3
        // or later that stage is already done.
        if (CurrentPuzzleStep == 2)
        {
            TutorialManager.instance.ActivateHint("BackArrow", 5);
            CameraManager2D.instance.onViewChanged += ZoomedOut;
        }
    }

    private void LoadStep3()
    {
    }

    private void LoadStep4()
    {
        canExplode = true;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += TryExplode;

        textRenderer.sprite = number3;
        textRenderer.enabled = true;
        otherTextRenderer.sprite = number3;
        otherTextRenderer.enabled = true;

        // At step 5 or later the countdown is over, so the digits are not set blinking.
        if (CurrentPuzzleStep < 5)
        {
            StartCoroutine("BlinkText");
        }
    }

    /// <summary>
    /// Mirrors Explode without sound or flash; unlike Explode it deactivates every child, including
    /// those with an AudioSource.
    /// </summary>
    private void LoadStep5()
    {
        interactables[0].enabled = false;
        table.gameObject.SetActive(false);

        foreach (Transform toggleObject in transform)
        {
            toggleObject.gameObject.SetActive(false);
        }

        GetComponent<SpriteRenderer>().enabled = false;

        powder.SetActive(true);
        powder.GetComponent<PickUpInteractable>().onInteractableComplete += PickupPowder;
        powderSmall.SetActive(true);
        otherCube.SetActive(false);

        textRenderer.sprite = null;
        otherTextRenderer.sprite = null;

        // The powder is made pickable again only if step 6, its pickup, has not been reached.
        if (CurrentPuzzleStep < 6)
        {
            powder.GetComponent<PickUpInteractable>().enabled = true;
            powder.GetComponent<SpriteRenderer>().enabled = true;
            powder.transform.GetChild(0).gameObject.SetActive(true);
            powder.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    private void LoadStep6()
    {
        powderSmall.SetActive(false);
    }

    protected override void Start()
    {
        // Sets the mixer's exposed MasterVolume parameter to 0.
        master.SetFloat("MasterVolume", 0);
        CameraManager2D.instance.onViewChanged += PaperViewed;
        // Index i holds the loader for step i + 1, the order Initialize relies on when replaying.
        puzzleStepMethods = new System.Collections.Generic.List
            <System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);

        myAudio = GetComponent<AudioSource>();

        base.Start();

        StartCoroutine(DelayTutorial());
        StartCoroutine(MoveRandomPixel());
    }

    /// <summary>
    /// Jumps the pixel to a random local point in x -1.75..1.75, y -2.4..-0.4 every 0.2 to 0.4
    /// seconds, repeating without end.
    /// </summary>
    private IEnumerator MoveRandomPixel()
    {
        while(true)
        {
            randomPixel.localPosition = new Vector3(UnityEngine.Random.Range(-1.75f, 1.75f), UnityEngine.Random.Range(-2.4f, -0.4f), 0);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.4f));
        }
    }

    private IEnumerator DelayTutorial()
    {
        // Waits one frame so the hint is requested after Start has finished.
        yield return null;
        TutorialManager.instance.ActivateHint("Cube", 8);
    }

    /// <summary>
    /// On the black cube's pickup, sets step 2, opens the back route to newView and arms ZoomedOut
    /// so backing out advances the step.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PickUpInteractable)
        {
            interactable.GetComponent<AudioSource>().loop = false;
            CurrentPuzzleStep = 2;
            myView.backView = newView;
            CameraManager2D.instance.CheckCameraView();
            CameraManager2D.instance.FlickerArrowDirection(E_ViewDirection.Back);
            TutorialManager.instance.ActivateHint("BackArrow", 5);
            CameraManager2D.instance.onViewChanged += ZoomedOut;
        }
    }

    public void MoveBlackCube()
    {
        // Floating can start only before the cube is picked up, so a later call does not restart
        // the bounce.
        if (CurrentPuzzleStep < 2)
        {

            StartPosBlackCube = blackCube.localPosition;
            GetComponent<Animator>().enabled = false;
            floatCube.Play(blackCube.GetComponent<AudioSource>());
            StartCoroutine(BounceCube());
            blackCube.GetComponent<PickUpInteractable>().enabled = true;
            blackCube.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
        }
    }

    /// <summary>
    /// Starts the looping hum 1.5 seconds after the cube opens.
    /// </summary>
    private IEnumerator DelayAudioHumm()
    {
        yield return new WaitForSeconds(1.5f);
        myAudio.loop = true;
        humm.Play(myAudio);
    }

    /// <summary>
    /// Eases the cube 0.3 units down over one second and back up over the next, repeating without
    /// end.
    /// </summary>
    private IEnumerator BounceCube()
    {
        while(true)
        {
            blackCube.DOLocalMove(StartPosBlackCube - Vector3.up * 0.3f, 1).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(1);
            blackCube.DOLocalMove(StartPosBlackCube, 1).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Hides and shows the second digit every half second; it is started by name so
    /// StopCoroutine("BlinkText") can stop it.
    /// </summary>
    private IEnumerator BlinkText()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.5f);
            otherTextRenderer.enabled = false;
            yield return new WaitForSeconds(0.5f);
            otherTextRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Arms the countdown: the cube becomes tappable again with TryExplode as its completion
    /// handler, and both digits show 3.
    /// </summary>
    public void ActivateExplode()
    {
        CurrentPuzzleStep = 4;
        canExplode = true;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += TryExplode;

        StartCoroutine("BlinkText");

        textRenderer.sprite = number3;
        textRenderer.enabled = true;
        otherTextRenderer.sprite = number3;
        otherTextRenderer.enabled = true;
    }

    /// <summary>
    /// First call shows 2, second shows 1, third clears the digits, disables the cube and explodes;
    /// count then ends at -1, so a later call only lowers the counter.
    /// </summary>
    private void TryExplode(bool selected, InteractableBase cube)
    {
        if (count == 2)
        {
            StopCoroutine("BlinkText");
            // Blinking may have left this digit hidden, so it is forced visible.
            otherTextRenderer.enabled = true;
            countDown.Play(textRenderer.GetComponent<AudioSource>());
            textRenderer.sprite = number2;
            otherTextRenderer.sprite = number2;
            
        }
        if (count == 1)
        {
            countDown.Play(textRenderer.GetComponent<AudioSource>());
            textRenderer.sprite = number1;
            otherTextRenderer.sprite = number1;
        }
        if (count == 0)
        {
            countDown.Play(textRenderer.GetComponent<AudioSource>());
            textRenderer.sprite = null;
            otherTextRenderer.sprite = null;
            cube.enabled = false;
            Explode();
        }
        count--;
    }

    /// <summary>
    /// Silences the cube sounds, advances to step 5, plays the blast on the powder's source and
    /// fades a white flash out over half a second.
    /// </summary>
    private void Explode()
    {
        blackCube.GetComponent<AudioSource>().Stop();
        myAudio.Stop();
        CurrentPuzzleStep = 5;
        explode.Play(powder.GetComponent<AudioSource>());
        table.gameObject.SetActive(false);

        
        flashWhite.enabled = true;

        flashWhite.DOFade(0, 0.5f);

        foreach (Transform toggleObject in transform)
        {
            // Children carrying an AudioSource stay active, so sounds on them are not cut off by
            // deactivation.
            if (toggleObject.GetComponent<AudioSource>() == null)
            {
                toggleObject.gameObject.SetActive(false);
            }
        }

        GetComponent<SpriteRenderer>().enabled = false;

        powder.GetComponent<PickUpInteractable>().enabled = true;
        powder.GetComponent<SpriteRenderer>().enabled = true;
        powder.transform.GetChild(0).gameObject.SetActive(true);
        powder.transform.GetChild(1).gameObject.SetActive(true);
        powder.GetComponent<PickUpInteractable>().onInteractableComplete += PickupPowder;
        powder.GetComponent<AudioSource>().loop = false;

        powderSmall.SetActive(true);
        otherCube.SetActive(false);
    }

    private void PickupPowder(bool selected, InteractableBase powderObject)
    {
        CurrentPuzzleStep = 6;
        powderSmall.SetActive(false);
    }

    private void PaperViewed(Camera2DView view)
    {
        // Any view change after entering the paper view starts the three-second timer, and
        // re-entering the paper view cancels it. Because this check runs first, a repeated paper
        // view starts the timer and then at once stops it and marks the view again.
        if (zoomedInOnce)
        {
            zoomedInOnce = false;
            activatingCube = StartCoroutine(ActivateOpen());
        }
        if(view == paperView)
        {
            if (activatingCube != null)
            {
                StopCoroutine(activatingCube);
                activatingCube = null;
            }
            TutorialManager.instance.DeactivateHint("Cube");
            zoomedInOnce = true;
        }
    }

    private IEnumerator ActivateOpen()
    {
        yield return new WaitForSeconds(3);
        CameraManager2D.instance.onViewChanged -= PaperViewed;
        randomPixel.GetComponent<SpriteRenderer>().enabled = false;
        // Only before the pickup does opening set step 1; a later step is kept as is.
        if(CurrentPuzzleStep < 2)
        {
            CurrentPuzzleStep = 1;
        }
        openCube.Play(myAudio);
        StartCoroutine(DelayAudioHumm());
        textRenderer.enabled = true;
        activatingCube = null;
        GetComponent<Animator>().enabled = true;
    }

    private void ZoomedOut(Camera2DView view)
    {
        // Reaching newView sets step 3 and moves the tutorial on to the right arrow; any other
        // view flickers the back arrow as a prompt.
        if (view == newView)
        {
            CurrentPuzzleStep = 3;
            TutorialManager.instance.DeactivateHint("BackArrow");
            CameraManager2D.instance.onViewChanged -= ZoomedOut;
            TutorialManager.instance.ActivateHint("RightArrow", 5);
            zoomedOutview = view;
            CameraManager2D.instance.onViewChanged += CheckWentRight;
        }
        else
        {
            CameraManager2D.instance.FlickerArrowDirection(E_ViewDirection.Back);
        }

    }

    private void CheckWentRight(Camera2DView view)
    {
        // Turning to either side of the zoomed-out view ends this tutorial and starts
        // PowerCubePuzzle's. Moving elsewhere hides the hint but keeps listening, and coming back
        // to the zoomed-out view shows the hint again.
        if(view == zoomedOutview.rightView || view == zoomedOutview.leftView)
        {
            TutorialManager.instance.DeactivateHint("RightArrow");
            CameraManager2D.instance.onViewChanged -= CheckWentRight;
            FindObjectOfType<PowerCubePuzzle>().ActivateTutorial();
        }
        else if(view != zoomedOutview)
        {
            TutorialManager.instance.DeactivateHint("RightArrow");
        }
        else
        {
            TutorialManager.instance.RemoveIdentifier("RightArrow");
            TutorialManager.instance.ActivateHint("RightArrow", 5);
        }
    }
}
