/*
 * Runs a multi-stage tooth puzzle. Setting six sliders to the solution opens a shutter and frees a
 * chalk pickup (step 1), and taking the chalk is step 2. Placing an item on the tooth enables its
 * button (step 3), and pressing the button breaks the tooth into pieces (step 4). Once every piece
 * has been sucked up, the shutter closes and a pipe animation plays (step 5).
 * InteractableCompleted routes events by interactable type, each crumbling piece calls Sucked, and
 * Initialize replays the LoadStep methods with short tweens for steps already reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FTRuntime;

public class Tooth2DPuzzle : PuzzleBase
{
    [SerializeField] private Transform door;
    [SerializeField] private GameObject otherDoor;
    [SerializeField] private PickUpInteractable chalk;

    [SerializeField] private GameObject tooth;
    [SerializeField] private GameObject piecesParent;
    [SerializeField] private GameObject otherTooth;
    [SerializeField] private SwfClipController pipe;

    /// <summary>
    /// Slider targets by interactable index; Start replaces them with solutionAlt when the token id
    /// is 1.
    /// </summary>
    private int[] solution = new int[] { 1, 0, 2, 0, 1, 1 };
    private float[] currentIndexes = new float[6]; 
    private bool completed = false;

    private int[] solutionAlt = new int[] { 2, 0, 1, 1, 0, 2 };

    private int suckCount;
    private int suckTotal;
    [SerializeField] private List<Transform> otherSliders;

    private List<Vector3> startPositionsOtherSliders = new List<Vector3>();

    [SerializeField] private SimpleAudioEvent shutterOpen;
    [SerializeField] private SimpleAudioEvent toothHit;
    [SerializeField] private SimpleAudioEvent toothBroken;

    [SerializeField] private SimpleAudioEvent shutterClose;

    [SerializeField] private Animator toothBreak;

    private AudioSource myAudio;

    private int idVersion;

    public override void Initialize()
    {
        base.Initialize();

        // At a CurrentPuzzleStep of 3 this replays LoadStep1 through LoadStep3; the earlier
        // loaders check the saved step to stay consistent with later ones.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    private void LoadStep1()
    {
        completed = true;

        // The door is reopened only when step 5, which closes it again, has not been reached, and
        // the chalk is offered only if it has not yet been taken.
        if (CurrentPuzzleStep < 5)
        {
            door.DOLocalMoveY(-3.158f, 0.1f);
            otherDoor.transform.DOLocalMoveY(-6.656f, 0.3f);
        }

        if (CurrentPuzzleStep < 2)
        {
            chalk.enabled = true;
            chalk.onInteractableComplete += ChalkPickedUp;
        }
    }

    private void LoadStep2()
    {
        chalk.GetComponent<SpriteRenderer>().enabled = false;
        foreach (Renderer r in chalk.RenderersToDisable)
        {
            r.enabled = false;
        }
    }

    private void LoadStep3()
    {
        tooth.GetComponentInChildren<ButtonInteractable>().enabled = true;
        tooth.GetComponentInChildren<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        // Expects the interactable at index 6 to be the PlaceInteractable; its renderers show the
        // placed item.
        foreach (Renderer r in ((PlaceInteractable)interactables[6]).RenderersToEnable)
        {
            r.enabled = true;
        }

        toothBreak.enabled = true;
        // Runs the break animator at ten times normal speed so it reaches its end state quickly on
        // load.
        toothBreak.speed = 10;
    }

    private void LoadStep4()
    {
        otherTooth.gameObject.SetActive(false);

        tooth.gameObject.SetActive(false);

        if (CurrentPuzzleStep < 5)
        {
            piecesParent.SetActive(true);
        }
    }

    private void LoadStep5()
    {
        door.DOLocalMoveY(-5.6719f, 0.1f).SetEase(Ease.OutBounce);
        otherDoor.transform.DOLocalMoveY(-7.436f, 0.1f).SetEase(Ease.OutBounce);
    }

    protected override void Start()
    {
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1)
        {
            solution = solutionAlt;
        }
         
        puzzleStepMethods = new List<System.Action>();

        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);

        myAudio = GetComponent<AudioSource>();

        base.Start();

        // Number of pieces that must report through Sucked before step 5.
        suckTotal = piecesParent.transform.childCount;

        foreach (Transform slider in otherSliders)
        {
            startPositionsOtherSliders.Add(slider.localPosition);
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is IndexSliderInteractable)
        {
            // The sliders must occupy interactable indexes 0 to 5, in the same order as
            // otherSliders and solution.
            int index = interactables.IndexOf(interactable);
            currentIndexes[index] = ((IndexSliderInteractable)interactable).CurrentIndex;

            // Mirrors the slider on a second one: index 2 moves it 2 * 0.074753 ≈ 0.1495 units
            // right of its start.
            otherSliders[index].localPosition = startPositionsOtherSliders[index] + Vector3.right * 0.074753f * currentIndexes[index];

            int correct = 0;

            for (int i = 0; i < solution.Length; i++)
            {
                if (currentIndexes[i] == solution[i])
                {
                    correct++;
                }
            }

            // completed stops a repeated match from reopening the shutter or subscribing the chalk
            // handler again.
            if (correct == solution.Length && !completed)
            {
                CompletePuzzle();
            }
        }

        if (interactable is PlaceInteractable)
        {
            toothHit.Play(myAudio, 0);

            toothBreak.enabled = true;
            tooth.GetComponentInChildren<ButtonInteractable>().enabled = true;
            // The tooth button reports back into this same method, where the ButtonInteractable
            // branch breaks the tooth.
            tooth.GetComponentInChildren<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

            CurrentPuzzleStep = 3;
        }

        if (interactable is ButtonInteractable)
        {
            CurrentPuzzleStep = 4;

            toothBroken.Play(myAudio, 0);

            otherTooth.gameObject.SetActive(false);

            tooth.gameObject.SetActive(false);

            piecesParent.SetActive(true);

            // Each piece is lifted 0.1 to 0.3 units and bounces back to its place over 0.3 to 0.5
            // seconds.
            foreach (Transform tr in piecesParent.transform)
            {
                Vector3 startPos = tr.transform.localPosition;
                tr.transform.localPosition += Vector3.up * Random.Range(0.1f, 0.3f);
                tr.transform.DOLocalMove(startPos, Random.Range(0.3f, 0.5f)).SetEase(Ease.OutBounce);
            }
        }
    }

    private void CompletePuzzle()
    {
        CurrentPuzzleStep = 1;

        shutterOpen.Play(myAudio, 0);

        completed = true;
        door.DOLocalMoveY(-3.158f, 3f);

        otherDoor.transform.DOLocalMoveY(-6.656f, 0.3f);
         
        chalk.enabled = true;
        chalk.onInteractableComplete += ChalkPickedUp;
    }

    private void ChalkPickedUp(bool picked, InteractableBase chalk)
    {
        CurrentPuzzleStep = 2;
    }

    public void Sucked()
    {
        suckCount++;

        // Equality makes this branch run once, when the last piece arrives.
        if (suckCount == suckTotal)
        {
            shutterClose.Play(myAudio, 0);
            CurrentPuzzleStep = 5;
            FindObjectOfType<SoulMachinePuzzle>().ToothDone();
            door.DOLocalMoveY(-5.6719f, 1.3f).SetEase(Ease.OutBounce);
            otherDoor.transform.DOLocalMoveY(-7.436f, 1.3f).SetEase(Ease.OutBounce);

            // The pipe waits for the next camera view change; ZoomedOut then unsubscribes, so it
            // fires once.
            CameraManager2D.instance.onViewChanged += ZoomedOut;
        }
    }

    private void ZoomedOut(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= ZoomedOut;

        StartCoroutine(DelayPipe());
    }

    private IEnumerator DelayPipe()
    {
        yield return new WaitForSeconds(0.2f); 

        pipe.GetComponent<AudioSource>().Play();
        pipe.enabled = true;
        pipe.OnStopPlayingEvent += SetToFirstFrame;

        yield return null;
    }

    private void SetToFirstFrame(SwfClipController controller)
    {
        // When the clip stops, it is rewound to its first frame and disabled, leaving the pipe at
        // rest.
        pipe.clip.ToBeginFrame();
        pipe.enabled = false;
    }

}
