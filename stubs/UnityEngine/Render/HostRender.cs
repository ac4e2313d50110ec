// The host's side of the renderer, audio and resource stand-ins: what a project's assets and the
// device would provide (resources, animation clips and controllers, mixer snapshots, device
// facts) and what the game asked of them (screenshots, mixer snapshot). Used by tests and the
// example, never by the game.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Host
{
    /// Full paths of the screenshots written through ScreenCapture, oldest first.
    public static IReadOnlyList<string> Screenshots { get { return ScreenCapture.taken; } }

    /// An audio clip lasting the given seconds.
    public static AudioClip MakeAudioClip(string name, float seconds)
    {
        return AudioClip.Create(name, Mathf.Max(1, Mathf.RoundToInt(seconds * 44100f)), 1, 44100, false);
    }
}
