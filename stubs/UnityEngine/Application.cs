// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Application, Debug logging and the device description (Screen, SystemInfo, QualitySettings).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        WP8Player = 21, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel = -1;
        internal static bool s_IsLoadingLevel;
        internal static RuntimePlatform s_Platform = DesktopPlatform();
        internal static SystemLanguage s_SystemLanguage = SystemLanguage.English;

        static RuntimePlatform DesktopPlatform()
            => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        internal static void ResetState()
        {
            s_LoadedLevelName = "";
            s_LoadedLevel = -1;
            s_IsLoadingLevel = false;
            s_Platform = DesktopPlatform();
            s_SystemLanguage = SystemLanguage.English;
        }

        /// <summary>Raised for every Debug line.</summary>
        public static event LogCallback logMessageReceived;

        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived = handler; }

        /// <summary>A desktop player (not Android) unless the host sets another with EngineHost.SetPlatform.</summary>
        public static RuntimePlatform platform => s_Platform;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => s_SystemLanguage;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static string unityVersion => "4.6.9f1";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>The saved-data folder: the VALBEZO_DATA_PATH environment variable, else PlayerData under the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("VALBEZO_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath => persistentDataPath;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string loadedLevelName => s_LoadedLevelName;
        public static int loadedLevel => s_LoadedLevel;
        public static int levelCount => EngineHost.SceneNames.Count;
        public static bool isLoadingLevel => s_IsLoadingLevel;

        /// <summary>Loads a registered scene at the end of the current frame (at once when called outside a frame).</summary>
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false, null); }
        public static void LoadLevel(int index) { LoadLevel(LevelName(index)); }
        public static void LoadLevelAdditive(string name) { EngineHost.RequestLoad(name, true, null); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            EngineHost.RequestLoad(name, false, op);
            return op;
        }

        public static AsyncOperation LoadLevelAsync(int index) => LoadLevelAsync(LevelName(index));

        static string LevelName(int index) => index >= 0 && index < levelCount ? EngineHost.SceneNames[index] : "#" + index;

        /// <summary>Asks the host to quit: EngineHost.QuitRequested turns true and the host calls EngineHost.Quit.</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }

        /// <summary>Nothing is opened: the address is kept in EngineHost.OpenedURLs.</summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Nothing is rendered: writes a small black PNG (relative paths go under persistentDataPath).</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            try { File.WriteAllBytes(path, new Texture2D(Math.Min(Screen.width, 64), Math.Min(Screen.height, 64)).EncodeToPNG()); }
            catch (Exception e) { Debug.LogWarning("CaptureScreenshot failed: " + e.Message); }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
        }
    }

    /// <summary>Prints to the console ("Warning: " and "Error: " prefixes) and keeps each line in EngineHost.Log.</summary>
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }

        /// <summary>Logs the exception; it is also kept in EngineHost.Exceptions.</summary>
        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
        public static void Break() { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Log ? "" : "Error: ";
            EngineHost.Log.Add(prefix + text);
            if (EngineHost.EchoToConsole) Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, "", type);
        }
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;

        internal static void ResetState() { s_Width = 1280; s_Height = 720; fullScreen = true; }

        /// <summary>1280x720 unless the game or the host sets another resolution.</summary>
        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi => 160f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Desktop stand-in";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "Stand-in renderer";
        public static int graphicsShaderLevel => 30;
        public static int graphicsPixelFillrate => 1000;
        public static bool supportsVibration => false;
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
        public static int vSyncCount { get; set; } = 1;
        static int s_Level = 3;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, 5); }
    }
}
