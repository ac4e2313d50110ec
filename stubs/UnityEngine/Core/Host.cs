// The host's side of the engine stand-in: what Unity's player loop does (frames, lifecycle calls,
// coroutines, Invoke, deferred destruction, scene loading) and the host's settings (build scenes
// and what each holds, the persistent data folder). Used by tests and the example, never by the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Host
{
    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    internal static readonly List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
    static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<(UnityEngine.Object obj, float time)> destroyQueue = new List<(UnityEngine.Object, float)>();
    static readonly List<Invocation> invokes = new List<Invocation>();
    static readonly List<Component> awakePending = new List<Component>();
    static int deferDepth;

    class Invocation { public MonoBehaviour target; public string method; public float due; public float repeat; }

    /// Raised at the start of each frame, once time has advanced and before any script runs.
    public static event Action FrameStarted;
    /// Raised after every Update call, before coroutines and LateUpdate.
    public static event Action AfterUpdate;
    /// Raised at the end of each frame, after LateUpdate and the end-of-frame coroutines.
    public static event Action FrameEnded;
    /// Raised by Reset, so that stand-ins clear their static state.
    public static event Action Resetting;

    /// Messages the game logged (Debug.Log and friends) and the exceptions its scripts threw.
    public static readonly List<string> Logs = new List<string>();
    public static readonly List<Exception> Errors = new List<Exception>();
    /// Echo the game's log to the console (the example turns it on).
    public static bool EchoLogs;

    static Host() { SceneManager.Reset(); }

    /// A fresh world: everything destroyed, time at zero, no scenes but an empty active one.
    public static void Reset()
    {
        Resetting?.Invoke();
        foreach (GameObject go in gameObjects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
        gameObjects.Clear(); assets.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
        invokes.Clear(); awakePending.Clear(); deferDepth = 0;
        Logs.Clear(); Errors.Clear();
        Application.openedUrls.Clear();
        Application.quitRequested = false;
        SceneManager.buildScenes.Clear();
        SceneManager.builders.Clear();
        SceneManager.Reset();
        Time.Reset();
        UnityEngine.Random.InitState(0);
    }

    // ---- host settings ----
    public static void SetBuildScenes(params string[] names) { SceneManager.buildScenes.Clear(); SceneManager.buildScenes.AddRange(names); }
    /// What a scene holds: the builder runs whenever the scene loads, and Awake follows for what it made.
    public static void OnSceneLoad(string sceneName, Action build) { SceneManager.builders[sceneName] = build; }
    /// Loads build scene 0 at once, as the player does at launch.
    public static void Boot() { SceneManager.Load(0, LoadSceneMode.Single); }
    public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }
    public static IReadOnlyList<string> OpenedUrls { get { return Application.openedUrls; } }

    /// Objects made inside the returned scope get Awake/OnEnable when it ends, as a scene's objects
    /// do once the scene is read; fields can be set on them first.
    public static IDisposable DeferAwake() { deferDepth++; return new Scope(); }
    /// Builds objects as a scene would hold them: Awake and OnEnable run after build returns.
    public static void Build(Action build) { using (DeferAwake()) build(); }

    sealed class Scope : IDisposable
    {
        bool done;
        public void Dispose()
        {
            if (done) return;
            done = true;
            if (--deferDepth > 0) return;
            while (awakePending.Count > 0)
            {
                Component c = awakePending[0];
                awakePending.RemoveAt(0);
                if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
            }
        }
    }

    // ---- frames ----
    public static void Frame(float seconds = 1f / 60f)
    {
        Time.frameCount++;
        Time.unscaledDeltaTime = seconds;
        Time.unscaledTime += seconds;
        Time.deltaTime = seconds * Time.timeScale;
        // The step is used whole, while Unity caps a frame's deltaTime at Time.maximumDeltaTime.
        Time.time += Time.deltaTime;
        FrameStarted?.Invoke();
        SceneManager.Process();
        RunStarts();
        // FixedUpdate runs exactly once per frame with that frame's time, while Unity runs it zero
        // or more times per frame on its fixed timestep.
        foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
        foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
        RunInvokes();
        AfterUpdate?.Invoke();
        ResumeCoroutines(false);
        foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
        ResumeCoroutines(true);
        FrameEnded?.Invoke();
        RunDestroys();
    }

    /// Plays frames of the given step until the given time has passed.
    public static void Run(float seconds, float step = 1f / 60f)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / step - 1e-4));
        for (int i = 0; i < frames; i++) Frame(step);
    }

    /// Plays frames until the condition holds; false if it did not within the time given.
    public static bool RunUntil(Func<bool> condition, float maxSeconds, float step = 1f / 60f)
    {
        for (float t = 0; t < maxSeconds; t += step)
        {
            if (condition()) return true;
            Frame(step);
        }
        return condition();
    }

    static void RunStarts()
    {
        for (int guard = 0; guard < 100; guard++)
        {
            MonoBehaviour[] toStart = behaviours.Where(mb => !mb.started && mb.isActiveAndEnabled).ToArray();
            if (toStart.Length == 0) return;
            foreach (MonoBehaviour mb in toStart)
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }
    }

    static void RunInvokes()
    {
        foreach (Invocation inv in invokes.ToArray())
        {
            if (inv.target.destroyed) { invokes.Remove(inv); continue; }
            if (Time.time < inv.due || !inv.target.gameObject.activeInHierarchy) continue;
            if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
            CallByName(inv.target, inv.method, null);
        }
    }

    static void RunDestroys()
    {
        foreach (var d in destroyQueue.ToArray())
        {
            if (d.time > Time.time) continue;
            destroyQueue.Remove(d);
            if (!d.obj.destroyed) d.obj.DestroyNow();
        }
    }

    internal static void QueueDestroy(UnityEngine.Object obj, float delay) { destroyQueue.Add((obj, Time.time + delay)); }

    // ---- lifecycle ----
    internal static void ComponentAdded(Component c)
    {
        if (c is MonoBehaviour mb)
        {
            behaviours.Add(mb);
            UnityEngine.Object.FillSerializedDefaults(c);
        }
        if (deferDepth > 0) awakePending.Add(c);
        else if (c.gameObject.activeInHierarchy) Wake(c);
    }

    static void Wake(Component c)
    {
        if (!(c is Behaviour b)) return;
        if (!b.awoken)
        {
            b.awoken = true;
            Call(b, "Awake");
        }
        if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
    }

    internal static void Activate(GameObject go)
    {
        if (deferDepth > 0)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) if (!awakePending.Contains(c)) awakePending.Add(c);
            return;
        }
        if (!go.activeInHierarchy) return;
        foreach (Component c in go.components.ToArray()) if (!c.destroyed) Wake(c);
        foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
    }

    internal static void Deactivate(GameObject go)
    {
        foreach (Component c in go.components.ToArray())
        {
            if (c.destroyed || !(c is Behaviour b)) continue;
            if (b.awoken && b.enabled) Call(b, "OnDisable");
            if (c is MonoBehaviour mb) StopAll(mb);
        }
        foreach (Transform child in go.transform.children.ToArray())
            if (child.gameObject.activeSelf) Deactivate(child.gameObject);
    }

    internal static void ComponentDestroyed(Component c)
    {
        if (c.destroyed) return;
        if (c is Behaviour b)
        {
            if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
            if (b.awoken) Call(b, "OnDestroy");
        }
        if (c is MonoBehaviour mb)
        {
            StopAll(mb);
            invokes.RemoveAll(i => i.target == mb);
            behaviours.Remove(mb);
        }
        c.gameObject.components.Remove(c);
        c.destroyed = true;
    }

    static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

    static MethodInfo FindMethod(Type type, string name, bool oneArgument)
    {
        var key = (type, name + (oneArgument ? "/1" : "/0"));
        if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name && (oneArgument ? m.GetParameters().Length <= 1 : m.GetParameters().Length == 0));
            if (found != null) break;
        }
        methodCache[key] = found;
        return found;
    }

    /// Calls a lifecycle message if the object's class defines it; an IEnumerator result runs as a coroutine.
    internal static void Call(Behaviour b, string message)
    {
        MethodInfo m = FindMethod(b.GetType(), message, false);
        if (m == null) return;
        Invoke(b, m, null);
    }

    internal static void CallIfDefined(object target, string message)
    {
        MethodInfo m = FindMethod(target.GetType(), message, false);
        if (m != null) Invoke(target, m, null);
    }

    internal static object CallByName(MonoBehaviour target, string name, object argument)
    {
        MethodInfo m = FindMethod(target.GetType(), name, true);
        if (m == null) { Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist"); return null; }
        object[] args = m.GetParameters().Length == 1 ? new[] { argument } : null;
        return Invoke(target, m, args);
    }

    static object Invoke(object target, MethodInfo m, object[] args)
    {
        try
        {
            object result = m.Invoke(target, args);
            // Awake and OnEnable that return IEnumerator also run as coroutines here, while Unity
            // runs only Start that way.
            if (result is IEnumerator routine && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator)
                && (m.Name == "Start" || m.Name == "Awake" || m.Name == "OnEnable"))
                mb.StartCoroutine(routine);
            return result;
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
            return null;
        }
    }

    internal static void WriteLog(string kind, object message)
    {
        string text = kind + ": " + message;
        Logs.Add(text);
        if (message is Exception e) Errors.Add(e);
        if (EchoLogs) Console.WriteLine(text);
    }

    // ---- Invoke ----
    internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
    {
        invokes.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat });
    }

    // ---- coroutines ----
    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
        var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
        co.stack.Push(routine);
        owner.coroutines.Add(co);
        coroutines.Add(co);
        Step(co);
        return co;
    }

    internal static void StopCoroutine(Coroutine co)
    {
        co.done = true;
        co.stack.Clear();
        coroutines.Remove(co);
        co.owner?.coroutines.Remove(co);
    }

    static void StopAll(MonoBehaviour mb) { foreach (Coroutine c in mb.coroutines.ToArray()) StopCoroutine(c); }

    static void Step(Coroutine co)
    {
        co.waitingOn = null;
        while (!co.done && co.stack.Count > 0)
        {
            IEnumerator top = co.stack.Peek();
            bool moved;
            try { moved = top.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                StopCoroutine(co);
                return;
            }
            if (co.done) return;
            if (!moved)
            {
                co.stack.Pop();
                continue;
            }
            object current = top.Current;
            if (current is IEnumerator nested && !(top is CustomYieldInstruction))
            {
                co.stack.Push(nested);
                continue;
            }
            co.waitingOn = current;
            co.resumeFrame = Time.frameCount + 1;
            if (current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
            return;
        }
        StopCoroutine(co);
    }

    static void ResumeCoroutines(bool endOfFrame)
    {
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done) continue;
            if (co.owner == null || co.owner.destroyed) { StopCoroutine(co); continue; }
            object w = co.waitingOn;
            bool ready;
            if (w is WaitForEndOfFrame) ready = endOfFrame;
            else if (endOfFrame) ready = false;
            else if (w is WaitForSeconds) ready = Time.time >= co.resumeTime;
            else if (w is Coroutine other) ready = other.done;
            else if (w is AsyncOperation op) ready = op.isDone;
            else ready = Time.frameCount >= co.resumeFrame;
            if (ready) Step(co);
        }
    }
}
