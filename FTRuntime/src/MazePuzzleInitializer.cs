/*
 * Sequences the maze stages. Placing the handle subscribes to its rotation. Completing the
 * rotation, or ticking StartCameraMove in the inspector, starts stage one: the camera moves to the
 * initial global node, then after 0.5 s the animator and the first sliders are enabled. When the
 * initial movement puzzle reports complete, stage two waits one second, moves the camera and waits
 * for the move to end, fires the waiver trigger, waits five seconds, moves to the second node, and
 * enables the second placement points.
 */
using System.Collections;
using UnityEngine;

public class MazePuzzleInitializer : MonoBehaviour
{
    [SerializeField]
    private PlaceInteractable handle;

    [SerializeField]
    private RotateInteractable handleRotate;

    public Animator PuzzleAnimator;
    public string OpenAnimatorTriggerName;
    public string WaiverAnimatorTriggerName;
    public float AnimationLength;
    public CameraNode CameraInitialGlobalNode;
    public CameraNode CameraInitialNode;
    public CameraNode CameraSecondGlobalNode;
    public CameraNode CameraSecondNode;

    public bool StartCameraMove;

    public MazePlacementPuzzle InitialPawnPlacementPuzzle;
    public MazeMovementPuzzle InitialMazeMovementPuzzle;
    public MazePlacementPuzzle SecondStagePawnPlacementPuzzle;
    public MazePlacementPuzzle SecondStageMovementPuzzle;

    private void Start()
    {
        InitialMazeMovementPuzzle.onPuzzleComplete += OnInitialMovementComplete;
        handle.onInteractableComplete += InteractableComplete;
    }

    private void Update()
    {
        // Works as a one-shot flag. It is cleared before StartPuzzle, so each time it is set, the
        // puzzle starts only once.
        if (StartCameraMove)
        {
            StartCameraMove = false;
            StartPuzzle();
        }
    }

    private void OnInitialMovementComplete(bool isComplete, PuzzleBase puzzle)
    {
        if (isComplete)
        {
            Debug.Log("Initial slide puzzle is complete");
            StartCoroutine(StartPuzzleSecondStageCoRoutine());
        }
    }

    /// <summary>
    /// The rotation handler is subscribed only after placement completes, so rotation cannot start
    /// the puzzle before the handle is placed.
    /// </summary>
    private void InteractableComplete(bool completed, InteractableBase interactable)
    {
        if (interactable is PlaceInteractable)
        {
            handleRotate.onInteractableComplete += InteractableComplete;
        }
        else if (interactable is RotateInteractable)
        {
            StartPuzzle();
        }
    }


    public void StartPuzzle()
    {
        StartCoroutine(StartPuzzleFirstStageCoRoutine());
    }

    IEnumerator StartPuzzleFirstStageCoRoutine()
    {
        CameraManager3D.instance.SetCameraNode(CameraInitialGlobalNode,false,false,false);
        yield return new WaitForSeconds(0.5f);
        PuzzleAnimator.enabled = true;
        InitialMazeMovementPuzzle.EnableSliders();
    }

    IEnumerator StartPuzzleSecondStageCoRoutine()
    {
        yield return new WaitForSeconds(1);
        CameraManager3D.instance.SetCameraNode(CameraSecondGlobalNode, false, false, false);
        // WaitWhile checks CameraIsMoving every frame and resumes once isTransitioning is false.
        yield return new WaitWhile(CameraIsMoving);
        PuzzleAnimator.SetTrigger(WaiverAnimatorTriggerName);
        yield return new WaitForSeconds(5);
        CameraManager3D.instance.SetCameraNode(CameraSecondNode, false, false, false);
        yield return new WaitWhile(CameraIsMoving);
        SecondStagePawnPlacementPuzzle.EnablePlacementPoints();
    }

    bool CameraIsMoving()
    {
        return CameraManager3D.instance.isTransitioning;
    }

}
