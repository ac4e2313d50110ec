// Stand-in for Unity's SceneManager (engine): the build scene list is the host's; loading a scene
// runs the host's builder for it (scene contents are not written), single loads destroy what was
// not kept with DontDestroyOnLoad, and sceneLoaded is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public int handle { get { return data != null ? data.handle : 0; } }
        public bool IsValid() { return data != null; }
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Host.gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneData == d).ToArray();
        }
        public bool Equals(Scene other) { return data == other.data; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<string> buildScenes = new List<string>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData building;
        internal static SceneData dontDestroyScene;
        internal static readonly List<(AsyncOperation op, Action run)> pending = new List<(AsyncOperation, Action)>();

        internal static SceneData sceneForNewObjects { get { return building ?? active; } }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            active = new SceneData { name = "Untitled", buildIndex = -1, isLoaded = true };
            loaded.Add(active);
        }

        public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded) return false;
            Scene old = GetActiveScene();
            active = scene.data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        /// <summary>
        /// Only the scene name is compared here; Unity's GetSceneByName also accepts the scene's
        /// full asset path.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(loaded.FirstOrDefault(s => s.buildIndex == buildIndex)); }

        static int IndexOf(string sceneName)
        {
            int i = buildScenes.IndexOf(sceneName);
            if (i < 0) i = buildScenes.FindIndex(s => SceneUtility.PathOf(s) == sceneName);
            // This and CheckIndex throw ArgumentException; for a scene missing from the build
            // settings Unity logs an error instead and loads nothing.
            if (i < 0) throw new ArgumentException("Scene '" + sceneName + "' is not in the build settings");
            return i;
        }
        static void CheckIndex(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= buildScenes.Count) throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build settings");
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { CheckIndex(sceneBuildIndex); Queue(sceneBuildIndex, mode, false); }
        public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { CheckIndex(sceneBuildIndex); return Queue(sceneBuildIndex, mode, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName), mode); }

        static AsyncOperation Queue(int buildIndex, LoadSceneMode mode, bool async)
        {
            var op = new AsyncOperation { startFrame = Time.frameCount, progress = async ? 0f : 0.9f };
            pending.Add((op, () => Load(buildIndex, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation { startFrame = Time.frameCount, progress = 0.9f };
            SceneData d = scene.data;
            pending.Add((op, () => Unload(d)));
            return op;
        }

        /// Runs the loads and unloads whose time has come (called by the Host at the start of a frame).
        internal static void Process()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op.startFrame >= Time.frameCount) continue;
                if (p.op.progress < 0.9f) { p.op.progress = 0.9f; continue; }
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                p.run();
                p.op.Complete();
            }
        }

        static void Unload(SceneData d)
        {
            // Here the last loaded scene can be unloaded, which leaves no active scene; Unity
            // refuses to unload the last loaded scene.
            if (d == null || !loaded.Contains(d)) return;
            foreach (GameObject go in new Scene(d).GetRootGameObjects()) go.DestroyNow();
            d.isLoaded = false;
            loaded.Remove(d);
            if (active == d) active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(d));
        }

        internal static void Load(int buildIndex, LoadSceneMode mode)
        {
            var scene = new SceneData { name = buildScenes[buildIndex], buildIndex = buildIndex, isLoaded = true };
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in loaded.ToArray()) Unload(old);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = GetActiveScene();
                active = scene;
                Time.levelLoadTime = Time.time;
                activeSceneChanged?.Invoke(old, new Scene(scene));
            }
            SceneData outer = building;
            building = scene;
            try
            {
                using (Host.DeferAwake())
                    if (builders.TryGetValue(scene.name, out Action build)) build();
            }
            finally { building = outer; }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Every path is built from the scene name under one fixed folder; Unity returns each
        /// scene's actual asset path as listed in the build settings.
        /// </summary>
        internal static string PathOf(string sceneName) { return "Assets/Scenes/" + sceneName + ".unity"; }
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? PathOf(SceneManager.buildScenes[buildIndex]) : "";
        }
    }
}
