/*
 * Drags a scroll open along a fixed line and finishes it once it is almost fully open. Drag input
 * sets a target fraction (lerpValue) that runs from 0, meaning minimalDisplacement, to 1, meaning
 * maximumDisplacement. The shown fraction (currentValue) eases toward that target every frame, and
 * the object's position, width, a mirrored copy and that copy's two children all follow it. Once
 * the target passes 0.2, a coin is released. Once the shown fraction passes 0.98, or Complete is
 * called, a mask is shown, the sprites are hidden and the component disables itself.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollDisplaceInteractable : DragInteractable
{
    [SerializeField]
    protected float openSpeed = 8f;
    /// <summary>
    /// Set from the transform's local position each time a drag starts while the scroll is
    /// unfinished; Start reads it to get the first fraction.
    /// </summary>
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;

    public Vector2 moveDirection;
    [SerializeField]
    protected float goalValue;
    [SerializeField]
    private bool turnOffCollider;
    protected float lerpValue;
    protected float currentValue;
    private AudioSource myAudio;

    [SerializeField]
    private Transform copyPosition;
    [SerializeField]
    private Transform coin;

    [SerializeField]
    private GameObject totalMask;

    private bool movingCoin;

    private bool done;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
        if (MyCurrentState == CurrentState.Completed)
        {
            // A completed scroll snaps to whichever end goalValue picks, and IsFinished makes
            // Update return at once afterward.
            lerpValue = 1f;
            currentValue = 1f;
            if (goalValue == 1f)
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
        // Puts currentDisplacement on the segment as a fraction: a point 1 unit from min on a
        // 4-unit segment gives 0.25 for both values.
        lerpValue = currentValue = Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement);
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished)
        {
            return;
        }
        if (IsInteracting)
        {
            Vector2 deltaPosition = InputProcessor.instance.GetDeltaPosition();
            // Dividing by the screen size makes a drag independent of resolution; with
            // moveDirection (1,0) and openSpeed 8, a drag of one eighth of the screen width adds
            // 1.
            deltaPosition.x /= Screen.width;
            deltaPosition.y /= Screen.height;
            lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(deltaPosition, moveDirection) * openSpeed, 0f, 1f);
        }
        // Frame-rate-scaled easing: at 60 fps the factor is about 0.33, so each frame closes a
        // third of the remaining gap.
        currentValue += (lerpValue - currentValue) * (20f * Time.deltaTime);
        if (myAudio)
        {
            // The volume follows this frame's easing step: a step of 0.01 times 100 gives full
            // volume, and a scroll at rest is silent.
            myAudio.volume = Mathf.Clamp01(Mathf.Abs(lerpValue - currentValue) * (20f * Time.deltaTime) * 100f);
        }
        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
        transform.localScale = new Vector3(0.948742f * (1f - lerpValue * 0.7f), -0.90488f, 0);
        copyPosition.localPosition = transform.localPosition;

        copyPosition.GetChild(0).transform.localPosition = new Vector3(-0.3735837f + 0.2635837f * lerpValue, 0.01781974f,0);
        copyPosition.GetChild(1).transform.localPosition = new Vector3(0.3533914f - 0.2533914f * lerpValue, 0.01781974f,0);

        // movingCoin makes the coin drop and collider enable happen only once, even if the scroll
        // is later pushed back below 0.2.
        if (lerpValue > 0.2f && !movingCoin)
        {
            movingCoin = true;

            coin.DOLocalMoveY(-0.2f,0.5f);
            coin.GetComponent<BoxCollider>().enabled = true;
        }

        if (currentValue > 0.98f && !done)
        {
            transform.localPosition = maximumDisplacement;

            totalMask.SetActive(true);
            GetComponent<SpriteRenderer>().enabled = false;

            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

            done = true;

            copyPosition.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            copyPosition.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;

            // Disabling the component stops Update, so the scroll cannot be moved once it is done.
            enabled = false;
        }
    }

    /// <summary>
    /// Runs the same finishing steps as Update without waiting for the 0.98 threshold.
    /// </summary>
    public void Complete()
    {
        transform.localPosition = maximumDisplacement;

        totalMask.SetActive(true);
        GetComponent<SpriteRenderer>().enabled = false;

        transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        done = true;

        copyPosition.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        copyPosition.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;

        enabled = false;
    }

    public float GetCurrentValue()
    {
        return currentValue;
    }

    /// <summary>
    /// Sets target and shown value together, so there is no easing. It applies the same pose as
    /// Update but skips the audio, the coin and the finish check.
    /// </summary>
    public void SetCurrentValue(float value)
    {
        lerpValue = value;
        currentValue = value;

        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
        transform.localScale = new Vector3(0.948742f * (1f - lerpValue * 0.7f), -0.90488f,0);
        copyPosition.localPosition = transform.localPosition;

        copyPosition.GetChild(0).transform.localPosition = new Vector3(-0.3735837f + 0.2635837f * lerpValue, 0.01781974f,0);
        copyPosition.GetChild(1).transform.localPosition = new Vector3(0.3533914f - 0.2533914f * lerpValue, 0.01781974f,0);
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }
        // The audio loops during a drag but starts at volume 0; Update raises it only while the
        // scroll is easing.
        myAudio.loop = true;
        if (myAudio)
        {
            myInteractAudio.Play(myAudio, 0f);
        }
        if (myAudio)
        {
            myAudio.volume = 0f;
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        myAudio.loop = false;
        if (myAudio)
        {
            myAudio.Stop();
        }
    }
}
