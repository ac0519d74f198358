// Stand-in for the Unity engine (UnityEngine): maths, time, input, logging, PlayerPrefs,
// resources, textures, JsonUtility, the Android bridge class and the blank device parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Rotation about z only: the UI sways in its plane.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float half = z * Mathf.Deg2Rad / 2;
            return new Quaternion(0, 0, MathF.Sin(half), MathF.Cos(half));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) =>
            new Color32(To(c.r), To(c.g), To(c.b), To(c.a));
        private static byte To(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public const float PI = MathF.PI;
        public static float Sin(float f) => MathF.Sin(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// This value is settable and stays 1920 unless the host changes it. Unity's Screen.height
        /// is read-only and reports the real screen.
        /// </summary>
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>Raised by Quit: the host ends.</summary>
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static int touchCount { get; set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>The host presses a key for one frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        internal static void EndFrame() => down.Clear();
    }

    public class Logger { public bool logEnabled = true; }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static readonly Logger unityLogger = new Logger();
        public static void Log(object message) { if (unityLogger.logEnabled) Console.WriteLine(message); }
        public static void LogWarning(object message) => Log(message);
        public static void LogException(Exception e) => Log(e);
    }

    /// <summary>Kept in a JSON file (env PLAYERPREFS_FILE, else playerprefs.json), so values last between runs.</summary>
    public static class PlayerPrefs
    {
        private static string loadedFrom;
        private static Dictionary<string, JsonElement> values;

        private static Dictionary<string, JsonElement> Values()
        {
            string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
            if (path != loadedFrom)
            {
                loadedFrom = path;
                // An empty file (as mktemp makes) holds no prefs.
                string text = File.Exists(path) ? File.ReadAllText(path) : "";
                values = text.Trim() != ""
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text)
                    : new Dictionary<string, JsonElement>();
            }
            return values;
        }

        private static void Set(string key, object value)
        {
            Values()[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values().TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values().TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also fills public properties and leaves private [SerializeField] fields
        /// unset. Unity's JsonUtility ignores properties and does fill those fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// The host registers a prefab: it leaves the scene, its own blank references are filled,
        /// and it stays across scene loads.
        /// </summary>
        public static GameObject Register(string path, GameObject prefab)
        {
            prefab.isAsset = true;
            prefabs[path] = prefab;
            return prefab;
        }

        internal static void FillPrefabs()
        {
            foreach (GameObject p in prefabs.Values) Engine.Fill(Hierarchy(p).ToList());
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Hierarchy(c.gameObject)));

        public static T Load<T>(string path) where T : Object
        {
            // Only prefabs the host registered and files under a Resources folder beside the
            // program are found. A file always comes back as a TextAsset of its text, whatever T
            // asks for, whereas Unity loads the asset type requested.
            if (typeof(T) == typeof(GameObject)) return prefabs.TryGetValue(path, out GameObject p) ? (T)(Object)p : null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        private Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipChain arguments are ignored: pixels are always kept as one Color32
        /// array.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Coordinates outside the texture are always clamped. Unity follows the texture's wrap
        /// mode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();

        /// <summary>Bilinear sample at normalised u, v (0..1), clamped at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)MathF.Floor(x), y0 = (int)MathF.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color Mix(Color a, Color b, float t) =>
                new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Mix(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }

        /// <summary>
        /// Empty: there is no GPU copy, so pixels that are set read back at once whether or not
        /// Apply is called.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, texture.name);

        /// <summary>
        /// The rect and pivot are dropped, so the sprite always stands for the whole texture. In
        /// Unity the rect picks the part that is used.
        /// </summary>
        internal static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, string name) =>
            new Sprite { texture = texture, name = name };
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera found on any object, enabled or not. Unity's Camera.main takes
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Canvas : Behaviour { }

    /// <summary>No animation runs here: the state asked for is kept.</summary>
    public class Animator : Behaviour
    {
        public string state { get; private set; }
        public void Play(string stateName) => state = stateName;
        public void Update(float deltaTime) { }
    }

    /// <summary>No audio device: a clip that is played is only counted.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public int playCount { get; private set; }
        public void PlayOneShot(AudioClip clip) => playCount++;
    }

    /// <summary>
    /// Stands in for Unity's bridge to a Java class: static calls go to the C# object the host
    /// registered for that class name; an unknown name throws, as a missing Java class does.
    /// </summary>
    public class AndroidJavaClass
    {
        private static readonly Dictionary<string, object> classes = new Dictionary<string, object>();
        private readonly object target;

        public static void Register(string className, object implementation) => classes[className] = implementation;

        public AndroidJavaClass(string className)
        {
            if (!classes.TryGetValue(className, out target)) throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args) =>
            (T)Convert.ChangeType(Call(methodName, args), typeof(T));

        private object Call(string methodName, object[] args)
        {
            MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length)
                ?? throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(target, args.Select((a, i) => a == null ? null : Convert.ChangeType(a, m.GetParameters()[i].ParameterType)).ToArray());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Objects flagged dontDestroy, which BuildScene keeps, are listed too. In Unity,
        /// DontDestroyOnLoad objects sit in a scene of their own and are not among the active
        /// scene's roots.
        /// </summary>
        public GameObject[] GetRootGameObjects() =>
            Engine.objects.Where(o => o.transform.parent == null && !o.isAsset).ToArray();
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene();
    }
}
