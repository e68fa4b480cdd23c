// Stand-in for the Unity engine's runtime services: fixed-step Time, Input set by the host, Debug
// and Application.logMessageReceived, PlayerPrefs kept in a file, Screen, and WWW doing real HTTP.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 30f;
        static float sLevelLoad;
        public static float time { get; private set; }
        /// <summary>
        /// Each frame lasts a fixed Step times timeScale; Unity measures deltaTime from the real
        /// frame time.
        /// </summary>
        public static float deltaTime { get { return Step * timeScale; } }
        public static float unscaledDeltaTime { get { return Step; } }
        /// <summary>
        /// Scaled by timeScale and read-only here; Unity's fixedDeltaTime can be set, is 0.02 by
        /// default and is not scaled.
        /// </summary>
        public static float fixedDeltaTime { get { return Step * timeScale; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Frames times Step, so it follows the frame count rather than the real clock that Unity
        /// reads.
        /// </summary>
        public static float realtimeSinceStartup { get { return frameCount * Step; } }
        public static float timeSinceLevelLoad { get { return time - sLevelLoad; } }
        internal static void Advance() { frameCount++; time += deltaTime; }
        internal static void LevelLoaded() { sLevelLoad = time; }
        internal static void Reset() { time = 0; frameCount = 0; sLevelLoad = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Mouse0, Mouse1,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3,
    }

    public static class Input
    {
        static HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sFrame = new HashSet<KeyCode>(), sPrevious = new HashSet<KeyCode>();
        static HashSet<KeyCode> sPressed = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        /// <summary>The host holds a key down, or lets it go.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) sHeld.Add(key); else sHeld.Remove(key); }
        /// <summary>The host presses a key: down for the next frame, up the frame after.</summary>
        public static void Press(KeyCode key) { sPressed.Add(key); }

        internal static void BeginFrame()
        {
            sFrame = new HashSet<KeyCode>(sHeld);
            sFrame.UnionWith(sPressed);
            sDown = new HashSet<KeyCode>(sFrame.Where(k => sPressed.Contains(k) || !sPrevious.Contains(k)));
            sPressed.Clear();
        }
        internal static void EndFrame() { sPrevious = sFrame; }
        internal static void Reset() { sHeld.Clear(); sPrevious.Clear(); sFrame.Clear(); sPressed.Clear(); sDown.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) { return sFrame.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !sFrame.Contains(key) && sPrevious.Contains(key); }
        /// <summary>
        /// Always empty here; Unity lists the connected controllers.
        /// </summary>
        public static string[] GetJoystickNames() { return new string[0]; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Raise(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string sDataPath;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stack, LogType type) { logMessageReceived?.Invoke(condition, stack, type); }

        /// <summary>
        /// The host can set this and internetReachability here; both are read-only in Unity.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get { return "com.game.arena"; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested { get; private set; }

        /// <summary>The game's data folder: GAME_DATA_DIR, or a folder under the user's data; a test
        /// points it at a fresh temporary one.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (sDataPath == null)
                    sDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ArenaGame");
                Directory.CreateDirectory(sDataPath);
                return sDataPath;
            }
            // Read-only in Unity; here a new path also makes PlayerPrefs reread its file from the
            // new folder.
            set { sDataPath = value; PlayerPrefs.Reload(); }
        }

        /// <summary>
        /// Only prints; Unity opens the URL in a browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        public static void ExternalCall(string function, params object[] args)
        {
            Console.WriteLine("[ExternalCall] " + function + "(" + string.Join(", ", args) + ")");
            // The web page's functions that a stand-in plays.
            if (function == "clickLoginGoogle") Google.GoogleSignIn.SignIn();
        }
        /// <summary>
        /// Only sets QuitRequested; Unity closes the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; Console.WriteLine("[Quit]"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload() { sValues = null; }
        static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                    sValues = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, string>();
                return sValues;
            }
        }
        /// <summary>
        /// Writes the whole file on every set; Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
    }

    /// <summary>JSON of an object's public fields and properties.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are written too; Unity's JsonUtility writes only serializable fields.
        /// </summary>
        static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), sOptions); }
        public static T FromJson<T>(string json) { return string.IsNullOrEmpty(json) ? default(T) : JsonSerializer.Deserialize<T>(json, sOptions); }
    }

    public static class Cursor { public static bool visible { get; set; } = true; }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        /// <summary>The host puts an asset (a prefab) where a Resources folder would hold it.</summary>
        public static void Register(string path, Object asset) { sAssets[path] = asset; }

        /// <summary>A registered asset, or a text asset from the Resources folder that ships beside the game.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (sAssets.TryGetValue(path, out Object asset)) return asset as T;
            // Only text assets in .txt files come from disk; Unity's Resources.Load loads any
            // asset type from the build.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T) != typeof(TextAsset) || !System.IO.File.Exists(file)) return null;
            return (T)(Object)new TextAsset(System.IO.File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; read-only in Unity.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WWWForm
    {
        internal List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { Fields.Add(new KeyValuePair<string, string>(name, value)); }
    }

    /// <summary>Real HTTP: a GET, or a form POST, done in the background; done when the answer came.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task mTask;
        public string url { get; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone { get { return mTask.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            mTask = Run(form == null ? null : new FormUrlEncodedContent(form.Fields));
        }

        async Task Run(HttpContent content)
        {
            try
            {
                HttpResponseMessage r = content == null ? await sClient.GetAsync(url) : await sClient.PostAsync(url, content);
                text = await r.Content.ReadAsStringAsync();
                if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }

        /// <summary>
        /// Empty, so a running request goes on; Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }
}
