/*
 * Fades AudioSources in and out with coroutines run on this component, reached through a static
 * instance that Awake sets, so the last one to wake is the one used. FadeIn starts playback and
 * then ramps the volume up, while FadeOut only ramps it down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

    public static AudioManager instance;
    private void Awake() {
        instance = this;    
    }

    public void FadeIn(SimpleAudioEvent audioEvent, AudioSource source, float duration = 0.2f) {
        audioEvent.Play(source, 0);
        // Zeroed after Play so the ramp in FadeInAudio starts from silence.
        source.volume = 0;
        StartCoroutine(FadeInAudio(audioEvent, source, duration));
    }
    private IEnumerator FadeInAudio(SimpleAudioEvent audioEvent, AudioSource source, float duration = 0.2f) {
        float timer = 0;
        float randomVolume = Random.Range(audioEvent.volume.minValue, audioEvent.volume.maxValue);
        while(timer < duration) {
            // Linear ramp: with a target of 0.8 and a duration of 0.2, the volume is 0.4 at 0.1 s.
            source.volume = randomVolume * timer / duration;
            yield return null;
            timer += Time.deltaTime;
        }
        source.volume = randomVolume;
    }
    public void FadeOut(SimpleAudioEvent audioEvent, AudioSource source, float duration = 0.2f) {
        StartCoroutine(FadeOutAudio(audioEvent, source, duration));
    }
    private IEnumerator FadeOutAudio(SimpleAudioEvent audioEvent, AudioSource source, float duration = 0.2f) {
        float timer = 0;
        float startVolume = source.volume;
        while(timer < duration) {
            source.volume = startVolume - startVolume * timer / duration;
            yield return null;
            timer += Time.deltaTime;
        }
        source.volume = 0;
    }
}
