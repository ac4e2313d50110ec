/*
 * Slides an object between minimalDisplacement and maximumDisplacement with a fixed number of
 * stops. Dragging sets lerpValue, a 0 to 1 target; currentValue eases toward it each frame and
 * places the object. CurrentIndex is lerpValue rounded to the nearest stop. Listeners get
 * onInteractableComplete(false) on every index change (when updateOnChange is set) and on every
 * release, when lerpValue also snaps to its stop. Sounds follow the movement: a loop whose volume
 * tracks speed, optional clicks per stop and a block sound at either end.
 */
using UnityEngine;

public class IndexSliderInteractable : DragInteractable
{
   
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    public Vector2 moveDirection;
    [SerializeField]
    protected float openSpeed = 8;
    [SerializeField]
    protected int options = 6;
    [SerializeField]
    protected float goalValue;
    protected float lerpValue;
    protected float currentValue;
    private int lastIndex;
    [SerializeField]
    private bool updateOnChange = true;
    public int CurrentIndex;
    private AudioSource myAudio;
    public bool isInteracting;
    [SerializeField]
    private SimpleAudioEvent loopSound;
    [SerializeField]
    private bool clickWhenPassingIndex;
    [SerializeField]
    private SimpleAudioEvent blockSoundEvent;
    [SerializeField]
    private bool clickWhenHittingLimit;
    private bool hastHitLimit;
    private AudioSource myOtherAudio;
    [SerializeField]
    private bool moveWhenTap;
    private float timeSinceTap;
    private int startIndex;

    #region function
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
        // When restored as completed, the slider goes to the maximum end if goalValue is 1 and to
        // the minimum otherwise, then stops updating.
        if(MyCurrentState == CurrentState.Completed)
        {
            lerpValue = 1;
            currentValue = 1;
            if(goalValue == 1)
            {
                transform.localPosition = maximumDisplacement;
            }
            else
            {
                transform.localPosition = minimalDisplacement;
            }

            IsFinished = true;
        }
    }

    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();
        if(GetComponents<AudioSource>().Length > 1)
        {
            myOtherAudio = GetComponents<AudioSource>()[1];
        }
        lerpValue = currentValue = Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement);
    }

    protected override void Update()
    {
        base.Update();
        // Taken before the early return and before recomputing, so it holds the previous frame's
        // index.
        lastIndex = CurrentIndex;
        if(IsFinished)
        {
            return;
        }

        if(IsInteracting)
        {
            if(canBeInteractedWith)
            {
                Vector2 deltaPosition = InputProcessor.instance.GetDeltaPosition();
                deltaPosition.x /= Screen.width;
                deltaPosition.y /= Screen.height;
                // The delta becomes a fraction of the screen. On a 1000-pixel-wide screen, 25
                // pixels along moveDirection (1, 0) with openSpeed 8 adds 0.2.
                lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(deltaPosition, moveDirection) * openSpeed, 0, 1);
            }
        }

        if(myAudio)
        {
            // The expression reduces to the clamped speed term: volume is five times this frame's
            // movement, capped at 0.7. A gap of 0.1 at 0.02 seconds per frame gives 0.2.
            myAudio.volume = Mathf.Clamp(myAudio.volume + (Mathf.Abs((lerpValue - currentValue) * ((20f * Time.deltaTime)) * 5f) - myAudio.volume), 0f, .7f);
        }

        // Closes 20 times deltaTime of the remaining gap each frame; at 0.02 seconds per frame
        // that is 40 percent.
        currentValue += (lerpValue - currentValue) * ((20f * Time.deltaTime));

        // With 6 options, a lerpValue of 0.47 gives 2.35, which is index 2.
        CurrentIndex = Mathf.RoundToInt(lerpValue * (options - 1));

        if (myOtherAudio != null && clickWhenPassingIndex)
        {
            if (lastIndex != CurrentIndex)
            {
                Debug.Log("1");
                myInteractAudio.Play(myOtherAudio, 0);
            }
        }

        if (CurrentIndex != lastIndex)
        {
            if (updateOnChange)
            {
                onInteractableComplete(false, this);
            }
        }

        // Uses the local isInteracting flag. The block sound plays once per arrival at an end and
        // rearms when the slider leaves it.
        if (clickWhenHittingLimit && isInteracting)
        {
            if (lerpValue == 0 && currentValue < .02f && lerpValue < currentValue)
            {
                if (hastHitLimit == false)
                {
                    blockSoundEvent.Play(myOtherAudio, 0);
                    hastHitLimit = true;

                }
            }
            else if(lerpValue == 1 && currentValue > .98f && lerpValue > currentValue)
            {
                if (hastHitLimit == false)
                {
                    blockSoundEvent.Play(myOtherAudio, 0);
                    hastHitLimit = true;

                }
            }
            else
            {
                hastHitLimit = false;
            }

        }

        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
    }

    public float GetCurrentValue()
    {
        return currentValue;
    }

    protected override void Interact(Vector2 position)
    {
        startIndex = CurrentIndex;
        timeSinceTap = Time.timeSinceLevelLoad;

        isInteracting = true;
        if(IsFinished == false)
        {
            if(canBeInteractedWith)
            {
                base.Interact(position);
                currentDisplacement = transform.localPosition;
            }
        }

        if (myAudio)
        {
            if (loopSound != null)
            {
                myAudio.loop = true;
                loopSound.Play(myAudio, 0);
            }
        }

    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        isInteracting = false;
        if (myInteractAudio != null)
        {
            if (myAudio)
            {

                myAudio.loop = false;
                myInteractAudio.Play(myAudio, 0);
            }
        }

        CurrentIndex = Mathf.RoundToInt(lerpValue * (options - 1));

        // A release within 0.2 seconds that left the index unchanged counts as a tap. It advances
        // one stop, wrapping from the last stop to 0.
        if(Time.timeSinceLevelLoad - timeSinceTap < .2f && startIndex == CurrentIndex && moveWhenTap)
        {
            CurrentIndex = (CurrentIndex + 1) % options;
            if (myInteractAudio != null)
            {
                myInteractAudio.Play(myOtherAudio, 0);
            }
        }
        // Snaps the target to the stop: index 2 of 6 gives 0.4.
        lerpValue = (float)CurrentIndex / (float)(options - 1);

        if (onInteractableComplete != null)
        {
            onInteractableComplete(false, this);
        }
    }

    /// <summary>
    /// Only sets the target; currentValue eases to it over the following frames and the object
    /// follows.
    /// </summary>
    public void SetIndex(int index)
    {
        CurrentIndex = index;
        lerpValue = (float)CurrentIndex / (float)(options - 1);
    }
    #endregion
}
