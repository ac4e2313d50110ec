/*
 * A printer key that toggles between up and pressed, turns grey while pressed, and reports each
 * toggle as a completion that is not finished. The owner locks and unlocks it through canInteract.
 * Update slides it along axis by moveAmount at 0.08 units per second, so the default 0.003 travel
 * takes about 0.04 s.
 */
using UnityEngine;

public class PrinterPressButtonInteractable : InteractableBase
{
    public bool currentState;
    [SerializeField] float moveAmount = 0.003f;
    [SerializeField] private Vector3 axis = Vector3.down;
    [SerializeField] private bool startState;

    private Vector3 startPosition;
    /// <summary>
    /// Starts false, so presses are ignored until the owner enables it, as ClearCode and
    /// DetermineInteraction do.
    /// </summary>
    public bool canInteract;
    [SerializeField] private SimpleAudioEvent pressRelease;
    private AudioSource myAudio;
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        currentState = startState;
        startPosition = transform.localPosition;
        // Colour is handled here: grey when pressed and white when up.
        ShouldUpdateColor = false;
        myAudio = GetComponent<AudioSource>();
    }

    protected override void Interact(Vector2 position)
    {
        if(!canInteract)
            return;
        base.Interact(position);
        currentState = !currentState;
        if (currentState)
        {
            GetComponent<Renderer>().material.color = new Color(0.8f, 0.8f, 0.8f);
        }
        else
        {
            GetComponent<Renderer>().material.color = Color.white;
        }
        if(!currentState && pressRelease!=null)
            pressRelease.Play(myAudio);

        CompleteInteractable(false,this);
    }

    protected override void Update()
    {
        base.Update();
        if (currentState)
        {
            transform.localPosition =
                Vector3.MoveTowards(transform.localPosition, startPosition + moveAmount * axis, Time.deltaTime*0.08f);
        }
        else
        {
            transform.localPosition =
                    Vector3.MoveTowards(transform.localPosition, startPosition, Time.deltaTime*0.08f);
        }
    }

    /// <summary>
    /// Plays the interact sound only when the key went down; going up plays pressRelease in
    /// Interact instead.
    /// </summary>
    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
        if (myInteractAudio && currentState)
        {
            myInteractAudio.Play(myAudio);
        }
    }

    /// <summary>
    /// Forces the state, up by default, and plays the release sound only on a change from pressed
    /// to up.
    /// </summary>
    public void DetermineButtonState(bool state = false)
    {
        if(currentState && !state && pressRelease!=null)
            pressRelease.Play(myAudio);
        currentState = state;
        if (currentState)
        {
            GetComponent<Renderer>().material.color = new Color(0.8f, 0.8f, 0.8f);
        }
        else
        {
            GetComponent<Renderer>().material.color = Color.white;
        }
    }

    /// <summary>
    /// Sets the lock and turns the key grey, whatever its state.
    /// </summary>
    public void DetermineInteraction(bool canInteract = false)
    {
        this.canInteract = canInteract;
        GetComponent<Renderer>().material.color = new Color(0.8f, 0.8f, 0.8f);
    }
}
