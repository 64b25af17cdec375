// Stand-in for Unity's UnityEngine services (Debug, Application, SystemInfo, PlayerPrefs, Resources, Input, SceneManager); not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's logging, application info, prefs, resource loading, input and scene loading
    /// with in-process state: Debug messages reach Application.logMessageReceived, Quit saves
    /// PlayerPrefs, and scene loads and unloads run later through Engine.Later.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Prints to standard output and raises logMessageReceived with an empty stack trace,
        /// whereas Unity supplies the trace; the context argument of every overload below is
        /// ignored.
        /// </summary>
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.Raise(text, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Both DrawLine and both DrawRay overloads do nothing here, while Unity draws the line in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        /// <summary>
        /// Fixed values: isEditor is always false, platform always LinuxPlayer and version always
        /// "1.0", while Unity reports the real player and project settings.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        /// <summary>
        /// Points into a folder under the system temp directory, created on each read, not into the
        /// game's data folder as in Unity.
        /// </summary>
        public static string dataPath => Dir("Data");
        static string Dir(string n) { var d = Path.Combine(Path.GetTempPath(), "unity-standin", n); Directory.CreateDirectory(d); return d; }
        /// <summary>
        /// Only logs the URL instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        /// <summary>
        /// Sends OnApplicationQuit, raises quitting and saves prefs but leaves the process running,
        /// where a Unity player exits.
        /// </summary>
        public static void Quit() { World.Broadcast("OnApplicationQuit", null); quitting?.Invoke(); PlayerPrefs.Save(); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Hashes only the machine name with SHA-1, so machines that share a name share the
        /// identifier, unlike Unity's per-device value.
        /// </summary>
        public static readonly string deviceUniqueIdentifier = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary unless Keep names a file, while Unity keeps prefs in
        /// platform storage such as the registry or a file on disk.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteAll() => prefs.Clear();
        internal static void Clear() { prefs.Clear(); file = null; }

        // Kept in memory unless Keep names a file: then a start reads it, and Save and the quit write it
        // as one JSON object of key to value (numbers for SetInt and SetFloat, strings for SetString).
        static string file;
        public static void Keep(string path)
        {
            file = path; prefs.Clear();
            if (!File.Exists(path)) return;
            foreach (var p in System.Text.Json.JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                prefs[p.Name] = p.Value.ValueKind == System.Text.Json.JsonValueKind.String ? p.Value.GetString()
                    : p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 ? p.Value.GetInt32() : (object)p.Value.GetSingle();
        }
        public static void Save()
        {
            // Without Keep, Save writes nothing, whereas Unity's Save writes the prefs to disk.
            if (file == null) return;
            string Num(float f) { var s = f.ToString("R", System.Globalization.CultureInfo.InvariantCulture); return s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s; }
            File.WriteAllText(file, "{" + string.Join(", ", prefs.Select(kv => System.Text.Json.JsonSerializer.Serialize(kv.Key) + ": " +
                (kv.Value is string s ? System.Text.Json.JsonSerializer.Serialize(s) : kv.Value is float f ? Num(f) : kv.Value.ToString()))) + "}");
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; m_name = name; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> folders = new List<string>();
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        public static void Register(string path, Object asset)
        {
            path = Norm(path);
            if (asset is GameObject g && g.tr.m_parent == null && !g.isPrefab) { g.isPrefab = true; World.RefreshTree(g); }
            if (asset != null && string.IsNullOrEmpty(asset.m_name) && !(asset is Component)) asset.m_name = path.Split('/')[^1];
            assets[path] = asset;
        }
        public static void AddFolder(string directory) { var d = Path.GetFullPath(directory); if (!folders.Contains(d)) folders.Add(d); }
        internal static void Clear() { assets.Clear(); folders.Clear(); texts.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (assets.TryGetValue(path, out var a) && As(a, type) is Object r) return r;
            // Files in added folders are found only when the requested type accepts a TextAsset,
            // so any other type gives null unless it was registered; Unity loads every asset kind
            // from Resources folders.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var f in folders)
            {
                var dir = Path.GetDirectoryName(Path.Combine(f, path));
                if (!Directory.Exists(dir)) continue;
                var file = Directory.GetFiles(dir).Where(x => !x.EndsWith(".meta")).OrderBy(x => x, StringComparer.Ordinal)
                    .FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
                if (file != null) return Text(file);
            }
            return null;
        }
        static Object As(Object a, Type type) =>
            type.IsInstanceOfType(a) ? a : a is GameObject g && (typeof(Component).IsAssignableFrom(type) || type.IsInterface) ? g.GetComponent(type) : null;
        static TextAsset Text(string file)
        {
            if (!texts.TryGetValue(file, out var t)) texts[file] = t = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            return t;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var r = new List<Object>();
            foreach (var kv in assets.OrderBy(k => k.Key, StringComparer.Ordinal))
                if ((path == "" || kv.Key.Equals(path, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) && As(kv.Value, type) is Object o) r.Add(o);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var f in folders)
                {
                    var dir = Path.Combine(f, path);
                    if (Directory.Exists(dir))
                        r.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(x => !x.EndsWith(".meta")).OrderBy(x => x, StringComparer.Ordinal).Select(Text));
                }
            return r.ToArray();
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], prev = new bool[3];
        static float scroll;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !prev[button];
        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !prevKeys.Contains(key);
        public static bool touchSupported => false;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static void SetMouse(Vector3 position, bool button0Held) { mouse = position; held[0] = button0Held; }
        public static void SetScroll(float delta) => scroll = delta;

        internal static void EndFrame()
        {
            Array.Copy(held, prev, held.Length);
            prevKeys.Clear(); prevKeys.UnionWith(keys);
            scroll = 0f;
        }
        internal static void Clear() { mouse = default; Array.Clear(held); Array.Clear(prev); scroll = 0f; keys.Clear(); prevKeys.Clear(); axes.Clear(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> done;
        public bool isDone { get; private set; }
        /// <summary>
        /// Only ever 0 or 1, whereas Unity reports in-between progress while loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed { add { if (isDone) value(this); else done += value; } remove => done -= value; }
        internal void Finish() { isDone = true; done?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle, int buildIndex, string name) { this.handle = handle; this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
        public bool isLoaded { get { int h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
        public GameObject[] GetRootGameObjects() { int h = handle; return World.gos.Where(g => !g.dead && !g.isPrefab && g.tr.m_parent == null && g.sceneHandle == h).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> builds = new Dictionary<int, (string, Action)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active = Default();
        static int building, nextHandle = 1;
        static Scene Default() => new Scene(1, -1, "Untitled");
        internal static int CurrentHandle => building != 0 ? building : active.handle;
        internal static Scene ByHandle(int h) => loaded.Concat(new[] { active }).FirstOrDefault(s => s.handle == h, new Scene(0, -1, ""));
        internal static void Clear() { builds.Clear(); loaded.Clear(); active = Default(); loaded.Add(active); building = 0; nextHandle = 1; }
        static SceneManager() => loaded.Add(active);

        public static void Register(int buildIndex, string name, Action build) => builds[buildIndex] = (name, build);
        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => active;
        public static Scene GetSceneAt(int index) => loaded[index];
        public static Scene GetSceneByBuildIndex(int buildIndex) => loaded.FirstOrDefault(s => s.buildIndex == buildIndex);
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);

        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex, LoadSceneMode.Single, null);
        public static void LoadScene(string sceneName) => Load(Index(sceneName), LoadSceneMode.Single, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Load(sceneBuildIndex, mode, null);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(Index(sceneName), mode, null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Index(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(Index(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { var op = new AsyncOperation(); return Load(sceneBuildIndex, mode, op) ? op : null; }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || loaded.Count < 2) { Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported"); return null; }
            var op = new AsyncOperation();
            Engine.Later(() =>
            {
                foreach (var g in scene.GetRootGameObjects()) World.DestroyNow(g);
                loaded.RemoveAll(s => s.handle == scene.handle);
                if (active.handle == scene.handle) active = loaded[0];
                op.Finish();
            });
            return op;
        }

        static int Index(string name) { foreach (var kv in builds) if (kv.Value.name == name || kv.Value.name.EndsWith("/" + name)) return kv.Key; return -1; }
        static bool Load(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (!builds.TryGetValue(index, out var b))
            {
                Debug.LogError($"Scene with build index {index} couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            Engine.Later(() =>
            {
                var s = new Scene(++nextHandle, index, b.name);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var g in World.gos.ToArray()) if (!g.dead && g.tr.m_parent == null && !g.isPrefab && !g.ddol) World.DestroyNow(g);
                    loaded.Clear(); active = s;
                }
                loaded.Add(s);
                int prev = building; building = s.handle;
                try { b.build?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { building = prev; }
                op?.Finish();
            });
            return true;
        }
    }
}
