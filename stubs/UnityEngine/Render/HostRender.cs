// The host's side of the renderer, audio and resource stand-ins: what a project's assets and the
// device would provide (resources, animation clips and controllers, mixer snapshots, device
// facts) and what the game asked of them (screenshots, mixer snapshot). Used by tests and the
// example, never by the game.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Host
{
    /// Makes Resources.Load(path) give this object (path without extension, as Unity's).
    public static void AddResource(string path, Object asset) { Resources.registered[Resources.Key(path)] = asset; }

    /// Full paths of the screenshots written through ScreenCapture, oldest first.
    public static IReadOnlyList<string> Screenshots { get { return ScreenCapture.taken; } }

    public static DeviceType DeviceType { get { return SystemInfo.deviceType; } set { SystemInfo.deviceType = value; } }
    public static string DeviceModel { get { return SystemInfo.deviceModel; } set { SystemInfo.deviceModel = value; } }
    public static int SystemMemorySize { get { return SystemInfo.systemMemorySize; } set { SystemInfo.systemMemorySize = value; } }

    /// An animation clip of the given length; an Animator plays a state of the same name for that long.
    public static AnimationClip MakeAnimationClip(string name, float length)
    {
        return new AnimationClip { name = name, m_Length = length };
    }

    public static RuntimeAnimatorController MakeAnimatorController(string name, params AnimationClip[] clips)
    {
        return new RuntimeAnimatorController { name = name, m_Clips = clips ?? new AnimationClip[0] };
    }

    /// An audio clip lasting the given seconds.
    public static AudioClip MakeAudioClip(string name, float seconds)
    {
        return AudioClip.Create(name, Mathf.Max(1, Mathf.RoundToInt(seconds * 44100f)), 1, 44100, false);
    }

    public static AudioMixerSnapshot MakeMixerSnapshot(AudioMixer mixer, string name)
    {
        return new AudioMixerSnapshot { name = name, m_Mixer = mixer };
    }

    /// The snapshot the game last transitioned the mixer to, or null.
    public static AudioMixerSnapshot ActiveSnapshot(AudioMixer mixer) { return mixer != null ? mixer.current : null; }
}
