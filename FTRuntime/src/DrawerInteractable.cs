/*
 * Moves a drawer up and down with the player's vertical drag, held between maxDownValue and
 * maxUpValue, and drives two AudioSources from the motion. Start records the resting x and z and
 * sets maxUpValue as the first target. While dragging, Update eases the transform toward a clamped
 * target each frame, fades a sliding sound by speed, and plays an end-stop sound when the target
 * reaches either limit while moving toward it.
 */
using UnityEngine;

public class DrawerInteractable : DragInteractable
{
    private float lastValue;
    private float currentYValue;
    [SerializeField]
    public float maxUpValue;
    [SerializeField]
    public float maxDownValue;
    private Vector3 objectStartPosition;
    private AudioSource myAudio;
    private AudioSource myOtherAudio;
    [SerializeField]
    SimpleAudioEvent drawerEnd;

    bool opened;
    bool closed;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // Index 1 means the object must carry at least two AudioSource components; the second is
        // kept for the end-stop sound.
        myOtherAudio = GetComponents<AudioSource>()[1];
        base.Start();
        objectStartPosition = transform.localPosition;
        // The target starts at the top limit, so the drawer is treated as resting at maxUpValue.
        currentYValue = maxUpValue;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        myInteractAudio.Play(myAudio, 0);
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting)
        {
            lastValue = currentYValue;
            // Drag distance is divided by screen height and scaled by 6: dragging 108 pixels on a
            // 1080-pixel screen moves the target 0.6 units before clamping.
            currentYValue = Mathf.Clamp(currentYValue + (InputProcessor.instance.GetDeltaPosition().y / Screen.height) * 6f, maxDownValue, maxUpValue);
            if (myAudio)
            {
                // Volume eases toward a level proportional to how far the target moved this frame,
                // so fast drags are louder and a still drawer fades out.
                myAudio.volume = Mathf.Clamp01(myAudio.volume + (Mathf.Abs(lastValue - currentYValue) * 200f * Time.deltaTime - myAudio.volume) * Time.deltaTime * 8f);
            }
            // Closes 16 × deltaTime of the remaining gap to the target each frame, keeping x and z
            // at their start values.
            transform.localPosition = new Vector3(objectStartPosition.x, transform.localPosition.y + (currentYValue - transform.localPosition.y) * Time.deltaTime * 16, objectStartPosition.z);
            
            // opened latches so the end sound plays once per arrival; it is cleared on any frame
            // that is not a downward move within 0.015 of the lower limit, including frames where
            // the clamp leaves the target unchanged.
            if (Mathf.Abs(currentYValue - maxDownValue) < .015f && currentYValue - lastValue < 0f)
            {
                if (!opened)
                {
                    opened = true;
                    drawerEnd.Play(myOtherAudio, 0);
                    // The end sound is scaled by the current slide volume, so a slow arrival gives
                    // a quieter end sound.
                    myOtherAudio.volume *= myAudio.volume;

                    currentYValue = maxDownValue;
                    transform.localPosition = new Vector3(objectStartPosition.x, transform.localPosition.y + (currentYValue - transform.localPosition.y) * Time.deltaTime * 16, objectStartPosition.z);
                }
            }
            else
            {
                opened = false;
            }
            if (Mathf.Abs(currentYValue - maxUpValue) < .015f && currentYValue - lastValue > 0f)
            {
                if (!closed)
                {
                    closed = true;
                    drawerEnd.Play(myOtherAudio, 0);
                    myOtherAudio.volume *= myAudio.volume;
                    currentYValue = maxUpValue;
                    transform.localPosition = new Vector3(objectStartPosition.x, transform.localPosition.y + (currentYValue - transform.localPosition.y) * Time.deltaTime * 16, objectStartPosition.z);
                }
            }
            else
            {
                closed = false;
            }
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        myAudio.Stop();
    }
}
