/*
 * Runs the maze's sliding stage. The sliders start disabled. Completing the PlaceInteractable
 * subscribes this handler to the RotateInteractable, and completing that enables every slider and
 * the animator. Once four rail sliders report finished, a coroutine moves the two doors apart over
 * about one second, then raises the platform over about another second, and the pickup object is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class MazeMovementPuzzle : PuzzleBase
{
    /// <summary>
    /// Pairs one slider with the start and end nodes that EnableSliders passes to its
    /// EnableMovement.
    /// </summary>
    [System.Serializable]
    private class RailSlideInteractableSettings
    {
        [SerializeField]
        private RailSlideInteractable _interactable;
        public RailSlideInteractable Interactable => _interactable;

        [SerializeField]
        private RailNode _startNode;
        public RailNode StartNode => _startNode;

        [SerializeField]
        private RailNode _endNode;
        public RailNode EndNode => _endNode;
    }


    [SerializeField]
    private RailSlideInteractableSettings[] _interactableSettings;

    [SerializeField]
    Animator animator;

    [SerializeField]
    Transform leftdoor;

    [SerializeField]
    Transform rightDoor;

    [SerializeField]
    Transform platform;

    [SerializeField]
    GameObject pikcup;

    protected override void Start()
    {
        base.Start();

        // Sliders are disabled here so that none can be moved before EnableSliders runs.
        foreach (RailSlideInteractableSettings r in _interactableSettings)
        {
            if (r != null)
            {
                r.Interactable.enabled = false;
            }
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // The rotate step only reports to this puzzle after the placement step has completed,
        // which chains the two steps in order.
        if (interactable is PlaceInteractable)
        {
            (interactables.First(i => i is RotateInteractable)).onInteractableComplete += InteractableCompleted;
        }

        else if (interactable is RotateInteractable)
        {
            EnableSliders();
            animator.enabled = true;
        }

        else if (interactable is RailSlideInteractable)
        {
            // This counts finished rail sliders across the whole interactables list, not across
            // _interactableSettings. The doors open only when the count is exactly 4.
            if (interactables.Count(i => i is RailSlideInteractable && i.GetIsFinished()) == 4)
            {
                StartCoroutine(OpenDoor());
                pikcup.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Each phase moves timer from 0 towards 1 at one unit per second. Positions are set before
    /// timer is incremented, so the last frame falls just short of the full offset. For example,
    /// with a deltaTime of 0.02, the last value of timer is 0.98 and each door moves 0.0276 along
    /// local z, in opposite directions.
    /// </summary>
    IEnumerator OpenDoor()
    {
        float timer = 0;
        Vector3 startPos1 = rightDoor.transform.localPosition;
        Vector3 startPos2 = leftdoor.transform.localPosition;
        Vector3 startPos3 = platform.transform.localPosition;
        while (timer < 1) // Opening doors
        {
            rightDoor.transform.localPosition = startPos1 - Vector3.forward * 0.0282f * timer;
            leftdoor.transform.localPosition = startPos2 + Vector3.forward * 0.0282f * timer;
            timer += Time.deltaTime * 1;
            yield return null;
        }

        timer = 0;
        // Starts only after the doors finish, and raises the platform up to 0.05 local units along
        // y.
        while (timer < 1) // Move platform up
        {
            platform.transform.localPosition = startPos3 + Vector3.up * .05f * timer;
            timer += Time.deltaTime * 1;
            yield return null;
        }

    }

    /// <summary>
    /// Called by MazePlacementPuzzle and MazePuzzleInitializer. Only sliders that have an EndNode
    /// are subscribed, so a slider without one never reports back, and the count of four depends on
    /// the others.
    /// </summary>
    public void EnableSliders()
    {
        Debug.Log(transform.name + " enabled sliders");
        foreach (RailSlideInteractableSettings r in _interactableSettings)
        {
            if (r != null)
            {
                r.Interactable.enabled = true;
                if (r.EndNode != null)
                {
                    r.Interactable.onInteractableComplete += InteractableCompleted;
                }
                r.Interactable.EnableMovement(r.StartNode, r.EndNode);
            }
        }
    }
}
