/*
 * A singleton helper plays cutscene audio events on this object's AudioSource, with looping
 * switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ServoSound : MonoBehaviour
{
    public static ServoSound instance;
    [SerializeField] private SimpleAudioEvent servoSound;
    [SerializeField] private AudioEvent cutsceneScreen;
    [SerializeField] private AudioEvent cutsceneCards;
    [SerializeField] private AudioEvent cutsceneStartCards;
    private AudioSource myAudio;
    float timeLeft;
    float targetVolume;


    void Start()
    {
       // Requires an AudioSource on the same GameObject.
       myAudio = GetComponent<AudioSource>();
    }

    private void Awake()
    {
        // A later instance overwrites this reference.
        instance = this;
    }

    public void StartServoSound(float time)
    {
        // A call while the sound plays only extends the time it keeps playing.
        if (timeLeft > 0)
        {
            timeLeft += time;
            return;
        }
        timeLeft = time;
        servoSound.Play(myAudio);
        myAudio.loop = true;
        targetVolume = myAudio.volume;
        StartCoroutine(startServo());
    }

    public void StartScreenCutscene()
    {
        cutsceneScreen.Play(myAudio,0);
        // Set after Play, so the source does not loop however it was configured.
        myAudio.loop = false;
    }
    public void StartCardCutscene()
    {
        cutsceneCards.Play(myAudio, 0);
        myAudio.loop = false;
    }
    public void StartStartCardCutscene()
    {
        cutsceneStartCards.Play(myAudio, 0);
        myAudio.loop = false;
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
