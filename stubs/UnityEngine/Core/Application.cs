// Stand-in for Unity's Application, Debug and the serialization attributes (engine).
// persistentDataPath is the folder the host names (FT_PERSISTENT_DATA_PATH, else a temp folder).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, High = 4 }

    public static class Application
    {
        static string dataFolder;
        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    dataFolder = Environment.GetEnvironmentVariable("FT_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataFolder)) dataFolder = Path.Combine(Path.GetTempPath(), "FTRuntime-persistent");
                }
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            internal set { dataFolder = value; }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// URLs the game asked to open; the stand-in opens nothing.
        internal static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); }
        internal static bool quitRequested;
        /// <summary>
        /// Quit only sets a flag for the host to read, while Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.WriteLog("Log", message); }
        public static void LogWarning(object message) { Host.WriteLog("Warning", message); }
        public static void LogError(object message) { Host.WriteLog("Error", message); }
        public static void LogException(Exception exception) { Host.WriteLog("Exception", exception); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// Both constructors drop the line counts, while Unity's attribute keeps them in minLines and
    /// maxLines.
    /// </summary>
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
