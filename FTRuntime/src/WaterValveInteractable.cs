/*
 * Valve that spins while held and completes itself after one full turn, playing an opening sound
 * when interaction starts if it is not yet finished.
 */
using UnityEngine;

public class WaterValveInteractable : InteractableBase
{
    public float rotation;
    [SerializeField] private SimpleAudioEvent faucetOpen;

    protected override void Start()
    {
        base.Start();
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    protected override void Interact(Vector2 position)
    {
        if (!IsFinished)
        {
            faucetOpen.Play(GetComponent<AudioSource>());
        }
        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();
        if (IsInteracting)
        {
            if(rotation < 360f)
            {
                // At 720 degrees per second, holding for about 0.5 s completes a turn; at 60 fps
                // each frame adds 12 degrees.
                rotation += 720f * Time.deltaTime;
                // The frame that overshoots 360 completes the valve, and the clamp then makes
                // rotation < 360 false, so completion fires once.
                if(rotation > 360f)
                {
                    GetComponent<AudioSource>().Stop();
                    CompleteInteractable(true, this);
                    rotation = 360f;
                }
            }

            // The negated angle turns the valve clockwise as seen in 2D.
            transform.localEulerAngles = new Vector3(0f, 0f, -rotation);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Letting go stops the opening sound but keeps the accumulated rotation, so the next hold
        // continues from where it stopped.
        GetComponent<AudioSource>().Stop();
    }
}
