// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Application, Debug logging and the device description (Screen, SystemInfo, QualitySettings).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Application, Debug, Screen, SystemInfo and QualitySettings for a desktop
    /// host. Level loads, quit requests, opened addresses and log lines are handed to EngineHost or
    /// recorded there instead of being acted on.
    /// </summary>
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

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel = -1;
        internal static bool s_IsLoadingLevel;

        static RuntimePlatform DesktopPlatform()
            => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        internal static void ResetState()
        {
            s_LoadedLevelName = "";
            s_LoadedLevel = -1;
            s_IsLoadingLevel = false;
        }

        /// <summary>Raised for every Debug line.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>A desktop player (not Android).</summary>
        public static RuntimePlatform platform => DesktopPlatform();
        /// <summary>
        /// Always English here, whatever the machine's language, whereas Unity reports the device's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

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

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string loadedLevelName => s_LoadedLevelName;

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            EngineHost.RequestLoad(name, op);
            return op;
        }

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
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        /// <summary>Logs the exception; it is also kept in EngineHost.Exceptions.</summary>
        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Log ? "" : "Error: ";
            EngineHost.Log.Add(prefix + text);
            if (EngineHost.EchoToConsole) Console.Out.WriteLine(prefix + text);
            // Listeners always get an empty stackTrace here, unlike Unity, which passes the trace
            // separately; for LogException the trace is already part of the text.
            Application.RaiseLog(text, "", type);
        }
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;

        internal static void ResetState() { s_Width = 1280; s_Height = 720; }

        /// <summary>1280x720 unless the game or the host sets another resolution.</summary>
        public static int width => s_Width;
        public static int height => s_Height;

        /// <summary>
        /// The fullscreen flag is ignored, and any size below 1 becomes 1.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values stand in for hardware queries; only processorCount reports the real
        /// machine.
        /// </summary>
        public static string deviceModel => "Desktop stand-in";
        public static int processorCount => Environment.ProcessorCount;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "Stand-in renderer";
        public static int graphicsShaderLevel => 30;
        public static int graphicsPixelFillrate => 1000;
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
        static int s_Level = 3;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, 5); }
    }
}
