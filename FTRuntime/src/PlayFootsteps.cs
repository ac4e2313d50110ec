/*
 * Plays the footstep audio event through this object's AudioSource when an animation calls
 * PlayFootstep, but only while layer 0's current state is in its first pass, with normalizedTime
 * below 1.
 */
using UnityEngine;

/// <summary>
/// Quick script to play footsteps from animations
/// </summary>
public class PlayFootsteps : MonoBehaviour
{

    [SerializeField] private SimpleAudioEvent CSFootsteps;
    [SerializeField] private Animator main;

    AudioSource myAudio;

    // Start is called before the first frame update
    void Start()
    {
        myAudio = GetComponent<AudioSource>();
    }


    public void PlayFootstep()
    {
        if (main.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            CSFootsteps.Play(myAudio, 0f);
        }
        
    }
}
