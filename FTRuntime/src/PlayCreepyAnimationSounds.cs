/*
 * Plays one-shot clips chosen by fixed index on this object's AudioSource, and starts or stops a
 * screen noise on the first child's AudioSource.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayCreepyAnimationSounds : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> CreepySounds;
    [SerializeField]
    private SimpleAudioEvent screenNoise;

    public void PlayCandleSound()
    {
        // The list needs at least four clips, since the candle, chess, clock and rose sounds use
        // indexes 0 to 3.
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[0]);
        screenNoise.Play(gameObject.transform.GetChild(0).GetComponent<AudioSource>());
    }
    public void PlayChessSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[1]);
    }
    public void PlayClockSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[2]);
    }
    public void PlayRoseSound()
    {
        GetComponent<AudioSource>().PlayOneShot(CreepySounds[3]);
    }
    public void StopScreenNoise()
    {
        // Stops the first child's source, which is where PlayCandleSound starts the screen noise.
        gameObject.transform.GetChild(0).GetComponent<AudioSource>().Stop();
    }
}
