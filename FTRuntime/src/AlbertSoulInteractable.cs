/*
 * Reports a single press to its listeners and keeps a step and stage counter that public step
 * methods advance while freezing AlbertAnimator. The two step3 methods mark it done, re-enable
 * camera zoom-out and return interaction to Interacting mode. Progress disables zoom-out and sets
 * canProgress only once one of them has run.
 */
using UnityEngine;

public class AlbertSoulInteractable : InteractableBase
{
    private bool firstPress = true;
    private int stage = 0;
    private int step = 0;

    [SerializeField] private Animator AlbertAnimator;
    private bool isAnimating = false;

    public bool canProgress = false;

    private bool isDone = false;

    private AudioSource myAudio;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (!canBeInteractedWith)
            return;

        // Blocks repeat presses before reporting completion with isFinished false.
        canBeInteractedWith = false;
        CompleteInteractable(false, this);
    }

    public void Progress()
    {
        CameraManager3D.instance.CanZoomOut = false;
        if (isDone)
        {
            canProgress = true;
        }
    }

    public void step1stage0()
    {
        // Each step method freezes the animator by setting its speed to 0 and records the step
        // reached.
        AlbertAnimator.speed = 0;
        isAnimating = false;
        step = 1;
    }

    public void step2stage0()
    {
        AlbertAnimator.speed = 0;
        isAnimating = false;
        step = 2;
    }

    public void step3stage0()
    {
        // Acts only in stage 0; in any other stage this call changes nothing.
        if (stage == 0)
        {
            AlbertAnimator.speed = 0;
            isAnimating = false;
            step = 0;
            isDone = true;
            CameraManager3D.instance.CanZoomOut = true;
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        }
    }

    public void step1stage1()
    {
        AlbertAnimator.speed = 0;
        isAnimating = false;
        step = 1;
    }

    public void step2stage1()
    {
        AlbertAnimator.speed = 0;
        isAnimating = false;
        step = 2;
    }

    public void step3stage1()
    {
        AlbertAnimator.speed = 0;
        isAnimating = false;
        // Moves to stage 2, so step3stage0 has no further effect, and clears canProgress until
        // Progress runs again.
        stage = 2;
        step = 0;
        isDone = true;
        canProgress = false;
        CameraManager3D.instance.CanZoomOut = true;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
    }
}
