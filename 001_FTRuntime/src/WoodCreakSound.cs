/*
 * Exposes one shared instance that holds a creak sound event and the AudioSource fetched in Start.
 * StartWoodSound accepts a duration but does nothing with it.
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
    }

    IEnumerator startServo()
    {
        yield return null;
    }
}
