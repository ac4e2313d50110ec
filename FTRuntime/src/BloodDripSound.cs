/*
 * Plays the drip audio event through this object's AudioSource when asked, and stops that source
 * when asked.
 */
using UnityEngine;

public class BloodDripSound : MonoBehaviour
{
    [SerializeField]
    SimpleAudioEvent bloodDrip;

    AudioSource myAudio;

    void Start()
    {
        myAudio = GetComponent<AudioSource>();
    }

    public void PlayBloodSound()
    {
        bloodDrip.Play(myAudio);
    }

    public void StopAudio()
    {
        myAudio.Stop();
    }
}
