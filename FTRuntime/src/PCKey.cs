/*
 * Plays the pin sound on this object's AudioSource.
 */
using UnityEngine;

public class PCKey : MonoBehaviour
{
    [SerializeField] private SimpleAudioEvent pinSound;

    public void PlayPinSound()
    {
        pinSound.Play(GetComponent<AudioSource>(), 0);
    }
}
