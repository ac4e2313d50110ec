/*
 * Enables the attached Animator on the first permitted interaction. It exposes SwitchAlbert, which
 * lets the camera zoom out, sets interaction mode, hides one object and shows a sprite renderer.
 */
using UnityEngine;

public class BloodAnimationInteractable : InteractableBase
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform firstMask;
    [SerializeField] private Transform secondMask;
    [SerializeField] private EndCracks endCracks;

    private int step = 0;

    private Vector3 startPositionFirst;
    private Vector3 startPositionSecond;

    private float lerpValue1 = 0;
    private float lerpValue2 = 0;


    [SerializeField] private SpriteRenderer Albert;
    [SerializeField] private GameObject oldAlbert;

    protected override void Start()
    {
        base.Start();

        startPositionFirst = firstMask.localPosition;
        startPositionSecond = secondMask.localPosition;


    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        // The base call runs first, so base behaviour still happens when this object is no longer
        // interactable. Clearing the flag afterwards means the animation is started only once.
        if (!canBeInteractedWith)
        {
            return;
        }

        GetComponent<Animator>().enabled = true;
        canBeInteractedWith = false;
    }

    /// <summary>
    /// The empty override replaces the base Update for this object, so none of that per-frame logic
    /// runs here.
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// Switching the camera and interaction state before swapping the visuals returns control to
    /// the player together with the new sprite.
    /// </summary>
    public void SwitchAlbert()
    {
        CameraManager3D.instance.CanZoomOut = true;

        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        oldAlbert.SetActive(false);
        Albert.enabled = true;

    }
}
