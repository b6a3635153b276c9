// Stand-in for Unity's services and plain components: Debug, Application, Time, Screen, Camera,
// Input, PlayerPrefs (kept in a file), Resources (read from the Resources folder beside the build),
// the asset types, Animator, ParticleSystem, AudioSource, CanvasGroup and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("[log] " + message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("[warning] " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("[error] " + message); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always false, so code meant only for the editor never runs.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Set by Quit; the start's loop ends on it.</summary>
        public static bool quitRequested;
        public static string lastOpenedURL;
        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL " + url); }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size of 1080 by 1920, whatever display is in use.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    /// <summary>A screen-space canvas: screen and world points are the same.</summary>
    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();
        /// <summary>
        /// Returns the point unchanged, where Unity's ScreenToWorldPoint projects it through the
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the result is always true, where Unity returns
            // false when the screen point does not hit the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public enum KeyCode { None, Space, Escape, LeftShift }

    /// <summary>Keys fed by the start: a pressed key is down for the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static void Press(KeyCode key) { pressed.Add(key); }
        /// <summary>
        /// GetKey is true only on the one frame after Press, just like GetKeyDown. In Unity, GetKey
        /// stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
        internal static void EndFrame() { down.Clear(); }
        internal static void Clear() { pressed.Clear(); down.Clear(); }
    }

    /// <summary>Keys kept in playerprefs.json, in the folder PLAYERPREFS_DIR names (else beside the build).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir)) dir = AppContext.BaseDirectory;
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        internal static void Reload()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    /// <summary>Reads the Resources folder copied beside the build.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object found)) return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            if (type == typeof(TextAsset))
            {
                string text = File.Exists(file + ".json") ? File.ReadAllText(file + ".json")
                    : File.Exists(file + ".txt") ? File.ReadAllText(file + ".txt") : null;
                if (text != null) asset = new TextAsset(text);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (File.Exists(file + ".json")) asset = Fill(ScriptableObject.CreateInstance(type), File.ReadAllText(file + ".json"));
            }
            else asset = (Object)Activator.CreateInstance(type);
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            cache[key] = asset;
            return asset;
        }

        /// <summary>Fields from the JSON object; a field of asset type names another resource.</summary>
        static Object Fill(Object asset, string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                FieldInfo f = asset.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                object value = typeof(Object).IsAssignableFrom(f.FieldType)
                    ? Load(p.Value.GetString(), f.FieldType)
                    : p.Value.Deserialize(f.FieldType, options);
                f.SetValue(asset, value);
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Animator : Behaviour
    {
        public string state = string.Empty;
        public string lastTrigger = string.Empty;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// string.GetHashCode on .NET can differ from one run to the next, unlike Unity's
        /// StringToHash, which is the same in every run.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void Play(string stateName) { state = stateName; }
        public void Play(int stateHash) { state = stateHash.ToString(); }
        public void SetTrigger(string name) { lastTrigger = name; }
        public void SetTrigger(int id) { lastTrigger = id.ToString(); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Stop() { state = string.Empty; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip lastPlayed;
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
        public void Stop() { lastPlayed = null; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName; }
}
