// Stand-in for the engine's core services (UnityEngine): attributes, Time (simulated), Debug
// (standard output), Application (folders and version from settings), Input (fed by the
// player), Screen, QualitySettings, SystemInfo, Resources (the host's registry), PlayerPrefs (a
// JSON file in the persistent folder) and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public readonly int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Get-only here and fixed at 0.02 seconds, while in Unity fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        /// <summary>The simulated length of one frame in seconds (unscaled).</summary>
        public static float FrameLength { get; } = 1f / 60f;

        /// <summary>
        /// Each call is one frame of exactly FrameLength, so time moves by FrameLength times
        /// timeScale however long the frame really took, while Unity measures deltaTime from the
        /// clock.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledTime += FrameLength;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        // Drawing helpers of the editor's scene view: there is no scene view here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            var prefix = type == LogType.Log ? "" : "[" + type + "] ";
            System.Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, type == LogType.Exception ? (message as Exception)?.StackTrace ?? "" : "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>Set settings: LAB_PERSISTENT_DIR, LAB_STREAMING_ASSETS_DIR, LAB_APP_VERSION.</summary>
        private static string _persistentDataPath = Setting("LAB_PERSISTENT_DIR",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhysicsLab"));

        // The engine's persistent folder always exists.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            // Settable here, while Unity's persistentDataPath is read-only.
            set => _persistentDataPath = value;
        }
        public static string streamingAssetsPath { get; set; } = Setting("LAB_STREAMING_ASSETS_DIR",
            Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        public static string version { get; set; } = Setting("LAB_APP_VERSION", "1.0.0");
        public static string unityVersion => "2021.3.0f1";
        /// <summary>
        /// Always true here, while in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by Quit; the player ends its run.</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>The URLs that OpenURL was asked to open, last one last.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        private static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        /// <summary>
        /// Only sets QuitRequested and logs once, while Unity's Quit ends the player.
        /// </summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// Only records and logs the URL, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // Input as the player feeds it: keys and buttons pressed, held and released, the mouse
    // position and its movement between frames.
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool down)> Pending = new List<(KeyCode, bool)>();
        private static Vector3 _mouse, _lastMouse, _pendingMouse;
        private static float _scroll, _pendingScroll;

        public static Vector3 mousePosition => _mouse;
        public static bool touchSupported => false;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static bool GetKey(KeyCode k) => Held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => Down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => Up.Contains(k);
        public static bool GetMouseButton(int b) => Held.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => Down.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => Up.Contains(KeyCode.Mouse0 + b);

        // "Mouse X"/"Mouse Y": the movement since the last frame, in the engine's axis units.
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Mouse X": return (_mouse.x - _lastMouse.x) * 0.1f;
                case "Mouse Y": return (_mouse.y - _lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return _scroll;
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
                // Horizontal and Vertical jump straight to -1, 0 or 1 with no smoothing, unlike
                // Unity's default axes, and an axis not listed gives 0 here, unlike Unity, which
                // throws an ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }

        /// <summary>The player: a key or button goes down (true) or up (false) at the next frame.</summary>
        public static void Queue(KeyCode key, bool down) => Pending.Add((key, down));
        /// <summary>The player: the pointer moves to a screen position at the next frame.</summary>
        public static void MoveMouse(Vector3 position) => _pendingMouse = position;
        /// <summary>The player: the scroll wheel turns at the next frame.</summary>
        public static void Scroll(float delta) => _pendingScroll += delta;

        internal static void BeginFrame()
        {
            _lastMouse = _mouse;
            _mouse = _pendingMouse;
            _scroll = _pendingScroll;
            _pendingScroll = 0f;
            // One change per key a frame, so a press and its release land in two frames.
            var done = new HashSet<KeyCode>();
            foreach (var p in Pending.ToList())
            {
                if (done.Contains(p.key)) continue;
                done.Add(p.key);
                Pending.Remove(p);
                if (p.down) { if (Held.Add(p.key)) Down.Add(p.key); }
                else if (Held.Remove(p.key)) Up.Add(p.key);
            }
        }

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
        }

        public static bool HasPending => Pending.Count > 0;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    [Serializable]
    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        private static Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution[] resolutions => _resolutions.ToArray();
        /// <summary>
        /// The list is fixed and this always returns its last entry, 1920 x 1080 at 60 Hz, while
        /// Unity reports the display's real modes.
        /// </summary>
        public static Resolution currentResolution => _resolutions[_resolutions.Length - 1];
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { set => fullScreen = value != FullScreenMode.Windowed; }

        // The window's show state, as the native stand-in of user32 (stubs/Native) keeps it.
        [DllImport("user32.dll")] private static extern int WindowState();
        internal static string window => WindowState() is 2 or 6 ? "minimized" : "normal";

        /// <summary>
        /// Only stores the size and the full-screen flag; no window is resized as in Unity.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        private static int _level = 3;
        public static string[] names { get; } = { "Low", "Medium", "High", "Ultra" };
        public static int vSyncCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// applyExpensiveChanges is ignored here.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) =>
            _level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// A fixed name, not the real graphics device as in Unity.
        /// </summary>
        public static string graphicsDeviceName => "Stand-in graphics";
        public static string processorType => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "x86_64";
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    // The assets under Resources folders: what the host registered under a path. A component type
    // that was not registered comes as a blank prefab carrying that component; art as a blank
    // placeholder.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registry = new Dictionary<string, Object>();

        /// <summary>The host registers an asset (a prefab is made an asset here).</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) SceneManagement.SceneManager.MakeAsset(go);
            Registry[path] = asset;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (Registry.TryGetValue(path, out var asset))
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                return null;
            }
            // Unlike Unity, which returns null for a path with no asset, a component type gets a
            // new blank prefab here and other asset types get a placeholder.
            if (typeof(Component).IsAssignableFrom(type) && type != typeof(Component))
            {
                Component c = null;
                Engine.Building(() =>
                {
                    var go = new GameObject(Path.GetFileName(path));
                    c = go.AddComponent(type);
                    Register(path, go);
                });
                return c;
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return null;
            var placeholder = (Object)Object.CreateInstance(type);
            placeholder.name = Path.GetFileName(path);
            Registry[path] = placeholder;
            return placeholder;
        }

        public static Object GetBuiltinResource(Type type, string path) => Load(path, type);
    }

    public static class PlayerPrefs
    {
        private static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Read from the file at each use, so what is on disk is what the scripts see.
        private static Dictionary<string, object> Data => System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, object>();

        private static void Change(Action<Dictionary<string, object>> change)
        {
            var data = Data;
            change(data);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Change(d => d.Remove(key));
        public static string GetString(string key, string fallback = "") => Data.TryGetValue(key, out var v) ? v?.ToString() : fallback;
        public static int GetInt(string key, int fallback = 0) => Data.TryGetValue(key, out var v) ? Convert.ToInt32(v) : fallback;
        public static void SetString(string key, string value) => Change(d => d[key] = value);
        public static void SetInt(string key, int value) => Change(d => d[key] = value);
        /// <summary>
        /// Empty here because each SetString, SetInt and DeleteKey already writes the file, while
        /// Unity writes its preferences to disk on Save or on quit.
        /// </summary>
        public static void Save() { }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver()
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        // The engine's JSON uses the public and [SerializeField] fields, not properties.
        private sealed class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType) =>
                FieldSerializer.SerializedFields(objectType).Cast<System.Reflection.MemberInfo>().ToList();

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member,
                MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }
    }
}
