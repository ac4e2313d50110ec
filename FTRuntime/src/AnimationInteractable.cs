/*
 * Animates a compartment open on its first press, and after EnableReverse re-arms it, plays a
 * reverse animation that carries the bee along. On the forward path the animator runs, and
 * completion of the child PickUpInteractable calls GearPickedUp. GearPickedUp re-enables this
 * collider and turns off the camera node's collider. On the reverse path, MoveBee makes the bee
 * follow child 0 for about a second and then sends it to the lens door. CloseCompartmentWithoutBee
 * plays the reverse animation alone.
 */
using System.Collections;
using UnityEngine;

public class AnimationInteractable : InteractableBase
{
    /// <summary>
    /// Selects the branch taken in Interact; only EnableReverse sets it.
    /// </summary>
    private bool reverse = false;

    private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent beeSoundTimeTravel;
    [SerializeField] private SimpleAudioEvent butterflySoundTimeTravel;
    [SerializeField] private SimpleAudioEvent beeSoundTimeTravelEnd;
    [SerializeField] private SimpleAudioEvent butterflySoundTimeTravelEnd;

    [SerializeField] private CameraNode myNode;

    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (!canBeInteractedWith)
            return;

        // Completion is reported before the animation starts, and interaction then stays blocked
        // until EnableReverse.
        CompleteInteractable(true, this);
        canBeInteractedWith = false;
        if (reverse)
        {
            GetComponent<Animator>().enabled = true;
            // Restarts the reverse state on layer 0 from normalized time 0.
            GetComponent<Animator>().Play("AnotherGearAnimationReverse", 0, 0);
            StartCoroutine(MoveBee());
            myNode.ReactivateCollider = false;
            myNode.GetComponent<Collider>().enabled = false;
        }
        else
        {
            GetComponent<Animator>().enabled = true;
            // Subscribed on the forward press only, since interaction stays blocked until the
            // reverse press.
            GetComponentInChildren<PickUpInteractable>().onInteractableComplete += GearPickedUp;
            GetComponent<Collider>().enabled = false;
        }

        if(myAudio != null && myInteractAudio != null)
        {
            myInteractAudio.Play(myAudio);
        }
    }

    public void CloseCompartmentWithoutBee()
    {
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("AnotherGearAnimationReverse", 0, 0);
      
        myNode.ReactivateCollider = false;
        myNode.GetComponent<Collider>().enabled = false;
    }

    private void GearPickedUp(bool pickedUp, InteractableBase gear)
    {
        GetComponent<Collider>().enabled = true;

        myNode.ReactivateCollider = false;
        myNode.GetComponent<Collider>().enabled = false;
    }

    public void Open()
    {
        GetComponent<Animator>().enabled = true;
        canBeInteractedWith = false;
    }

    public void EnableReverse()
    {
        // Re-arms both this object and its camera node for the reverse press.
        myNode.ReactivateCollider = true;
        myNode.GetComponent<Collider>().enabled = true;
        IsFinished = false;
        canBeInteractedWith = true;
        reverse = true;
        GetComponent<Collider>().enabled = true;
    }

    private IEnumerator MoveBee()
    {
        if (AchievementManager.instance != null)
        {
            AchievementManager.instance.Level23DAchievement4();
        }
        BeeAnimations bee = FindObjectOfType<BeeAnimations>();
        // Uses the bee's second AudioSource, looped while the bee moves.
        bee.GetComponents<AudioSource>()[1].loop = true;
        // Game token id 0 selects the bee sound, and any other id selects the butterfly sound.
        if (GameTokenManager.instance.id == 0)
        {
            beeSoundTimeTravel.Play(bee.GetComponents<AudioSource>()[1]);
        }
        else
        {
            butterflySoundTimeTravel.Play(bee.GetComponents<AudioSource>()[1]);
        }
        // Disabling the bee's animator lets its transform be moved directly.
        bee.GetComponent<Animator>().enabled = false;
        Vector3 lastPosition = transform.GetChild(0).position;
        float timer = 0;
        while (timer < 1)
        {
            yield return null;
            timer += Time.deltaTime;
            // Adds child 0's movement since the last frame, so the bee rides along with the
            // animated compartment for about one second.
            bee.transform.position += transform.GetChild(0).position - lastPosition;
            lastPosition = transform.GetChild(0).position;
        }
        bee.GetComponents<AudioSource>()[1].loop = false;
        if (GameTokenManager.instance.id == 0)
        {
            beeSoundTimeTravelEnd.Play(bee.GetComponents<AudioSource>()[1]);
        }
        else
        {
            butterflySoundTimeTravelEnd.Play(bee.GetComponents<AudioSource>()[1]);
        }
        bee.TriggerBeeToLensDoor();
    }
}
