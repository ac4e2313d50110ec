// Stand-in for Unity's Animator and animation assets (engine): no curves are sampled. The Animator
// keeps its parameters and the state last played, whose normalized time runs on the frame clock
// over the length of the controller's clip of the same name (one second when there is none).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        [SerializeField] internal float m_Length;

        public float length { get { return m_Length; } }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] internal AnimationClip[] m_Clips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;

        public float normalizedTime { get { return m_NormalizedTime; } }

        // The short name or the "Layer.State" path.
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(m_Name)) return false;
            return name == m_Name || name.EndsWith("." + m_Name, StringComparison.Ordinal);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        string stateName = "";
        float stateTime;

        static Animator()
        {
            global::Host.AfterUpdate += UpdateAll;
            global::Host.Resetting += () => live.Clear();
        }

        public Animator() { live.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // Triggers are bools that stay set until reset.
        public void SetTrigger(string name) { bools[name] = true; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        // Without a time, a state already playing keeps its time and another starts at 0.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == this.stateName) return;
                normalizedTime = 0f;
            }
            this.stateName = stateName ?? "";
            stateTime = normalizedTime;
        }

        // Hash 0 stands for the state playing now.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash == 0 || stateNameHash == StringToHash(stateName))
            {
                if (!float.IsNegativeInfinity(normalizedTime)) stateTime = normalizedTime;
                return;
            }
            Play(NameOf(stateNameHash), layer, normalizedTime);
        }

        public void ForceStateNormalizedTime(float normalizedTime) { stateTime = normalizedTime; }

        /// <summary>
        /// Only the state's normalized time moves here, by deltaTime times speed over the state's
        /// length; no curves are sampled and no transitions run, unlike Unity's Update, which
        /// evaluates the whole controller. With speed 1, a 2 s clip and a delta of 0.5, normalized
        /// time gains 0.25.
        /// </summary>
        public void Update(float deltaTime) { stateTime += deltaTime * m_Speed / StateLength(); }

        /// <summary>
        /// Empty body in this stub; Unity's StopPlayback leaves the animator's recorder playback
        /// mode.
        /// </summary>
        public void StopPlayback() { }

        /// <summary>
        /// layerIndex is ignored: every layer reports the one state this stub tracks, while Unity
        /// returns the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = stateName, m_NormalizedTime = stateTime, m_Length = StateLength() };
        }

        // CRC-32 of the name, so the same name always gives the same hash.
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return (int)(c ^ 0xFFFFFFFFu);
        }

        /// <summary>
        /// A hash that matches no clip name still becomes a playing state here, named "#" plus the
        /// hash; Unity does not play a state it cannot find.
        /// </summary>
        string NameOf(int hash)
        {
            if (m_Controller != null)
                foreach (AnimationClip clip in m_Controller.m_Clips)
                    if (clip != null && StringToHash(clip.name) == hash) return clip.name;
            return "#" + hash;
        }

        float StateLength()
        {
            if (m_Controller != null)
                foreach (AnimationClip clip in m_Controller.m_Clips)
                    if (clip != null && clip.name == stateName && clip.length > 0f) return clip.length;
            return 1f;
        }

        static void UpdateAll()
        {
            foreach (Animator a in live.ToArray())
            {
                if (a.destroyed) { live.Remove(a); continue; }
                if (a.gameObject != null && a.isActiveAndEnabled) a.Update(Time.deltaTime);
            }
        }
    }
}
