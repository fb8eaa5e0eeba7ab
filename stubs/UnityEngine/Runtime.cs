// Stand-in for Unity's runtime services (Time, Input, Debug, Application, Screen, PlayerPrefs,
// Resources, SceneManager): input is fed by the start, logs go to standard output, PlayerPrefs
// live in a file under persistentDataPath, and Resources hands out what the start kept by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Time
    {
        /// <summary>
        /// Every frame reports the same fixed step here, while Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.kFrameTime;
        public static float fixedDeltaTime => Engine.kFrameTime;
        public static float time => (float)Engine.sTime;
        public static int frameCount => Engine.sFrame;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sWasHeld = new HashSet<KeyCode>();
        static readonly bool[] sButtons = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        /// <summary>The start's key feed: held from now until released.</summary>
        public static void SetKey(KeyCode key, bool held) { if (held) sHeld.Add(key); else sHeld.Remove(key); }
        public static void SetMouseButton(int button, bool held) { sButtons[button] = held; }

        public static bool GetKey(KeyCode key) => sHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => sHeld.Contains(key) && !sWasHeld.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !sHeld.Contains(key) && sWasHeld.Contains(key);
        public static bool GetMouseButton(int button) => sButtons[button];

        internal static void EndFrame()
        {
            sWasHeld.Clear();
            sWasHeld.UnionWith(sHeld);
        }
        internal static void Reset()
        {
            sHeld.Clear();
            sWasHeld.Clear();
            Array.Clear(sButtons);
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Draws nothing here; Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values, so the code always runs as if in the Linux editor, whatever it
        /// actually runs on.
        /// </summary>
        public static bool isEditor => true;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>PERSISTENT_DATA_PATH, else a folder of the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "examplestudio");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Engine.sQuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size here; Unity reports the size of the actual display or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> sValues;
        static string sFile;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (sValues == null)
                {
                    sFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                    sValues = File.Exists(sFile)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(sFile))
                        : new Dictionary<string, JsonElement>();
                }
                return sValues;
            }
        }

        internal static void Forget() { sValues = null; }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        static bool TryGet(string key, JsonValueKind kind, out JsonElement value) =>
            Values.TryGetValue(key, out value) && value.ValueKind == kind;

        // Ints are kept as JSON numbers, floats as one-element arrays, strings as strings.
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, new[] { value }); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) =>
            TryGet(key, JsonValueKind.Number, out JsonElement v) ? v.GetInt32() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            TryGet(key, JsonValueKind.Array, out JsonElement v) ? v[0].GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            TryGet(key, JsonValueKind.String, out JsonElement v) ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void Save()
        {
            Dictionary<string, JsonElement> values = Values;
            File.WriteAllText(sFile, JsonSerializer.Serialize(values));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.sAssets.TryGetValue(path, out Object asset) ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object[] LoadAll(string path)
        {
            string folder = path.TrimEnd('/') + "/";
            return Engine.sAssets.Where(p => p.Key.StartsWith(folder) && p.Key.IndexOf('/', folder.Length) < 0)
                .Select(p => p.Value).ToArray();
        }
        /// <summary>
        /// Neither call frees anything here, and the returned operation carries no state; Unity
        /// actually unloads the assets.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
