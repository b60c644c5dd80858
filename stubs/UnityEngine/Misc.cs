// Stand-in for UnityEngine's services: Time, Input (set by EngineHost), Screen (1080×1920),
// Application, QualitySettings, Handheld, PlayerPrefs (a JSON file under persistentDataPath),
// JsonUtility (System.Text.Json over public fields) and Resources (registered assets, TextAssets
// read from EngineHost.ResourcesPath, blank placeholders for missing art and sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Simulated clocks, advanced by EngineHost.Step, so runs repeat.</summary>
    public static class Time
    {
        internal static float s_DeltaTime, s_FixedDeltaTime = 0.02f, s_Time, s_UnscaledTime;
        internal static int s_FrameCount;
        public static float deltaTime => s_DeltaTime;
        public static float fixedDeltaTime => s_FixedDeltaTime;
        public static float time => s_Time;
        public static float realtimeSinceStartup => s_UnscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_FrameCount;
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        internal static Vector3 s_Mouse;
        internal static bool s_Pressed, s_Down, s_Up;
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => s_Mouse;
        /// <summary>
        /// Only button 0 can ever read as pressed, while Unity also reports the right and middle
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920, while Unity reports the real display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath => Directory.CreateDirectory(EngineHost.DataPath).FullName;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This always reports a local network, while Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Nothing is opened: the URL only goes to EngineHost.Write, while Unity hands it to the
        /// platform to open.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Write("OpenURL " + url); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Handheld
    {
        /// <summary>
        /// The device does not vibrate here; a line goes to EngineHost.Write instead.
        /// </summary>
        public static void Vibrate() { EngineHost.Write("Vibrate"); }
    }

    /// <summary>Kept in memory and written to PlayerPrefs.json on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Prefs;
        static string FilePath => Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Prefs => s_Prefs ?? Load();

        internal static Dictionary<string, JsonElement> Load() => s_Prefs = File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();

        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            // Each Set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save or quit.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    /// <summary>Public fields only, as the engine's serializer; [NonSerialized] ones are left out.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        // Only fields are kept, and IncludeFields adds public ones alone, so
                        // private [SerializeField] fields are dropped, unlike Unity's JsonUtility,
                        // which writes them.
                        for (int i = info.Properties.Count - 1; i >= 0; i--)
                            if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute))) info.Properties.RemoveAt(i);
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> s_Blanks = new Dictionary<(Type, string), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>A registered asset, else a TextAsset from a file of that name, else a blank
        /// Sprite, Material, AudioClip or Texture named after the path, else null.</summary>
        public static Object Load(string path, Type type)
        {
            if (s_Assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
            string full = Path.Combine(EngineHost.ResourcesPath, path), dir = Path.GetDirectoryName(full);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
            // A missing Sprite, Material, AudioClip or Texture gives a blank cached per exact type
            // and path, where Unity returns null.
            if (!s_Blanks.TryGetValue((type, path), out Object blank))
            {
                if (type == typeof(Sprite)) blank = new Sprite();
                else if (type == typeof(Material)) blank = new Material((Shader)null);
                else if (type == typeof(AudioClip)) blank = new AudioClip();
                else if (type == typeof(Texture)) blank = new Texture();
                else return null;
                s_Blanks[(type, path)] = blank;
                blank.name = path;
            }
            return blank;
        }
    }
}
