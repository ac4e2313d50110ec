/*
 * Reacts to completions of eight interactables by index. Interactable 0 opens the door with a
 * cutscene and shakes the pipes, 1 enables listening to 0, and any of 2–7 checks whether the
 * rotating and sliding pipes are in the target arrangement. When they are, CompletePipe locks
 * those six, opens the bottom door, shakes the maze, returns the camera to its base node and opens
 * the tank.
 */
using UnityEngine;
using UnityEngine.UI;

public class PipePuzzle : PuzzleBase
{
    [SerializeField] GameObject door; 
    [SerializeField] GameObject bottomDoor;
    [SerializeField] CameraNode pipeDoorNode;
    [SerializeField] PipeTankPuzzle tank;
    bool pipePlaced;
    bool completed;
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if (interactables.IndexOf(interactable) == 0)
        {
            door.SetActive(false);
            CutsceneManager.instance.cutSceneNode = pipeDoorNode;
            StartCoroutine(CutsceneManager.instance.StartCutscene(0.6f,1.4f,1f,0f,false,false,false));
            StartCoroutine(ShakePipes.instance.ShakeThePipes());
        }
        if(interactables.IndexOf(interactable) == 1)
        {
            // Interactable 0 is handled only after 1 has completed and added this listener.
            interactables[0].onInteractableComplete += InteractableCompleted;
        }
        if (interactables.IndexOf(interactable) == 2 || interactables.IndexOf(interactable) == 3
            || interactables.IndexOf(interactable) == 4 || interactables.IndexOf(interactable) == 5 
            || interactables.IndexOf(interactable) == 6 || interactables.IndexOf(interactable) == 7)
        {
            // These exact comparisons against 1, 0 and 0.56 depend on lerpValue being set to those
            // exact values on release. Interactable 6 must rest at its middle stop, which
            // PipeDisplaceInteractable stores as 0.56.
            if(((RotatePipeInteractable)interactables[2]).lerpValue == 1 && ((RotatePipeInteractable)interactables[3]).lerpValue == 1
               && ((RotatePipeInteractable)interactables[4]).lerpValue == 0 && ((PipeDisplaceInteractable)interactables[5]).lerpValue == 1
               && ((PipeDisplaceInteractable)interactables[6]).lerpValue == 0.56f && ((PipeDisplaceInteractable)interactables[7]).lerpValue == 0)
            {
                CompletePipe();
            }
        }
    }

    private void CompletePipe()
    {
        // Removing the listeners means later completions of these six no longer rerun the check.
        interactables[2].onInteractableComplete -= InteractableCompleted;
        interactables[3].onInteractableComplete -= InteractableCompleted;
        interactables[4].onInteractableComplete -= InteractableCompleted;
        interactables[5].onInteractableComplete -= InteractableCompleted;
        interactables[6].onInteractableComplete -= InteractableCompleted;
        interactables[7].onInteractableComplete -= InteractableCompleted;
        interactables[2].canBeInteractedWith = false;
        interactables[3].canBeInteractedWith = false;
        interactables[4].canBeInteractedWith = false;
        interactables[5].canBeInteractedWith = false;
        interactables[6].canBeInteractedWith = false;
        interactables[7].canBeInteractedWith = false;
        completed = true;
        bottomDoor.SetActive(false);
        StartCoroutine(ShakePipes.instance.ShakeMaze());

        CameraManager3D.instance.MoveToBaseNode(false);
        tank.OpenTank();
    }
}
