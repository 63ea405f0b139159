// Stand-in for the Unity engine: the frame loop and lifecycle (Engine, driven by the host and the
// tests), Time, Debug, Application, and Instantiate's hierarchy cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static double _unscaled;
        internal static double _levelLoadTime;
        internal static float _deltaTime = Engine.FrameTime;
        internal static float _timeScale = 1f;
        internal static int _frameCount;
        internal static bool _inFixed;

        public static float time
        {
            get { return (float)_time; }
        }

        // Inside FixedUpdate, as in Unity, deltaTime is the fixed step.
        public static float deltaTime
        {
            get { return _inFixed ? Engine.FrameTime : _deltaTime; }
        }

        /// <summary>
        /// This is fixed at 0.02 and has no setter. In Unity fixedDeltaTime also starts at 0.02 but
        /// can be assigned.
        /// </summary>
        public static float fixedDeltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Math.Max(0f, value); }
        }

        public static float unscaledTime
        {
            get { return (float)_unscaled; }
        }

        public static float unscaledDeltaTime
        {
            // This is always the fixed 0.02 step, since no real clock is read. Unity reports the
            // real time the last frame took.
            get { return Engine.FrameTime; }
        }

        /// <summary>
        /// This is the frame count times 0.02, set in Engine.Step, so it only advances when Step
        /// runs. Unity reports wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)_unscaled; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(_time - _levelLoadTime); }
        }
    }

    public static class Debug
    {
        private static string Str(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(string line)
        {
            Action<string> log = Engine.Log;
            if (log != null)
            {
                log(line);
            }
        }

        public static void Log(object message)
        {
            Write(Str(message));
        }

        /// <summary>
        /// The context object is ignored here. In Unity it ties the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(Str(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            // Warnings and errors differ from plain logs only by this text prefix on the same
            // output. Unity keeps a separate log type instead of a prefix.
            Write("Warning: " + Str(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + Str(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        /// <summary>
        /// This and the three overloads below draw nothing in this stub. Unity draws these lines in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }

    public static class Application
    {
        private static string _persistentDataPath = AppContext.BaseDirectory;

        /// <summary>The folder that holds gamedata/ (the host sets it).</summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory;

        /// <summary>Where PlayerPrefs keep their file; setting it makes PlayerPrefs re-read.</summary>
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            // Unity's persistentDataPath is read-only; this setter belongs to this stub only.
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Forget();
            }
        }

        public static bool isPlaying
        {
            // This is always true here. Unity returns false in the editor outside play mode.
            get { return true; }
        }

        /// <summary>
        /// Engine.Step does not read this and always advances 0.02 seconds per frame. In Unity,
        /// targetFrameRate limits the real frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
    }

    /// <summary>The stand-in's frame loop, driven by the host and the tests.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        public static Action<string> Log = Console.WriteLine;

        /// <summary>True while a scene's build callback runs: AddComponent then calls no Awake/OnEnable.</summary>
        public static bool Loading { get; private set; }

        /// <summary>While true, new GameObjects are prefab templates: not in the scene, no lifecycle.</summary>
        public static bool PrefabMode { get; set; }

        private struct Entry
        {
            public MonoBehaviour B;
            public Action A;
        }

        private sealed class LifeInfo
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour B;
            public string Name;
            public double Due;
            public float Repeat;
            public bool Cancelled;
        }

        private sealed class SceneEntry
        {
            public string Name;
            public Action Build;
        }

        private static readonly List<GameObject> _scene = new List<GameObject>();
        private static int _deadInScene;
        private static readonly List<Entry> _fixedList = new List<Entry>();
        private static readonly List<Entry> _updateList = new List<Entry>();
        private static readonly List<Entry> _lateList = new List<Entry>();
        private static readonly List<Entry> _guiList = new List<Entry>();
        private static List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static List<Coroutine> _coUpdate = new List<Coroutine>();
        private static List<Coroutine> _coFixed = new List<Coroutine>();
        private static List<Coroutine> _coEnd = new List<Coroutine>();
        private static List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static List<InvokeEntry> _invokesRunning = new List<InvokeEntry>();
        private static List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<int, SceneEntry> _scenes = new Dictionary<int, SceneEntry>();
        private static int _pendingLoad = -1;
        private static double _fixedAcc;
        internal static int _activeSceneIndex = -1;
        internal static string _activeSceneName = "";

        private static readonly Dictionary<Type, LifeInfo> _life = new Dictionary<Type, LifeInfo>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> _messages = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Every live scene GameObject (active or not), in creation order.</summary>
        public static IReadOnlyList<GameObject> SceneObjects
        {
            get
            {
                if (_deadInScene > 0)
                {
                    _scene.RemoveAll(g => g._destroyed);
                    _deadInScene = 0;
                }
                return _scene;
            }
        }

        /// <summary>Forgets everything: scene objects, prefabs, time, input, PlayerPrefs cache, scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject g in _scene)
            {
                g._destroyed = true;
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                }
            }
            _scene.Clear();
            _deadInScene = 0;
            _fixedList.Clear();
            _updateList.Clear();
            _lateList.Clear();
            _guiList.Clear();
            _pendingStart = new List<MonoBehaviour>();
            _coUpdate = new List<Coroutine>();
            _coFixed = new List<Coroutine>();
            _coEnd = new List<Coroutine>();
            _invokes = new List<InvokeEntry>();
            _invokesRunning = new List<InvokeEntry>();
            _destroyQueue = new List<KeyValuePair<Object, double>>();
            _scenes.Clear();
            _pendingLoad = -1;
            _fixedAcc = 0;
            _activeSceneIndex = -1;
            _activeSceneName = "";
            Time._time = 0;
            Time._unscaled = 0;
            Time._levelLoadTime = 0;
            Time._deltaTime = FrameTime;
            Time._timeScale = 1f;
            Time._frameCount = 0;
            Time._inFixed = false;
            Loading = false;
            PrefabMode = false;
            PlayerPrefs.Forget();
            Input.Reset();
            GUI.Reset();
            Physics.Reset();
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            _scenes[index] = new SceneEntry { Name = name, Build = build };
        }

        /// <summary>Replaces the scene with the registered one now (SceneManager.LoadScene defers to the frame's end).</summary>
        public static void LoadSceneNow(int index)
        {
            SceneEntry entry;
            if (!_scenes.TryGetValue(index, out entry))
            {
                Debug.LogError("Scene with build index " + index + " is not registered.");
                return;
            }
            for (int pass = 0; pass < 4; pass++)
            {
                List<GameObject> roots = RootObjects();
                if (roots.Count == 0)
                {
                    break;
                }
                foreach (GameObject g in roots)
                {
                    DestroyGameObject(g);
                }
            }
            _ = SceneObjects;
            _destroyQueue.Clear();
            _activeSceneIndex = index;
            _activeSceneName = entry.Name;
            Time._levelLoadTime = Time._time;
            Loading = true;
            try
            {
                entry.Build();
            }
            finally
            {
                Loading = false;
            }
            ActivateAll(new List<GameObject>(_scene));
        }

        internal static void RequestLoad(int index)
        {
            _pendingLoad = index;
        }

        internal static int SceneIndex(string name)
        {
            foreach (KeyValuePair<int, SceneEntry> kv in _scenes)
            {
                if (kv.Value.Name == name)
                {
                    return kv.Key;
                }
            }
            return -1;
        }

        internal static List<GameObject> RootObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject g in SceneObjects)
            {
                if (!g._destroyed && g._transform._parent == null)
                {
                    roots.Add(g);
                }
            }
            return roots;
        }

        /// <summary>Runs one frame (see CONTRACT.md for the order).</summary>
        public static void Step()
        {
            Input.BeginFrame();
            RunStarts();

            _fixedAcc += Time._deltaTime;
            while (_fixedAcc >= FrameTime - 1e-5)
            {
                _fixedAcc -= FrameTime;
                Time._inFixed = true;
                try
                {
                    RunList(_fixedList);
                    Physics.Step(FrameTime);
                    List<Coroutine> fixedNow = _coFixed;
                    _coFixed = new List<Coroutine>();
                    foreach (Coroutine co in fixedNow)
                    {
                        Advance(co);
                    }
                }
                finally
                {
                    Time._inFixed = false;
                }
            }
            if (_fixedAcc < 0)
            {
                _fixedAcc = 0;
            }

            RunList(_updateList);
            RunUpdateCoroutines();
            RunInvokes();
            RunList(_lateList);

            GUI.BeginOnGUI();
            RunList(_guiList);
            GUI.EndOnGUI();

            List<Coroutine> endNow = _coEnd;
            _coEnd = new List<Coroutine>();
            foreach (Coroutine co in endNow)
            {
                Advance(co);
            }
            RunDestroys();
            if (_pendingLoad >= 0)
            {
                int index = _pendingLoad;
                _pendingLoad = -1;
                LoadSceneNow(index);
            }
            _ = SceneObjects;

            Time._frameCount++;
            Time._unscaled = Time._frameCount * (double)FrameTime;
            Time._time += FrameTime * Time._timeScale;
            Time._deltaTime = FrameTime * Time._timeScale;
            Input.EndFrame();
        }

        /// <summary>Runs frames until that much unscaled game time has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Calls a method by name on each enabled MonoBehaviour of an active object.</summary>
        public static void SendMessage(GameObject go, string method, object arg)
        {
            if (!Object.IsAlive(go) || !go._activeInHierarchy)
            {
                return;
            }
            List<Component> comps = go._components;
            for (int i = 0; i < comps.Count; i++)
            {
                MonoBehaviour mb = comps[i] as MonoBehaviour;
                // Disabled behaviours are skipped here. Unity's SendMessage also calls the method
                // on disabled MonoBehaviours of an active object.
                if (mb == null || mb._destroyed || !mb._enabled)
                {
                    continue;
                }
                MethodInfo[] ms = Messages(mb.GetType(), method);
                // When a component lacks the method it is passed over, and nothing is logged even
                // if no component has it. Unity's SendMessage, with its default RequireReceiver
                // option, logs an error when nothing receives the message.
                if (ms == null)
                {
                    continue;
                }
                object result = ms[1] != null ? Call(mb, ms[1], new object[] { arg }) : Call(mb, ms[0], null);
                if (result is IEnumerator e && go._activeInHierarchy)
                {
                    mb.StartCoroutine(e);
                }
            }
        }

        // [0] = the parameterless form, [1] = the one-parameter form; null if neither exists.
        private static MethodInfo[] Messages(Type type, string name)
        {
            MethodInfo[] found;
            if (_messages.TryGetValue((type, name), out found))
            {
                return found;
            }
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m0 = null, m1 = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == 0)
                    {
                        m0 = m;
                    }
                    else if (n == 1)
                    {
                        m1 = m;
                    }
                }
                if (m0 != null || m1 != null)
                {
                    found = new[] { m0, m1 };
                    break;
                }
            }
            _messages[(type, name)] = found;
            return found;
        }

        private static LifeInfo Life(Type type)
        {
            LifeInfo li;
            if (_life.TryGetValue(type, out li))
            {
                return li;
            }
            li = new LifeInfo
            {
                Awake = Lifecycle(type, "Awake"),
                OnEnable = Lifecycle(type, "OnEnable"),
                Start = Lifecycle(type, "Start"),
                FixedUpdate = Lifecycle(type, "FixedUpdate"),
                Update = Lifecycle(type, "Update"),
                LateUpdate = Lifecycle(type, "LateUpdate"),
                OnGUI = Lifecycle(type, "OnGUI"),
                OnDisable = Lifecycle(type, "OnDisable"),
                OnDestroy = Lifecycle(type, "OnDestroy"),
            };
            _life[type] = li;
            return li;
        }

        // The most derived parameterless declaration, whatever its access modifier.
        private static MethodInfo Lifecycle(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static Action Bind(MonoBehaviour b, MethodInfo m)
        {
            if (m.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            }
            return () => m.Invoke(b, null);
        }

        internal static void RegisterNew(GameObject go)
        {
            if (PrefabMode)
            {
                go.IsPrefab = true;
            }
            else
            {
                go._inScene = true;
                _scene.Add(go);
            }
        }

        // The behaviour's object is active in the scene: Awake once, then OnEnable if enabled.
        internal static void Activate(MonoBehaviour b)
        {
            if (!b._awakened)
            {
                b._awakened = true;
                LifeInfo li = Life(b.GetType());
                if (li.FixedUpdate != null)
                {
                    _fixedList.Add(new Entry { B = b, A = Bind(b, li.FixedUpdate) });
                }
                if (li.Update != null)
                {
                    _updateList.Add(new Entry { B = b, A = Bind(b, li.Update) });
                }
                if (li.LateUpdate != null)
                {
                    _lateList.Add(new Entry { B = b, A = Bind(b, li.LateUpdate) });
                }
                if (li.OnGUI != null)
                {
                    _guiList.Add(new Entry { B = b, A = Bind(b, li.OnGUI) });
                }
                Call(b, li.Awake, null);
            }
            if (b._enabled && !b._destroyed && b._gameObject._activeInHierarchy && !b._gameObject._dying)
            {
                DoEnable(b);
            }
        }

        private static void DoEnable(MonoBehaviour b)
        {
            if (b._enabledCalled)
            {
                return;
            }
            b._enabledCalled = true;
            if (!b._started && !b._startQueued)
            {
                b._startQueued = true;
                _pendingStart.Add(b);
            }
            Call(b, Life(b.GetType()).OnEnable, null);
        }

        private static void DoDisable(MonoBehaviour b)
        {
            if (!b._enabledCalled)
            {
                return;
            }
            b._enabledCalled = false;
            Call(b, Life(b.GetType()).OnDisable, null);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b._awakened || b._destroyed)
            {
                return;
            }
            if (b._enabled && b._gameObject._activeInHierarchy)
            {
                DoEnable(b);
            }
            else
            {
                DoDisable(b);
            }
        }

        // Recomputes activeInHierarchy below go and calls Awake/OnEnable or OnDisable for what changed.
        internal static void RefreshActive(GameObject go)
        {
            Transform p = go._transform._parent;
            bool want = go._activeSelf && (p == null || p._gameObject._activeInHierarchy);
            if (want == go._activeInHierarchy)
            {
                return;
            }
            List<GameObject> changed = new List<GameObject>();
            SetActiveTree(go, want, changed);
            if (!go._inScene || go._destroyed)
            {
                return;
            }
            foreach (GameObject g in changed)
            {
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed)
                    {
                        continue;
                    }
                    if (want)
                    {
                        if (!Loading && g._activeInHierarchy)
                        {
                            Activate(mb);
                        }
                    }
                    else
                    {
                        DoDisable(mb);
                        StopAllCoroutines(mb);
                    }
                }
            }
        }

        private static void SetActiveTree(GameObject g, bool state, List<GameObject> changed)
        {
            g._activeInHierarchy = state;
            changed.Add(g);
            foreach (Transform c in g._transform._children)
            {
                GameObject cg = c._gameObject;
                bool cs = state && cg._activeSelf;
                if (cs != cg._activeInHierarchy)
                {
                    SetActiveTree(cg, cs, changed);
                }
            }
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> now = _pendingStart;
            _pendingStart = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in now)
            {
                b._startQueued = false;
                if (b._destroyed || b._started || !b._enabled || !b._gameObject._activeInHierarchy)
                {
                    continue;
                }
                b._started = true;
                object r = Call(b, Life(b.GetType()).Start, null);
                if (r is IEnumerator e && !b._destroyed && b._gameObject._activeInHierarchy)
                {
                    b.StartCoroutine(e);
                }
            }
        }

        private static void RunList(List<Entry> list)
        {
            int n = list.Count;
            int dead = 0;
            for (int i = 0; i < n; i++)
            {
                Entry e = list[i];
                MonoBehaviour b = e.B;
                if (b._destroyed)
                {
                    dead++;
                    continue;
                }
                if (!b._started || !b._enabled || !b._gameObject._activeInHierarchy)
                {
                    continue;
                }
                try
                {
                    e.A();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            if (dead > 0)
            {
                list.RemoveAll(x => x.B._destroyed);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            if (owner._coroutines == null)
            {
                owner._coroutines = new List<Coroutine>();
            }
            owner._coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            if (co._done)
            {
                return;
            }
            bool more;
            try
            {
                more = co._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co._done)
            {
                return;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            Schedule(co, co._routine.Current);
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            if (co._owner._coroutines != null)
            {
                co._owner._coroutines.Remove(co);
            }
            Coroutine parent = co._waitingParent;
            co._waitingParent = null;
            if (parent != null && !parent._done)
            {
                Advance(parent);
            }
        }

        private static void Schedule(Coroutine co, object y)
        {
            co._frame = Time._frameCount;
            co._wait = null;
            co._kind = 0;
            if (y == null)
            {
                _coUpdate.Add(co);
            }
            else if (y is WaitForSeconds w)
            {
                co._kind = 1;
                co._until = Time._time + w._seconds;
                _coUpdate.Add(co);
            }
            else if (y is WaitForFixedUpdate)
            {
                _coFixed.Add(co);
            }
            else if (y is WaitForEndOfFrame)
            {
                _coEnd.Add(co);
            }
            else if (y is CustomYieldInstruction cy)
            {
                co._kind = 2;
                co._wait = cy;
                _coUpdate.Add(co);
            }
            else if (y is Coroutine child)
            {
                WaitFor(co, child);
            }
            else if (y is IEnumerator e)
            {
                Coroutine nested = new Coroutine(co._owner, e);
                co._owner._coroutines.Add(nested);
                Advance(nested);
                WaitFor(co, nested);
            }
            else
            {
                _coUpdate.Add(co);
            }
        }

        // A child that is already done resumes the parent next frame; otherwise when the child ends.
        private static void WaitFor(Coroutine co, Coroutine child)
        {
            if (child._done)
            {
                _coUpdate.Add(co);
            }
            else if (child._waitingParent == null)
            {
                co._kind = 3;
                child._waitingParent = co;
            }
            else
            {
                co._kind = 4;
                co._wait = child;
                _coUpdate.Add(co);
            }
        }

        private static void RunUpdateCoroutines()
        {
            List<Coroutine> now = _coUpdate;
            _coUpdate = new List<Coroutine>();
            int frame = Time._frameCount;
            foreach (Coroutine co in now)
            {
                if (co._done)
                {
                    continue;
                }
                bool ready;
                try
                {
                    switch (co._kind)
                    {
                        case 1:
                            ready = frame > co._frame && Time._time >= co._until - 1e-5;
                            break;
                        case 2:
                            ready = frame > co._frame && !((CustomYieldInstruction)co._wait).keepWaiting;
                            break;
                        case 4:
                            ready = ((Coroutine)co._wait)._done;
                            break;
                        default:
                            ready = frame > co._frame;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    continue;
                }
                if (ready)
                {
                    Advance(co);
                }
                else
                {
                    _coUpdate.Add(co);
                }
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co._done = true;
            if (co._owner._coroutines != null)
            {
                co._owner._coroutines.Remove(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour b)
        {
            if (b._coroutines == null)
            {
                return;
            }
            foreach (Coroutine co in b._coroutines)
            {
                co._done = true;
            }
            b._coroutines.Clear();
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour b, string name, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { B = b, Name = name, Due = Time._time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name)
        {
            foreach (List<InvokeEntry> list in new[] { _invokes, _invokesRunning })
            {
                foreach (InvokeEntry e in list)
                {
                    if (ReferenceEquals(e.B, b) && (name == null || e.Name == name))
                    {
                        e.Cancelled = true;
                    }
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour b, string name)
        {
            foreach (List<InvokeEntry> list in new[] { _invokes, _invokesRunning })
            {
                foreach (InvokeEntry e in list)
                {
                    if (!e.Cancelled && ReferenceEquals(e.B, b) && (name == null || e.Name == name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void RunInvokes()
        {
            _invokesRunning = _invokes;
            _invokes = new List<InvokeEntry>();
            foreach (InvokeEntry e in _invokesRunning)
            {
                if (e.Cancelled || !Object.IsAlive(e.B))
                {
                    continue;
                }
                if (Time._time < e.Due - 1e-5)
                {
                    _invokes.Add(e);
                    continue;
                }
                MethodInfo[] ms = Messages(e.B.GetType(), e.Name);
                if (ms == null || ms[0] == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.B.GetType().Name + "." + e.Name + " couldn't be called.");
                    continue;
                }
                Call(e.B, ms[0], null);
                if (e.Repeat > 0f && !e.Cancelled)
                {
                    e.Due += e.Repeat;
                    _invokes.Add(e);
                }
            }
            _invokesRunning = new List<InvokeEntry>();
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time._time + Math.Max(0f, delay)));
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 8 && _destroyQueue.Count > 0; pass++)
            {
                List<KeyValuePair<Object, double>> now = _destroyQueue;
                _destroyQueue = new List<KeyValuePair<Object, double>>();
                bool any = false;
                foreach (KeyValuePair<Object, double> kv in now)
                {
                    if (!Object.IsAlive(kv.Key))
                    {
                        continue;
                    }
                    if (kv.Value <= Time._time + 1e-5)
                    {
                        DestroyNow(kv.Key);
                        any = true;
                    }
                    else
                    {
                        _destroyQueue.Add(kv);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c._destroyed)
                {
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    DoDisable(mb);
                    StopAllCoroutines(mb);
                    if (mb._awakened)
                    {
                        Call(mb, Life(mb.GetType()).OnDestroy, null);
                    }
                }
                c._destroyed = true;
                c._gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void CollectTree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform c in g._transform._children)
            {
                CollectTree(c._gameObject, list);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed || go._dying)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                g._dying = true;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb._destroyed)
                    {
                        DoDisable(mb);
                        StopAllCoroutines(mb);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awakened && !mb._destroyed)
                    {
                        Call(mb, Life(mb.GetType()).OnDestroy, null);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                g._destroyed = true;
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                }
                if (g._inScene)
                {
                    _deadInScene++;
                }
            }
            Transform p = go._transform._parent;
            if (p != null)
            {
                p._children.Remove(go._transform);
            }
        }

        // ---- scene queries ----

        internal static List<Object> FindAll(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            IReadOnlyList<GameObject> all = SceneObjects;
            bool wantGo = type == typeof(GameObject);
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (g._destroyed || !g._activeInHierarchy)
                {
                    continue;
                }
                if (wantGo)
                {
                    found.Add(g);
                }
                else
                {
                    foreach (Component c in g._components)
                    {
                        if (!c._destroyed && type.IsInstanceOfType(c))
                        {
                            found.Add(c);
                            if (firstOnly)
                            {
                                return found;
                            }
                        }
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    return found;
                }
            }
            return found;
        }

        // Registers a fresh clone hierarchy (pre-order) and wakes it as Instantiate does.
        internal static void AddClones(List<GameObject> order)
        {
            foreach (GameObject g in order)
            {
                RegisterNew(g);
            }
            if (PrefabMode || Loading)
            {
                return;
            }
            ActivateAll(order);
        }

        // Wakes every live behaviour of the active objects, in order; one may deactivate a later one.
        private static void ActivateAll(List<GameObject> objects)
        {
            foreach (GameObject g in objects)
            {
                if (g._destroyed || !g._activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb._destroyed && g._activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }
    }

    // Instantiate: clones a hierarchy, copies component fields and re-points references that
    // lead into the cloned hierarchy at the clones.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _componentFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> _allFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component comp)
            {
                srcRoot = comp._gameObject;
            }
            if (srcRoot == null)
            {
                Object copy = (Object)original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> order = new List<GameObject>();
            GameObject root = CloneTree(srcRoot, map, pairs, order);
            foreach (KeyValuePair<Component, Component> kv in pairs)
            {
                CopyComponent(kv.Key, kv.Value, map);
            }
            root.name = srcRoot.name + "(Clone)";

            Transform rt = root._transform;
            Transform st = srcRoot._transform;
            if (parent != null)
            {
                rt.LinkBare(parent);
            }
            if (hasPose)
            {
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (parent == null)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            else if (worldStays)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
                Vector3 ws = st.lossyScale;
                Vector3 ps = parent.lossyScale;
                rt.localScale = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y, ps.z == 0f ? 0f : ws.z / ps.z);
            }

            foreach (GameObject g in order)
            {
                Transform p = g._transform._parent;
                g._activeInHierarchy = g._activeSelf && (p == null || p._gameObject._activeInHierarchy);
            }
            Engine.AddClones(order);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> order)
        {
            GameObject g = new GameObject(true);
            g.name = src.name;
            g._tag = src._tag;
            g._layer = src._layer;
            g._activeSelf = src._activeSelf;
            map[src] = g;
            order.Add(g);
            foreach (Component c in src._components)
            {
                if (c._destroyed)
                {
                    continue;
                }
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
                if (c is Transform ct)
                {
                    ((Transform)d).CopyLocal(ct);
                }
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src._transform._children)
            {
                GameObject cg = CloneTree(child._gameObject, map, pairs, order);
                cg._transform.LinkBare(g._transform);
            }
            return g;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb)
            {
                ((Behaviour)dst)._enabled = sb._enabled;
            }
            foreach (FieldInfo f in ComponentFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        private static bool IsStandIn(Type t)
        {
            Assembly a = t.Assembly;
            return a == typeof(Object).Assembly || a.GetName().Name == "Plugins";
        }

        // Collections Unity does not serialize (Dictionary, HashSet, Queue, ...): a clone keeps its own fresh one.
        private static bool IsUnserializedCollection(Type ft)
        {
            if (ft.IsArray)
            {
                return ft.GetArrayRank() > 1;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            string ns = ft.Namespace ?? "";
            return ns.StartsWith("System.Collections", StringComparison.Ordinal);
        }

        // Game classes: the fields Unity serializes (public or [SerializeField], not [NonSerialized]);
        // stand-in classes: all their fields, since they keep native state in private fields.
        // Delegates and readonly fields keep what the clone's constructor gave them.
        private static FieldInfo[] ComponentFields(Type type)
        {
            FieldInfo[] result;
            if (_componentFields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!standIn)
                    {
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        {
                            continue;
                        }
                        if (IsUnserializedCollection(f.FieldType))
                        {
                            continue;
                        }
                    }
                    list.Add(f);
                }
            }
            result = list.ToArray();
            _componentFields[type] = result;
            return result;
        }

        private static FieldInfo[] AllFields(Type type)
        {
            FieldInfo[] result;
            if (_allFields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral)
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            _allFields[type] = result;
            return result;
        }

        // Plain serializable data is copied so clones do not share it; UnityEngine.Object
        // references inside the hierarchy become the clones, the others stay.
        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                object c;
                return map.TryGetValue(o, out c) ? c : o;
            }
            // A listener on an object inside the cloned hierarchy calls the clone (as a persistent listener).
            object target;
            if (v is Delegate del && del.Target is Object to && map.TryGetValue(to, out target))
            {
                return Delegate.CreateDelegate(del.GetType(), target, del.Method);
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10)
            {
                return v;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1)
                {
                    return v;
                }
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object e in src)
                {
                    nl.Add(CopyValue(e, map, depth + 1));
                }
                return nl;
            }
            bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0;
            string ns = t.Namespace ?? "";
            // Objects of classes without [Serializable] are not copied: the clone's field gets the
            // original's reference, so both share one object. Unity does not serialize such
            // fields, so its clone keeps whatever its own constructor or field initializer gave
            // it.
            if (!serializable || ns.StartsWith("System", StringComparison.Ordinal) || (t.IsValueType && IsStandIn(t)))
            {
                return v;
            }
            object copy = _memberwiseClone.Invoke(v, null);
            foreach (FieldInfo f in AllFields(t))
            {
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
            }
            return copy;
        }
    }
}
