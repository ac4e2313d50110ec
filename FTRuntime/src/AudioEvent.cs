/*
 * Abstract ScriptableObject base for sounds played through a caller-supplied AudioSource, with an
 * optional fade duration.
 */
using UnityEngine;

public abstract class AudioEvent : ScriptableObject
{
    public bool PreventOverride;

    public abstract void Play(AudioSource source, float fadeDuration = 0f);
}
