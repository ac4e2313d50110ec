/*
 * Plays one randomly chosen clip with volume and pitch drawn from the configured ranges,
 * optionally fading the volume in with a DOTween tween. The first source passed to Play is
 * remembered so Stop can be called without an argument.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class SimpleAudioEvent : AudioEvent
{
    public AudioClip[] clips;
    public RangedFloat volume = new RangedFloat(0.4f, 0.6f);
    public RangedFloat pitch = new RangedFloat(0.9f, 1.1f);
    private AudioSource mySource;

    public override void Play(AudioSource source, float fadeDuration = 0)
    {
        // With no clips, returns before the source is touched.
        if (clips.Length == 0)
            return;

        // Only the first source is kept; later calls with other sources do not replace it.
        if (mySource == null)
            mySource = source;

        source.enabled = true;
        source.clip = clips[Random.Range(0, clips.Length)];

        if (fadeDuration > 0)
        {
            source.volume = 0;
            // Kills earlier tweens on the source so an older fade cannot run against the new one.
            source.DOKill();
            source.DOFade(Random.Range(volume.minValue, volume.maxValue), fadeDuration).SetEase(Ease.OutQuad);
        }
        else
            source.volume = Random.Range(volume.minValue, volume.maxValue);

        source.pitch = Random.Range(pitch.minValue, pitch.maxValue);
        source.time = 0f;
        source.Play();

        // Looping sources jump to a random point in the clip after starting.
        if (source.loop)
            source.time = Random.Range(0f, source.clip.length);
    }

    public void Stop(AudioSource source = null)
    {
        if(source != null)
        {
            source.Stop();
        }
        else
        {
            if (mySource != null)
                mySource.Stop();
        }
        
    }
}
