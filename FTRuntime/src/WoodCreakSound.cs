/*
 * Exposes one shared instance that holds a creak sound event and the AudioSource fetched in Start.
 * StartWoodSound plays the creak for the given duration, then fades it out and stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WoodCreakSound : MonoBehaviour
{
    public static WoodCreakSound instance;
    [SerializeField] SimpleAudioEvent woodCreakSound;
    AudioSource myAudio;
    float timeLeft;
    float targetVolume;
    private void Start()
    {
        myAudio = GetComponent<AudioSource>();
    }
    private void Awake()
    {
        instance = this;
    }
    public void StartWoodSound(float time = 1f)
    {
        // A call while the sound plays only extends the time it keeps playing.
        if (timeLeft > 0)
        {
            timeLeft += time;
            return;
        }
        timeLeft = time;
        woodCreakSound.Play(myAudio);
        myAudio.loop = true;
        targetVolume = myAudio.volume;
        StartCoroutine(startServo());
    }

    IEnumerator startServo()
    {
        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            yield return null;
        }
        // Fades out over a fifth of a second; a call during the fade starts the sound again.
        while (myAudio.volume > 0)
        {
            if (timeLeft > 0) yield break;
            myAudio.volume = Mathf.MoveTowards(myAudio.volume, 0, targetVolume * 5 * Time.deltaTime);
            yield return null;
        }
        myAudio.Stop();
    }
}
