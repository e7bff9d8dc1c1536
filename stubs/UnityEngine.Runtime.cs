// Stand-in for the Unity engine's runtime services (UnityEngine): time, logging, application and screen, input,
// PlayerPrefs, JsonUtility, Resources, math values and coroutine waits, plus UnityEngine.Events and EventSystems.
// Not Unity: it keeps plain data; Host (Host.cs) drives the clock and sets what a player's device would give.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Counts frames at a fixed 60 per second, so 120 frames read as 2 seconds whatever real
        /// time passed; Unity's time follows the real length of each frame.
        /// </summary>
        public static float time => Host.frame / 60f;
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + message;
            Host.Logs.Add(line);
            Console.Error.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);

        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));

        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath => Host.DataPath;

        /// <summary>
        /// Always LinuxPlayer, and isEditor is always false, unlike Unity, which reports where it
        /// really runs.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static bool isEditor => false;

        public static int targetFrameRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; }

        public static int height { get; private set; }

        /// <summary>
        /// Width and height change at once and the fullscreen argument is ignored; Unity applies a
        /// new resolution when the current frame ends. Both read 0 until the first call.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// Only these nine keys exist here, unlike Unity's full key list, so any other name fails to
    /// parse.
    /// </summary>
    public enum KeyCode { Tab, Return, Escape, KeypadEnter, Alpha1, Alpha2, Alpha3, LeftShift, LeftControl }

    // A touch begins on its first frame and stands still after it; no movement is told apart.
    public enum TouchPhase { Began, Stationary }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Answers what the host set for this frame (Host.KeyDown, KeyUp, Touch). There is no mouse: the console taps buttons.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Vector2? touch;
        static bool touching, touchBegan;

        internal static void NextFrame()
        {
            Move(pendingDown, down);
            Move(pendingUp, up);
            held.UnionWith(down);
            held.ExceptWith(up);
            touchBegan = touch.HasValue && !touching;
            touching = touch.HasValue;
        }

        static void Move<T>(HashSet<T> from, HashSet<T> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        internal static void Clear()
        {
            foreach (var set in new[] { pendingDown, pendingUp, held, down, up }) set.Clear();
            touch = null;
            touching = false;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButtonUp(int button) => false;

        public static int touchCount => touch.HasValue ? 1 : 0;

        /// <summary>
        /// The index is ignored, and with no touch set touch.Value throws
        /// InvalidOperationException; Unity returns the touch at that index.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { position = touch.Value, phase = touchBegan ? TouchPhase.Began : TouchPhase.Stationary };
    }

    // Kept in a file in the data folder, read back at the next start.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(Host.DataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : new Dictionary<string, object>();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteKey(string key) => values.Remove(key);

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is long or int ? Convert.ToInt32(v) : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;
    }

    // As Unity's: public fields and [SerializeField] fields, no properties.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    // A ScriptableObject is read from "<path>.json" under the Resources folder; art is not there, so a Sprite is blank.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite)) return new Sprite { name = path } as T;
            string file = Path.Combine(Host.ResourcesPath, path + ".json");
            if (!File.Exists(file)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T));
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max; Unity's Mathf.Clamp
        /// returns a value instead.
        /// </summary>
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        /// <summary>
        /// Compares both coordinates exactly; Unity's Vector2 == also treats nearly equal vectors
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public override bool Equals(object other) => other is Vector2 v && v == this;

        public override int GetHashCode() => (x, y).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly System.Collections.IEnumerator routine;
        internal bool done;
        internal int frame;
        object _wait;
        float _until;

        internal Coroutine(System.Collections.IEnumerator routine) { this.routine = routine; }

        internal void Wait(object wait)
        {
            _wait = wait;
            if (wait is WaitForSeconds w) _until = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            switch (_wait)
            {
                case WaitForSeconds _: return Time.time >= _until - 0.0001f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                default: return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting => _predicate();
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting => !_predicate();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in _listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; internal set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object; Unity's also sends deselect and select events to the old and new
        /// objects, so no handler runs from here.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.Networking
{
    // Only imported by the app's files.
    public static class NetworkingNamespace { }
}

namespace UnityEngine.SceneManagement
{
    // Only imported by the app's files.
    public static class SceneManagementNamespace { }
}
