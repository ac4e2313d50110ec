/*
 * A draggable pipe that slides between minimalDisplacement and maximumDisplacement. Pointer
 * movement projected onto moveDirection sets a 0–1 target in lerpValue. currentValue eases toward
 * that target each frame and sets the position. On release the target snaps to an end or, for
 * three-part pipes, also to the middle.
 */
using UnityEngine;
using UnityEngine.UI;

public class PipeDisplaceInteractable : DragInteractable
{
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    public Vector2 moveDirection;
    [SerializeField] protected float openSpeed = 8;
    [SerializeField] protected float goalValue;
    public float lerpValue;
    protected float currentValue;
    AudioSource myAudio;
    [SerializeField] private bool is3Parted;
    protected override void Awake()
    {
        base.Awake();
    }
    public override void Initialize()
    {
        base.Initialize();
        // A restored completed pipe jumps to the end given by goalValue (1 means maximum) and is
        // marked finished.
        if(MyCurrentState == CurrentState.Completed)
        {
            lerpValue = 1;
            currentValue = 1;
            if(goalValue == 1)
            transform.localPosition = maximumDisplacement;
            else
            transform.localPosition = minimalDisplacement;
            IsFinished = true;
        }
    }
    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();
        // Starting fraction comes from where currentDisplacement lies between the two ends.
        lerpValue = currentValue = Vector3.Distance(currentDisplacement,minimalDisplacement)/Vector3.Distance(maximumDisplacement,minimalDisplacement);
    }
    protected override void Update()
    {
        base.Update();
        if (IsFinished)
        {
            return;
        }

        if(!canBeInteractedWith)
        {
            return;
        }

        if(IsInteracting)
        {
            Vector2 pos = InputProcessor.instance.GetDeltaPosition();
            pos.x /= Screen.width;
            pos.y /= Screen.height;
            // The delta is in screen fractions: a 96 px move on a 1920-wide screen along
            // moveDirection (1,0) with openSpeed 8 adds 0.05 × 8 = 0.4.
            lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(pos,moveDirection)*openSpeed,0,1);
        }
        // slowly move via move speed to the target direction
        currentValue += (lerpValue- currentValue)*(20*Time.deltaTime);
        transform.localPosition = Vector3.Lerp(minimalDisplacement,maximumDisplacement,currentValue);
    }
    public float GetCurrentValue()
    {
        return currentValue;
    }
    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }
    }
    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        if (is3Parted)
        {
            // Rounds to halves. Mathf.Round sends an exact .5 to the even integer, so 0.25 snaps
            // to 0 and 0.75 to 1. The middle stop is then stored as 0.56, the value PipePuzzle
            // checks for.
            lerpValue = Mathf.Round(lerpValue * 2) / 2;
        }
        else
        {
            lerpValue = Mathf.Round(lerpValue);
        }
        if (lerpValue == 0.5f)
        {
            lerpValue = 0.56f;
        }

        CompleteInteractable(false, this);
    }
}
