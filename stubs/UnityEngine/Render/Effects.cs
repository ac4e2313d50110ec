// Stand-in for Unity's particles, lights and render, quality and device settings (engine): nothing
// is simulated or lit; each keeps what is set on it. Emitted particles count as alive for their
// start lifetime.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Unity's systems play on awake and loop by default.
        bool playing = true;
        readonly List<(float time, int count)> emitted = new List<(float, int)>();
        [SerializeField] float m_EmissionRate = 10f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] float m_StartSize = 1f;
        [SerializeField] float m_StartLifetime = 5f;

        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; ForChildren(withChildren, p => p.playing = false); }

        public void Emit(int count)
        {
            if (count <= 0) return;
            emitted.RemoveAll(e => Time.time >= e.time + m_StartLifetime);
            emitted.Add((Time.time, count));
        }

        void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren) return;
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] Color m_Color = Color.white;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class RenderSettings : Object
    {
        static RenderSettings() { global::Host.Resetting += () => { fog = false; fogDensity = 0.01f; }; }

        public static bool fog { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
    }

    public sealed class QualitySettings : Object
    {
        static int level;

        static QualitySettings() { global::Host.Resetting += () => level = 0; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored and only the index is stored; in Unity it decides
        /// whether costly changes such as anti-aliasing are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public enum DeviceType { Handheld = 1, Desktop = 3 }

    // What the host says the device is (Host.SetDevice); a desktop by default.
    public sealed class SystemInfo
    {
        static SystemInfo() { global::Host.Resetting += Reset; }

        public static DeviceType deviceType { get; internal set; } = DeviceType.Desktop;
        public static string deviceModel { get; internal set; } = "PC";
        public static int systemMemorySize { get; internal set; } = 16384;

        internal static void Reset()
        {
            deviceType = DeviceType.Desktop;
            deviceModel = "PC";
            systemMemorySize = 16384;
        }
    }
}
