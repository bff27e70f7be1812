// Stand-in for the Unity player loop: frame stepping, Time, the lifecycle messages (Awake, OnEnable, Start,
// Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy), coroutines, Invoke and SendMessage. `StandIn` is the small
// public entry through which the host program (and the tests) run frames and set up what a Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The host's entry into the engine stand-in: frames, scenes, resources, input and platform state.</summary>
    public static class StandIn
    {
        internal static int s_MainThread = Thread.CurrentThread.ManagedThreadId;
        static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
        static float s_FixedAccumulator;

        /// <summary>Frames per second of game time; Time.deltaTime = timeScale / FrameRate.</summary>
        public static int FrameRate = 30;
        /// <summary>When false, Debug.Log lines are not written to the console (they still raise logMessageReceived).</summary>
        public static bool LogToConsole = true;
        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The device is a phone or tablet (Application.isMobilePlatform); set by the host before the game starts.</summary>
        public static bool MobilePlatform;

        /// <summary>Runs whole frames of the player loop.</summary>
        public static void Step(int frames = 1)
        {
            s_MainThread = Thread.CurrentThread.ManagedThreadId;
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
        public static void RunSeconds(float seconds) { Step(Mathf.Max(1, Mathf.RoundToInt(seconds * FrameRate))); }

        static void Frame()
        {
            // Every frame here lasts exactly 1/FrameRate of unscaled time, whatever time the host
            // really spends. Unity instead measures deltaTime, unscaledTime and
            // realtimeSinceStartup from the wall clock. For example, Step(30) at FrameRate 30 adds
            // exactly 1 second to each of these clocks.
            float unscaled = 1f / FrameRate;
            Time.frameCount++;
            Time.unscaledDeltaTime = unscaled;
            Time.deltaTime = unscaled * Time.timeScale;
            Time.unscaledTime += unscaled;
            Time.realtimeSinceStartup += unscaled;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.NewFrame();
            SceneManagement.SceneManager.ProcessLoads();

            s_FixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Lifecycle.CallAll("FixedUpdate");
                Physics.InternalFixedStep(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            // Start runs here, after this frame's FixedUpdate pass, and CallAll skips components
            // that have not started yet. So a component enabled since the last frame misses
            // FixedUpdate in its first frame. Unity calls Start before the first FixedUpdate.
            Lifecycle.RunStarts();
            Lifecycle.CallAll("Update");
            Invokes.Run();
            Coroutines.Run(false);
            NavMeshAgent.InternalStep(Time.deltaTime);
            Animation.InternalStep(Time.deltaTime);
            AudioSource.InternalStep(Time.deltaTime);
            Lifecycle.CallAll("LateUpdate");
            Coroutines.Run(true);
            ProcessDestroys();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (s_Destroy) s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            KeyValuePair<Object, float>[] due;
            lock (s_Destroy)
            {
                due = s_Destroy.Where(p => p.Value <= Time.time).ToArray();
                s_Destroy.RemoveAll(p => p.Value <= Time.time);
            }
            foreach (var p in due) if (!Object.IsNull(p.Key)) Lifecycle.DestroyNow(p.Key);
        }

        /// <summary>Registers a scene builder under a name; build indices follow the order of first registration.</summary>
        public static void RegisterScene(string name, Action build) { SceneData.Register(name, build); }

        /// <summary>Makes an object loadable by Resources.Load/LoadAll under a path such as "Weapons/Pistol".</summary>
        public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

        /// <summary>While the returned scope is open, new GameObjects are assets (prefabs): in no scene, no lifecycle.</summary>
        public static IDisposable AssetScope() { return SceneData.AssetScope(); }

        /// <summary>Presses a key: GetKeyDown is true during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.Press(key); }
        /// <summary>Sets an input axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y") until changed.</summary>
        public static void SetAxis(string axis, float value) { Input.s_Axes[axis] = value; }

        /// <summary>Points Application.persistentDataPath (saves, PlayerPrefs, Log.csv) at a folder.</summary>
        public static void SetPersistentDataPath(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            Application.s_PersistentDataPath = path;
            PlayerPrefs.Reload();
        }
        /// <summary>Points Application.dataPath (where Resources/ files are read) at a folder.</summary>
        public static void SetDataPath(string path) { Application.s_DataPath = path; }

        /// <summary>Destroys every object in every scene and clears time, input and pending work. Assets and registered scenes stay.</summary>
        public static void Reset()
        {
            DestroyAll();
            SceneData.Clear();
            lock (s_Destroy) s_Destroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            SceneManagement.SceneManager.Clear();
            Input.Clear();
            Time.ResetClock();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            LastOpenedUrl = null;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Quits the player: OnApplicationQuit to every script, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (var go in GameObject.Snapshot(false))
                foreach (var c in go.m_Components.ToArray()) Lifecycle.CallMessage(c, "OnApplicationQuit");
            DestroyAll();
            PlayerPrefs.Save();
        }

        static void DestroyAll()
        {
            foreach (var go in GameObject.Snapshot(false)) if (!go.m_Destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void ResetClock()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            timeScale = 1f;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_Frame;
    }

    /// <summary>Coroutine scheduling: each yield value decides when the routine resumes.</summary>
    static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
            s_Running.Remove(c);
        }

        internal static void Clear()
        {
            foreach (var c in s_Running.ToArray()) Stop(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Stop(c); return; }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_Frame = Time.frameCount;
                if (y is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) c.m_ResumeAt = Time.realtimeSinceStartup + wr.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (c.m_Frame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.m_ResumeAt;
            // Any other yield value, including WaitForFixedUpdate, resumes in the post-Update
            // coroutine pass of a later frame. Unity resumes a WaitForFixedUpdate after the next
            // FixedUpdate instead.
            return true;
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (var c in s_Running.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Advance(c);
        }
    }

    /// <summary>Invoke and InvokeRepeating by method name, in scaled time.</summary>
    static class Invokes
    {
        class Entry { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, Repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour owner, string method) { s_Entries.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method)); }
        internal static void Clear() { s_Entries.Clear(); }

        internal static void Run()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (Object.IsNull(e.Owner)) { s_Entries.Remove(e); continue; }
                if (e.Time > UnityEngine.Time.time || !s_Entries.Contains(e)) continue;
                if (e.Repeat > 0f) e.Time += e.Repeat; else s_Entries.Remove(e);
                var mi = Messages.Find(e.Owner.GetType(), e.Method, null);
                if (mi == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
                Lifecycle.Call(e.Owner, mi, null);
            }
        }
    }

    /// <summary>Finds script methods by name, the way Unity's messages do (private and inherited ones too).</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Cache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The most-derived method of that name taking no argument, or one argument that accepts the value.</summary>
        internal static MethodInfo Find(Type type, string name, object value)
        {
            var key = (type, name, value == null ? null : value.GetType());
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
                {
                    var methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
                    if (value != null)
                        found = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                    if (found == null) found = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                    if (found == null && value == null)
                        found = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsValueType);
                }
                s_Cache[key] = found;
                return found;
            }
        }

        /// <summary>SendMessage on one object: every script with a matching method is called. False when none has one.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                var mi = Find(c.GetType(), name, value);
                if (mi == null) continue;
                any = true;
                Lifecycle.Call(c, mi, mi.GetParameters().Length == 0 ? null : new[] { value });
            }
            return any;
        }
    }

    /// <summary>Awake/OnEnable/Start/OnDisable/OnDestroy bookkeeping for components in loaded scenes.</summary>
    static class Lifecycle
    {
        static int s_DeferDepth;
        static readonly List<GameObject> s_Pending = new List<GameObject>();
        static readonly List<Component> s_Enabled = new List<Component>();
        static readonly List<Component> s_StartQueue = new List<Component>();

        sealed class Scope : IDisposable
        {
            bool m_Done;
            public void Dispose()
            {
                if (m_Done) return;
                m_Done = true;
                if (--s_DeferDepth > 0) return;
                var pending = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var go in pending) if (!go.m_Destroyed && !go.isAsset && go.activeInHierarchy) ActivateObject(go);
            }
        }

        /// <summary>Holds Awake/OnEnable back until the scope ends, as a scene load or Instantiate does.</summary>
        internal static IDisposable Defer() { s_DeferDepth++; return new Scope(); }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static object Call(Object target, MethodInfo mi, object[] args)
        {
            object result = null;
            try { result = mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
            return result;
        }

        internal static void CallMessage(Component c, string name)
        {
            var mi = Messages.Find(c.GetType(), name, null);
            if (mi != null && mi.GetParameters().Length == 0) Call(c, mi, null);
        }

        static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.m_Enabled; }

        internal static void ComponentAdded(Component c)
        {
            var go = c.m_GameObject;
            if (go.isAsset) return;
            if (s_DeferDepth > 0) { s_Pending.Add(go); return; }
            if (go.activeInHierarchy) Activate(c);
        }

        static void ActivateObject(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
        }

        static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                CallMessage(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            if (IsEnabled(c) && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                s_Enabled.Add(c);
                if (!c.m_Started && !c.m_StartQueued) { c.m_StartQueued = true; s_StartQueue.Add(c); }
                CallMessage(c, "OnEnable");
            }
        }

        static void Deactivate(Component c, bool stopCoroutines)
        {
            if (c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = false;
                s_Enabled.Remove(c);
                CallMessage(c, "OnDisable");
            }
            if (stopCoroutines && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b.m_GameObject;
            if (go == null || go.isAsset || b.m_Destroyed) return;
            if (s_DeferDepth > 0 && !b.m_Awoken) { s_Pending.Add(go); return; }
            if (!go.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b); else Deactivate(b, false);
        }

        internal static HashSet<GameObject> ActiveSet(GameObject go)
        {
            var set = new HashSet<GameObject>();
            foreach (var t in go.transform.SelfAndDescendants()) if (t.m_GameObject.activeInHierarchy) set.Add(t.m_GameObject);
            return set;
        }

        internal static void ActiveChanged(GameObject go, HashSet<GameObject> before)
        {
            if (go.isAsset) return;
            foreach (var t in go.transform.SelfAndDescendants().ToArray())
            {
                var g = t.m_GameObject;
                bool was = before.Contains(g), now = g.activeInHierarchy;
                if (was && !now) foreach (var c in g.m_Components.ToArray()) Deactivate(c, true);
                else if (!was && now)
                {
                    if (s_DeferDepth > 0) s_Pending.Add(g);
                    else ActivateObject(g);
                }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 4 && s_StartQueue.Count > 0; pass++)
            {
                var queue = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var c in queue)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started) continue;
                    if (!c.m_OnEnableCalled) continue;
                    c.m_Started = true;
                    CallMessage(c, "Start");
                }
            }
        }

        internal static void CallAll(string message)
        {
            foreach (var c in s_Enabled.ToArray())
            {
                if (!c.m_OnEnableCalled || c.m_Destroyed || !c.m_Started) continue;
                var mi = Messages.Find(c.GetType(), message, null);
                if (mi != null && mi.GetParameters().Length == 0) Call(c, mi, null);
            }
        }

        /// <summary>Destroys an object now: OnDisable and OnDestroy for its scripts, children first-to-last.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.SelfAndDescendants().ToArray())
                    foreach (var c in t.m_GameObject.m_Components.ToArray()) Deactivate(c, true);
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (var c in t.m_GameObject.m_Components.ToArray())
                    {
                        if (c.m_Awoken) CallMessage(c, "OnDestroy");
                        Invokes.Cancel(c as MonoBehaviour, null);
                        c.MarkDestroyed();
                    }
                    t.m_GameObject.MarkDestroyed();
                }
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
            }
            else if (obj is Transform tr) DestroyNow(tr.m_GameObject);
            else if (obj is Component c)
            {
                Deactivate(c, true);
                if (c.m_Awoken) CallMessage(c, "OnDestroy");
                Invokes.Cancel(c as MonoBehaviour, null);
                c.m_GameObject.m_Components.Remove(c);
                c.MarkDestroyed();
            }
            else obj.MarkDestroyed();
        }
    }
}
