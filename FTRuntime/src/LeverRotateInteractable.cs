/*
 * Rotates a lever by dragging. While it is held, pointer movement scaled to the screen and
 * projected on moveDirection moves a target fraction. The shown rotation eases toward that target
 * each frame, and the audio volume follows the gap between them. On release the target snaps to 0
 * or 1, and with onlyOnce a return to 0 locks and completes the lever.
 */
using UnityEngine;

public class LeverRotateInteractable : DragInteractable
{

    public Vector3 currentDisplacement, minimalDisplacement, maximumDisplacement;

    public Vector2 moveDirection;

    public float lerpValue;

    private float currentValue;

    [SerializeField]
    private float openSpeed = 8;

    [SerializeField]
    private bool onlyOnce;

    private AudioSource myAudio;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();
        // The start fraction is currentDisplacement's distance from the minimum over the full
        // range: 30 units from the minimum on a 60-unit range starts at 0.5.
        lerpValue = currentValue = (Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement));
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
            Vector2 inputDelta = InputProcessor.instance.GetDeltaPosition();

            inputDelta.x /= Screen.width;
            inputDelta.y /= Screen.height;

            float lerpDelta = Vector2.Dot(inputDelta, moveDirection) * openSpeed;

            lerpValue = Mathf.Clamp(lerpValue + lerpDelta, 0, 1f);
        }

        // Each frame closes 20*deltaTime of the remaining gap, about a third at 60 fps.
        currentValue += ((lerpValue - currentValue) * (20f * Time.deltaTime));

        // This sets the volume to ten times the remaining gap, so the sound fades as the lever
        // settles.
        myAudio.volume += Mathf.Abs(lerpValue - currentValue) * 10 - myAudio.volume;

        transform.localEulerAngles = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Mathf.Round snaps to the nearer end: 0.4 becomes 0 and 0.6 becomes 1, while 0.5 rounds
        // to the even value 0.
        lerpValue = Mathf.Round(lerpValue);
        myAudio.Stop();

        if (lerpValue == 0 && onlyOnce)
        {
            canBeInteractedWith = false;
            CompleteInteractable(false, this);
        }
    }

    protected override void Interact(Vector2 position)
    {
        myAudio.loop = true;
        myInteractAudio.Play(myAudio, 0);
        myAudio.volume = 0;
        if (!IsFinished && canBeInteractedWith)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;

        }
    }

}
