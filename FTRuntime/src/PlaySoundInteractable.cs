/*
 * Plays its audio on each press, reports a completion that is not finished, and tilts by
 * displacement until released. Update slerps toward the target rotation with factor
 * min(deltaTime*40, 1), which is about 0.67 per frame at 60 fps.
 */
using UnityEngine;

public class PlaySoundInteractable : InteractableBase

{
    private AudioSource myAudio;
    [SerializeField] private Vector3 displacement;
    private Vector3 startRotation;
    private Vector3 targetRotation;
    
    
    protected override void Start()
    {
        base.Start();
        startRotation = targetRotation = transform.localEulerAngles;
        myAudio = GetComponent<AudioSource>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        myAudio.Play();
        CompleteInteractable(false,this);
        targetRotation = startRotation + displacement;
    }

    protected override void StopInteraction(Vector2 rotation)
    {
        base.StopInteraction(rotation);
        targetRotation = startRotation;
    }

    void Update()
    {
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(targetRotation), Mathf.Min(Time.deltaTime * 40, 1));
    }
}
