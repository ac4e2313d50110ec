/*
 * A drag-to-slide object: while held, drag movement along moveDirection shifts a target value
 * (lerpValue) between 0 and 1, and the shown value (currentValue) eases toward it each frame,
 * placing the object between minimalDisplacement and maximumDisplacement. When the shown value
 * comes within 0.05 of goalValue, the object snaps there, ends the press and reports finished. An
 * AudioSource, if present, loops while held, with volume (and pitch if influencePitch) following
 * how far the shown value lags.
 */
using UnityEngine;

public class DisplaceInteractable : DragInteractable
{
    [SerializeField]
    protected float openSpeed = 8f;

    public Vector3 currentDisplacement, minimalDisplacement, maximumDisplacement;
    public Vector2 moveDirection;

    [SerializeField]
    protected float goalValue;

    [SerializeField]
    private bool turnOffCollider;

    protected float lerpValue;
    protected float currentValue;

    private AudioSource myAudio;

    [SerializeField]
    private bool influencePitch;

    private bool startedLoop;
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();

        if (MyCurrentState == CurrentState.Completed)
        {
            lerpValue = goalValue;
            currentValue = goalValue;

            if (goalValue == 1)
            {
                transform.localPosition = maximumDisplacement;
            }
            else
            {
                transform.localPosition = minimalDisplacement + goalValue * (maximumDisplacement - minimalDisplacement);
            }
            IsFinished = true;
        }
    }

    protected override void Start()
    {
        base.Start();

        myAudio = GetComponent<AudioSource>();
        if (myAudio)
        {
            startedLoop = myAudio.loop;
        }


        // Starting value is currentDisplacement's share of the full range; min (0,0,0), max
        // (0,2,0), current (0,0.5,0) gives 0.25.
        lerpValue = currentValue = Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement);
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
            return;

        if (IsInteracting)
        {
            Vector2 currentDelta = InputProcessor.instance.GetDeltaPosition();
            currentDelta.x /= Screen.width;
            currentDelta.y /= Screen.height;

            // Delta is a fraction of the screen; with moveDirection (1,0), a 96 px drag on a
            // 1920-wide screen adds 0.05 × 8 = 0.4.
            lerpValue = Mathf.Clamp(lerpValue + (Vector2.Dot(currentDelta, moveDirection) * openSpeed), 0, 1);
        }

        // Closes 20 × deltaTime of the gap each frame, a third of it at 60 fps.
        currentValue += (lerpValue - currentValue) * (20f *Time.deltaTime);

        if (myAudio)
        {
            // At 60 fps a gap of 0.06 gives 0.06 × 0.333 × 50 = 1, full volume.
            myAudio.volume = Mathf.Clamp01(Mathf.Abs(lerpValue - currentValue) * (20 * Time.deltaTime) * 50);
        }

        if (myAudio && influencePitch)
        {
            myAudio.pitch = Mathf.Clamp(Mathf.Abs(lerpValue - currentValue) * (20 * Time.deltaTime) * 50, 0.5f, 1.2f);
        }

        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);

        if (currentValue > (goalValue - 0.05f) && currentValue < (goalValue + 0.05f))
        {
            if (myAudio)
                myAudio.volume = 0;
            // Calling base skips this class's override, so the audio is not stopped here, only
            // silenced above.
            base.StopInteraction(currentPosition);
            CompleteInteractable(true, this);

            transform.localPosition = minimalDisplacement + goalValue * (maximumDisplacement - minimalDisplacement);

            if(turnOffCollider)
                GetComponent<Collider>().enabled = false;
        }
    }

    public float GetCurrentValue(){ return currentValue;}

    protected override void Interact(Vector2 position)
    {
        if(!IsFinished)
        {
            base.Interact(position);

            currentDisplacement = transform.localPosition;
        }

        if (myAudio && myInteractAudio != null)
            myInteractAudio.Play(myAudio);

        // The loop starts silent until the value moves.
        if(myAudio)
            myAudio.volume = 0;

        if(myAudio)
            myAudio.loop = true;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        if(myAudio)
            myAudio.Stop();

        if(myAudio)
        {
            // Restores the loop setting found at Start.
            if(!startedLoop)
                myAudio.loop= false;         
        }
    }
}
