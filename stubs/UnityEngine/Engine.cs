// The engine loop that Unity's player runs, for the example (the host) and the tests: a simulated clock at 60 frames
// per second, lifecycle messages in component creation order, coroutines, deferred Destroy, scene loading and the
// registries of scenes and Resources. Not here: rendering, multiple loaded scenes, script execution order settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action EarlyUpdate;
        public static event Action<float> PhysicsStep;
        public static event Action PostUpdate;
        public static event Action OnReset;
        public static event Action<string> SceneLoaded;

        public static bool IsEditor;
        public static bool QuitRequested;
        public static string Version = "1.0";
        public static Action<string> Log = Console.WriteLine;
        public static int ErrorCount;
        public static List<string> GuiLabels = new List<string>();

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<(string path, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Dictionary<Type, Handler>> handlers = new Dictionary<string, Dictionary<Type, Handler>>();
        static int deferDepth;
        static int pendingScene = -1;
        static float fixedAccumulator;

        internal static int ActiveSceneIndex = -1;
        internal static int SceneCount => scenes.Count;
        internal static string ScenePath(int index) => index >= 0 && index < scenes.Count ? scenes[index].path : "";

        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
                DestroyNow(go);
            objects.Clear();
            components.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            startQueue.Clear();
            scenes.Clear();
            resources.Clear();
            deferDepth = 0;
            pendingScene = ActiveSceneIndex = -1;
            fixedAccumulator = 0;
            IsEditor = QuitRequested = false;
            ErrorCount = 0;
            GuiLabels.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        public static void RegisterScene(string path, Action build) => scenes.Add((path, build));
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;
        internal static Object LoadResource(string path) => resources.TryGetValue(path, out Object asset) ? asset : null;

        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        public static void SetKey(KeyCode key, bool held) => Input.Set(key, held);

        // runs build with Awake/OnEnable held back, then sends them in creation order (as a scene load does)
        public static void Defer(Action build)
        {
            using (Deferred())
                build();
        }

        internal static IDisposable Deferred()
        {
            deferDepth++;
            return new Scope();
        }

        sealed class Scope : IDisposable
        {
            public void Dispose()
            {
                if (--deferDepth == 0)
                {
                    foreach (Component c in components.ToList())
                        Sync(c);
                }
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
        }
        internal static int RootIndex(GameObject go) => objects.Where(o => o.transform.parent == null && !o.destroyed).ToList().IndexOf(go);

        internal static IEnumerable<Component> LiveComponents() => components.Where(c => !c.destroyed && c.gameObject.IsLive);

        internal static void Sync(GameObject go)
        {
            foreach (Transform t in go.transform.Subtree(true).ToList())
            {
                foreach (Component c in t.gameObject.components.ToList())
                    Sync(c);
            }
        }

        // brings a component's Awake/OnEnable/OnDisable in line with its object's state
        internal static void Sync(Component c)
        {
            if (deferDepth > 0 || c.destroyed)
                return;
            bool live = c.gameObject.IsLive;
            if (live && !c.awoken)
            {
                c.awoken = true;
                c.OnEngineAwake();
                Call(c, "Awake");
            }
            if (c is Behaviour b)
            {
                bool shouldEnable = b.enabledFlag && c.gameObject.IsLive && !c.destroyed;
                if (shouldEnable && !b.enableNotified)
                {
                    b.enableNotified = true;
                    Call(b, "OnEnable");
                    if (b is MonoBehaviour mb && !mb.started && !startQueue.Contains(mb))
                        startQueue.Add(mb);
                }
                else if (!shouldEnable && b.enableNotified)
                {
                    b.enableNotified = false;
                    Call(b, "OnDisable");
                }
            }
        }

        sealed class Handler
        {
            public MethodInfo Method;
            public bool HasArgument;
        }

        // the message methods of a script type, private ones of base classes too, as Unity finds them
        static Handler FindHandler(Type type, string name)
        {
            if (!handlers.TryGetValue(name, out Dictionary<Type, Handler> byType))
                handlers[name] = byType = new Dictionary<Type, Handler>();
            if (byType.TryGetValue(type, out Handler found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (method != null)
                {
                    found = new Handler { Method = method, HasArgument = method.GetParameters().Length == 1 };
                    break;
                }
            }
            return byType[type] = found;
        }

        internal static void Call(Component c, string name, object arg = null)
        {
            if (c is MonoBehaviour)
                Invoke(c, FindHandler(c.GetType(), name), arg);
        }

        static void Invoke(Component c, Handler handler, object arg)
        {
            if (handler == null)
                return;
            try
            {
                handler.Method.Invoke(c, handler.HasArgument ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException, c);
            }
        }

        internal static void ReportException(Exception e, Object context)
        {
            ErrorCount++;
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            Log("EXCEPTION " + e.GetType().Name + ": " + e.Message + " (" + (context != null ? context.name : "") + ") " + where);
        }

        internal static void QueueDestroy(Object target, float delay) => destroyQueue.Add((target, Time.time + delay));

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null)
                return;
            while (go.transform.parent != null)
                go = go.transform.parent.gameObject;
            // A child object marks its topmost parent here, while Unity's DontDestroyOnLoad warns
            // that it only works for root objects.
            go.keepOnLoad = true;
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed)
                return;
            if (target is GameObject go)
            {
                foreach (Transform t in go.transform.Subtree(true).Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToList())
                        DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (target is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                // A Transform also lands here and is only flagged as destroyed, while Unity
                // refuses to destroy a Transform and logs an error.
                target.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.enableNotified)
            {
                b.enableNotified = false;
                Call(b, "OnDisable");
            }
            if (c.awoken)
                Call(c, "OnDestroy");
            c.OnEngineDestroy();
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour mb)
                behaviours.Remove(mb);
        }

        public static void LoadScene(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= scenes.Count)
                Debug.LogError("LoadScene: no scene has the build index " + buildIndex);
            else
                pendingScene = buildIndex;
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.path == name || SceneName(s.path) == name);
        internal static string SceneName(string path) => System.IO.Path.GetFileNameWithoutExtension(path);

        // loads a scene now, as the player does for the first scene
        public static void Start(string sceneName)
        {
            int index = SceneIndex(sceneName);
            if (index < 0)
                throw new ArgumentException("No scene named " + sceneName);
            LoadSceneNow(index);
        }

        static void LoadSceneNow(int index)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad && !o.IsAsset).ToList())
                DestroyNow(go);
            ActiveSceneIndex = index;
            Time.timeSinceLevelLoad = 0f;
            Defer(scenes[index].build);
            SceneLoaded?.Invoke(SceneName(scenes[index].path));
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Step();
        }

        public static void Step()
        {
            // Every frame lasts exactly 1/60 s here, so Run(1f) steps 60 frames, while Unity's
            // deltaTime follows the real time each frame takes.
            Time.BeginFrame(1f / 60f);
            Input.BeginFrame();
            EarlyUpdate?.Invoke();

            fixedAccumulator += Time.deltaTime;
            for (int steps = 0; Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime && steps < 20; steps++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                RunStarts();
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
                Time.EndFixed();
            }

            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            PostUpdate?.Invoke();
            Broadcast("LateUpdate");
            GuiLabels.Clear();
            // OnGUI runs once per frame here, while Unity calls it once for each GUI event, so
            // several times a frame.
            Broadcast("OnGUI");
            EndOfFrame();
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                foreach (MonoBehaviour mb in startQueue.ToList())
                {
                    startQueue.Remove(mb);
                    if (mb.started || mb.destroyed || !mb.enabledFlag || !mb.gameObject.IsLive)
                        continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            // a behaviour enabled during this pass waits for the next frame
            var targets = new List<(MonoBehaviour, Handler)>();
            foreach (MonoBehaviour mb in behaviours)
            {
                Handler handler = FindHandler(mb.GetType(), message);
                if (handler != null && IsRunning(mb))
                    targets.Add((mb, handler));
            }
            foreach ((MonoBehaviour mb, Handler handler) in targets)
            {
                if (IsRunning(mb))
                    Invoke(mb, handler, null);
            }
        }

        static bool IsRunning(MonoBehaviour mb) => mb.started && mb.enabledFlag && !mb.destroyed && mb.gameObject.IsLive;

        static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.IsLive)
                    coroutine.done = true;
                if (!coroutine.done && coroutine.IsReady)
                    coroutine.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.ToList())
            {
                if (entry.time <= Time.time || entry.target.destroyed)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.target);
                }
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadSceneNow(index);
            }
        }
    }
}
