/*
 * A clickable toggle button. Each permitted click flips currentState, plays the press or release
 * sound, retints the material and notifies completion listeners. Meanwhile, Update slides the
 * object every frame between its start position and a pressed position. Other code can force the
 * state with DetermineButtonState or gate input with DetermineInteraction, and neither of these
 * reports completion.
 */
using UnityEngine;

public class PressButtonInteractable : InteractableBase
{

    [SerializeField]
    private float moveAmount = 0.003f;

    [SerializeField]
    private Vector3 axis = Vector3.down;

    public bool currentState;

    [SerializeField] private bool startState;

    private Vector3 startPosition;

    /// <summary>
    /// Starts false unless set in the Inspector, so clicks are ignored until
    /// DetermineInteraction(true) or other code enables it.
    /// </summary>
    public bool canInteract;

    [SerializeField] private SimpleAudioEvent upEvent;
    
    private AudioSource myAudio;

    [SerializeField] private bool otherColor;
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        currentState = startState;
        // Captured once here, and Update moves the button relative to it, so the object must sit
        // at its released position when Start runs.
        startPosition = gameObject.transform.localPosition;
        ShouldUpdateColor = false;
        myAudio = GetComponent<AudioSource>();
    }

    protected override void Interact(Vector2 position)
    {
        if (!canBeInteractedWith || !canInteract) return;

        base.Interact(position);
        currentState = !currentState;
        if (currentState)
        {
            myInteractAudio.Play(myAudio);
            if (!otherColor)
            {
                // Multiplying white by 2 gives an over-bright tint of 2 on every channel, while
                // the otherColor variant uses a mid grey instead.
                GetComponent<Renderer>().material.color = Color.white * 2;
            }
            else
            {
                GetComponent<Renderer>().material.color = new Color(0.75f, 0.75f, 0.75f, 1);
            }
        }
        else
        {
            if(upEvent != null)
                upEvent.Play(myAudio);
            GetComponent<Renderer>().material.color = Color.white;
        }

        // Passes false, so listeners hear about every toggle without the interactable counting as
        // finished.
        CompleteInteractable(false, this);
    }
    
    void Update()
    {
        base.Update();
        if (currentState)
        {
            // Travels at 0.08 units per second, so the default 0.003 stroke takes about 0.0375
            // seconds each way.
            gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, startPosition + moveAmount * axis, Time.deltaTime * 0.08f);
        }
        else
        {
            gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, startPosition, Time.deltaTime * 0.08f);
        }
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    public void DetermineButtonState(bool state = false)
    {
        // The release sound plays only on a pressed-to-released change, and only when both the
        // sound and an AudioSource exist; no press sound is played here.
        if (currentState && !state && upEvent != null && myAudio != null)
        {
            upEvent.Play(myAudio);
        }

        currentState = state;
        
        if (currentState)
        {
            if (!otherColor)
            {
                GetComponent<Renderer>().material.color = Color.white * 2;
            }
            else
            {
                GetComponent<Renderer>().material.color = new Color(0.75f, 0.75f, 0.75f, 1);
            }
        }
        else
        {
            GetComponent<Renderer>().material.color = Color.white;
        }
    }

    public void DetermineInteraction(bool canInteract = false)
    {
        this.canInteract = canInteract;
        // Resets the tint to plain white without touching currentState, so Update keeps the button
        // at whichever position that state implies.
        GetComponent<Renderer>().material.color = Color.white;

        if (!canInteract && upEvent != null)
        {
            upEvent.Play(myAudio);
        }
    }

    public void CanBeInteractedWith(bool value)
    {
        canBeInteractedWith = value;
    }
}
