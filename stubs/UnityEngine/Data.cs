// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Saved preferences, the Resources folder, and file-only downloads (WWW, Caching, AssetBundle).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>Preferences kept in memory and written to PlayerPrefs.txt in Application.persistentDataPath by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        public static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values => s_Values ?? (s_Values = ReadFile());

        /// <summary>Forgets the values in memory; the next access reads the file again.</summary>
        internal static void DropCache() { s_Values = null; }

        // One "kind<TAB>key<TAB>value" line per entry, key and value escaped.
        static Dictionary<string, object> ReadFile()
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]), raw = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "s") values[key] = raw;
                else if (parts[0] == "i" && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[key] = i;
                else if (parts[0] == "f" && float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[key] = f;
            }
            return values;
        }

        public static void Save()
        {
            if (s_Values == null) return;
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string raw = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(raw)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("", new byte[0]) { }
        public TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes ?? new byte[0]; }

        public byte[] bytes { get; }

        /// <summary>The bytes as UTF-8, without a byte-order mark.</summary>
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    /// <summary>
    /// Loads from the game's Resources folder: AppContext.BaseDirectory/Resources first, then the Resources folder beside
    /// Valbezo.slnx found walking up from the working folder. Objects the host registers come first.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        internal static void ResetState() { s_Registered.Clear(); s_Loaded.Clear(); }
        internal static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static IEnumerable<string> Folders()
        {
            string local = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(local)) yield return local;
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Valbezo.slnx")))
                {
                    string repo = Path.Combine(d.FullName, "Resources");
                    if (Directory.Exists(repo) && Path.GetFullPath(repo) != Path.GetFullPath(local)) yield return repo;
                    break;
                }
        }

        /// <summary>The file path + any extension (.xml, .txt, .bytes...) in the first folder that has one.</summary>
        static string FindFile(string path)
        {
            foreach (string folder in Folders())
            {
                string dir = Path.GetDirectoryName(Path.Combine(folder, path)), stem = Path.GetFileName(path);
                if (!Directory.Exists(dir)) continue;
                string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => !f.EndsWith(".meta")
                    && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase));
                if (file != null) return file;
            }
            return null;
        }

        public static Object Load(string path)
        {
            path = Normalize(path);
            if (s_Registered.TryGetValue(path, out Object registered) && registered) return registered;
            if (s_Loaded.TryGetValue(path, out TextAsset cached) && cached) return cached;
            string file = FindFile(path);
            if (file == null) return null;
            return s_Loaded[path] = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }

        /// <summary>Every object of the type: inactive ones and non-scene objects (prefabs, textures...) included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) => EngineHost.FindObjects(type, true, false);

        public static void UnloadAsset(Object asset)
        {
            foreach (string key in s_Loaded.Where(kv => kv.Value == (object)asset).Select(kv => kv.Key).ToList()) s_Loaded.Remove(key);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        internal void Complete() { isDone = true; }
    }

    /// <summary>A bundle read from a file. Its content is not Unity data here: nothing is loaded from it.</summary>
    public class AssetBundle : Object
    {
        internal AssetBundle(string url)
        {
            name = Path.GetFileNameWithoutExtension(url ?? "");
        }
    }

    /// <summary>What WWW.LoadFromCacheOrDownload has loaded, by address and version.</summary>
    public static class Caching
    {
        internal static readonly Dictionary<string, int> s_Cached = new Dictionary<string, int>();
        internal static readonly HashSet<string> s_Loaded = new HashSet<string>();

        internal static void ResetState() { s_Cached.Clear(); s_Loaded.Clear(); }

        public static bool ready => true;
        public static bool IsVersionCached(string url, int version) => url != null && s_Cached.TryGetValue(url, out int v) && v == version;
        public static bool CleanCache() { s_Cached.Clear(); return true; }
    }

    /// <summary>A download that is done at once: a file:// address is read from disk; any other fails (there is no network).</summary>
    public class WWW : IDisposable
    {
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            bytes = new byte[0];
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.LocalPath : url.Substring(7);
                if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            else error = "Cannot connect to destination host (no network)";
        }

        public WWW(string url, byte[] postData, System.Collections.Hashtable headers) : this(url, postData) { }

        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public byte[] bytes { get; }
        public string text => error == null ? Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF') : "";

        /// <summary>The downloaded file as a bundle; null on error or while a bundle from the same address is loaded.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (error != null || m_Bundle != null) return m_Bundle;
                if (!Caching.s_Loaded.Add(url))
                {
                    Debug.LogError("The AssetBundle '" + url + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                return m_Bundle = new AssetBundle(url);
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var www = new WWW(url);
            if (www.error == null) Caching.s_Cached[url] = version;
            return www;
        }

        public void Dispose() { }
    }
}
