// Stand-in for Unity's engine API: the player loop (EngineHost), Time, Input, Screen, Application, Debug, GUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // What Unity's player does: scenes, the frame loop, lifecycle messages, coroutines, deferred destroy.
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        static string clickNext, clickNow;
        static int deferAwake, pendingRequests;
        internal static bool inFrame, inEndOfFrame;

        public static List<string> GuiLabels { get; } = new List<string>();
        public static string CurrentScene { get; private set; }
        public static int PendingRequests => Volatile.Read(ref pendingRequests);
        public static IEnumerable<GameObject> Roots => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var root in Roots) if (!root.dontDestroy) DestroyNow(root);
            CurrentScene = name;
            deferAwake++;
            try { build(); }
            finally { deferAwake--; }
            RefreshAll();
            int index = sceneOrder.IndexOf(name);
            foreach (var mb in Behaviours())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index);
        }

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            (keysNow, keysNext) = (keysNext, keysNow);
            inFrame = true;
            try
            {
                while (pendingLoads.Count > 0)
                {
                    var (name, op) = pendingLoads[0];
                    pendingLoads.RemoveAt(0);
                    LoadScene(name);
                    op.Complete();
                }
                RefreshAll();
                foreach (var mb in Behaviours())
                    if (mb.awoken && !mb.started && Running(mb, false)) { mb.started = true; Call(mb, "Start"); }
                foreach (var mb in Behaviours()) if (Running(mb, true)) Call(mb, "FixedUpdate");
                foreach (var mb in Behaviours()) if (Running(mb, true)) Call(mb, "Update");
                RunCoroutines(false);
                foreach (var mb in Behaviours()) if (Running(mb, true)) Call(mb, "LateUpdate");
                GuiLabels.Clear();
                clickNow = clickNext;
                clickNext = null;
                foreach (var mb in Behaviours()) if (Running(mb, true)) Call(mb, "OnGUI");
                clickNow = null;
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                ProcessDestroyQueue();
            }
            finally
            {
                inFrame = inEndOfFrame = false;
                keysNow.Clear();
            }
        }

        public static void PressKey(KeyCode key) => keysNext.Add(key);
        public static void ClickGui(string label) => clickNext = label;

        public static void Pause(bool paused)
        {
            foreach (var mb in Behaviours())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
        }

        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            keysNext.Clear();
            keysNow.Clear();
            clickNext = clickNow = null;
            GuiLabels.Clear();
            CurrentScene = null;
            deferAwake = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Application.OpenedURLs.Clear();
            EventSystem.current = null;
        }

        // ---- engine internals used by the other stand-in classes ----

        internal static bool KeyDown(KeyCode key) => keysNow.Contains(key);

        internal static bool TakeClick(string label)
        {
            if (clickNow == null || clickNow != label) return false;
            clickNow = null;
            return true;
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void RequestStarted() => Interlocked.Increment(ref pendingRequests);
        internal static void RequestEnded() => Interlocked.Decrement(ref pendingRequests);

        internal static AsyncOperation QueueLoad(string name)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((name, op));
            return op;
        }

        internal static List<GameObject> Hierarchy()
        {
            var list = new List<GameObject>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) AddTree(go.transform, list);
            return list;
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            AddTree(go.transform, list);
            return list;
        }

        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.children) AddTree(c, list);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Hierarchy())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static bool Running(MonoBehaviour mb, bool mustHaveStarted) =>
            !mb.destroyed && mb.enabled && (!mustHaveStarted || mb.started) && mb.gameObject.activeInHierarchy;

        // Brings a behaviour in line with its object's state: Awake once active, OnEnable/OnDisable.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject == null) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                if (deferAwake > 0) return;
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool live = active && mb.enabled && mb.awoken;
            if (live && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!live && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var g in Subtree(go))
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Refresh(mb);
                        if (!g.activeInHierarchy) StopCoroutines(mb, null);
                    }
        }

        static void RefreshAll()
        {
            foreach (var mb in Behaviours()) Refresh(mb);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void ProcessDestroyQueue()
        {
            while (true)
            {
                var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToArray()) DestroyComponent(c);
                    go.destroyed = true;
                    go.transform.destroyed = true;
                    go.transform._parent?.children.Remove(go.transform);
                    objects.Remove(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject?.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform || c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, null);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null."); return null; }
            if (owner.destroyed || (owner.gameObject != null && !owner.gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (c.owner == owner && (routine == null || c.routine == routine)) c.done = true;
        }

        // Repeated while something advances, so a routine waiting on another resumes in the frame that one ends
        // (each step pushes minFrame to the next frame, so a routine advances at most once per frame).
        static void RunCoroutines(bool endOfFrame)
        {
            bool advanced = true;
            while (advanced)
            {
                advanced = false;
                foreach (var c in coroutines.ToArray())
                {
                    if (c.done) continue;
                    if (!c.OwnerAlive) { c.done = true; continue; }
                    if (c.atEndOfFrame == endOfFrame && c.Ready() && !c.done) { c.Step(); advanced = true; }
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- messages by reflection ----

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition));
            return methodCache[(type, name)] = list.ToArray();
        }

        internal static bool TryArgs(MethodInfo m, object[] args, out object[] converted)
        {
            var ps = m.GetParameters();
            converted = new object[args.Length];
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type p = ps[i].ParameterType;
                object a = args[i];
                if (a == null) converted[i] = p.IsValueType ? Activator.CreateInstance(p) : null;
                else if (p.IsInstanceOfType(a)) converted[i] = a;
                else if (a is IConvertible && !p.IsEnum && typeof(IConvertible).IsAssignableFrom(p))
                {
                    try { converted[i] = Convert.ChangeType(a, p, CultureInfo.InvariantCulture); }
                    catch (Exception) { return false; }
                }
                else return false;
            }
            return true;
        }

        // Finds a method by name (any visibility, base classes included) taking these arguments.
        internal static MethodInfo Find(Type type, string name, object[] args, out object[] converted)
        {
            foreach (var m in Methods(type, name))
                if (TryArgs(m, args, out converted)) return m;
            converted = null;
            return null;
        }

        // A script method call, its exception logged like Unity does.
        static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Find(mb.GetType(), name, args, out var converted);
            if (m == null) return false;
            try
            {
                if (m.Invoke(mb, converted) is IEnumerator routine && !mb.destroyed) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
            return true;
        }

        internal static bool Message(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            if (hasValue && Call(mb, name, value)) return true;
            return Call(mb, name) || (!hasValue && Call(mb, name, new object[] { null }));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.KeyDown(key);
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static readonly List<string> OpenedURLs = new List<string>();
        public static int targetFrameRate { get; set; } = -1;
        public static string installerName { get; set; } = "com.android.vending";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                string path = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "persistent") : env;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void LoadLevel(string name) => EngineHost.LoadScene(name);
        public static AsyncOperation LoadLevelAsync(string name) => EngineHost.QueueLoad(name);

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        // The screen is never drawn here, so the capture is a black picture of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = "Android OS 6.0 / API-23";

        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.Error.WriteLine("[" + kind + "] " + (message?.ToString() ?? "Null"));
        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) => EngineHost.GuiLabels.Add(text);

        public static bool Button(Rect position, string text)
        {
            EngineHost.GuiLabels.Add(text);
            return EngineHost.TakeClick(text);
        }
    }

    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        public static void Vibrate() => VibrateCount++;
    }

    // Kept in prefs.json under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storePath;

        static Store Data
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (store == null || path != storePath)
                {
                    storePath = path;
                    store = File.Exists(path) ? System.Text.Json.JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            store.strings.Remove(key);
        }

        // The file is written only when a value changes (the game rewrites its key list on every read).
        public static void SetInt(string key, int value) { if (Data.ints.TryGetValue(key, out int old) && old == value) return; Remove(key); store.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { if (Data.strings.TryGetValue(key, out string old) && old == (value ?? string.Empty)) return; Remove(key); store.strings[key] = value ?? string.Empty; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || store.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { Data.ints.Clear(); store.strings.Clear(); Save(); }

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(storePath, System.Text.Json.JsonSerializer.Serialize(data));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
    }
}
