// Stand-in for Unity's audio (engine): no sound is made. An AudioSource plays on the unscaled clock
// for its clip's length over its pitch (until stopped, for a looping one); the mixer keeps the
// values set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioVelocityUpdateMode { Auto = 0 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create needs positive sizes");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] float m_MaxDistance = 500f;
        [SerializeField] AudioVelocityUpdateMode m_VelocityUpdateMode;
        bool playing;
        float startedAt, startOffset, pendingStart;
        float oneShotsEnd = -1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public AudioVelocityUpdateMode velocityUpdateMode { get { return m_VelocityUpdateMode; } set { m_VelocityUpdateMode = value; } }

        static float Now { get { return Time.unscaledTime; } }

        // Seconds into the clip (wrapped for a looping one).
        float Position
        {
            get
            {
                // Math.Abs makes a negative pitch run forward at its absolute rate here, while
                // Unity plays the clip backwards.
                float p = startOffset + (Now - startedAt) * Math.Abs(m_Pitch);
                if (m_Loop && m_Clip.length > 0f) p %= m_Clip.length;
                return p;
            }
        }

        bool ClipPlaying
        {
            get
            {
                if (!playing || m_Clip == null || m_Pitch == 0f) return false;
                return m_Loop || startOffset + (Now - startedAt) * Math.Abs(m_Pitch) < m_Clip.length;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                return ClipPlaying || (oneShotsEnd >= 0f && Now < oneShotsEnd);
            }
        }

        // Set before Play, it is where Play starts.
        public float time
        {
            get { return ClipPlaying ? Position : pendingStart; }
            set
            {
                if (ClipPlaying) { startOffset = Mathf.Max(0f, value); startedAt = Now; }
                else pendingStart = Mathf.Max(0f, value);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            startedAt = Now;
            startOffset = pendingStart;
            pendingStart = 0f;
        }

        // Stops the clip and the one-shots.
        public void Stop()
        {
            playing = false;
            oneShotsEnd = -1f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// volumeScale is ignored here, since no sound is made; Unity scales the one-shot's volume
        /// by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Pitch == 0f) return;
            float end = Now + clip.length / Math.Abs(m_Pitch);
            if (end > oneShotsEnd) oneShotsEnd = end;
        }

        void OnDisable() { Stop(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        internal AudioMixerSnapshot current;

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && values.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField] internal AudioMixer m_Mixer;

        /// <summary>
        /// timeToReach is ignored, and no mixer values change; the snapshot is only recorded as
        /// current. Unity blends the mixer's parameters toward the snapshot over timeToReach
        /// seconds.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (m_Mixer != null) m_Mixer.current = this;
        }
    }
}
