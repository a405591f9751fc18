// Stand-in for the Unity engine (UnityEngine.Application, UnityEngine.PlayerPrefs, UnityEngine.Debug): paths from the Host, prefs in a file, logs on stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Always true in this stub, while in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.DataPath);
                return Host.DataPath;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(Host.AssetsPath, "StreamingAssets"); } }

        /// <summary>
        /// A fixed value, while Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Always English, while Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// Only records and prints the URL, while Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Host.Output?.Invoke("url " + url);
        }
    }

    // Kept in <DataPath>/playerprefs.json as {"strings":{..},"ints":{..},"floats":{..}}, written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Strings;
        private static Dictionary<string, int> s_Ints;
        private static Dictionary<string, float> s_Floats;

        private static string FilePath { get { return Path.Combine(Host.DataPath, "playerprefs.json"); } }

        private static void Load()
        {
            if (s_Strings != null) return;
            s_Strings = new Dictionary<string, string>();
            s_Ints = new Dictionary<string, int>();
            s_Floats = new Dictionary<string, float>();
            if (!File.Exists(FilePath)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    JsonElement e;
                    if (doc.RootElement.TryGetProperty("strings", out e))
                        foreach (JsonProperty p in e.EnumerateObject()) s_Strings[p.Name] = p.Value.GetString();
                    if (doc.RootElement.TryGetProperty("ints", out e))
                        foreach (JsonProperty p in e.EnumerateObject()) s_Ints[p.Name] = p.Value.GetInt32();
                    if (doc.RootElement.TryGetProperty("floats", out e))
                        foreach (JsonProperty p in e.EnumerateObject()) s_Floats[p.Name] = p.Value.GetSingle();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
            }
        }

        public static bool HasKey(string key)
        {
            Load();
            return s_Strings.ContainsKey(key) || s_Ints.ContainsKey(key) || s_Floats.ContainsKey(key);
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            Load();
            string v;
            return s_Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            Load();
            int v;
            return s_Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            Load();
            float v;
            return s_Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { DeleteQuiet(key); s_Strings[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { DeleteQuiet(key); s_Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteQuiet(key); s_Floats[key] = value; Save(); }

        public static void DeleteKey(string key) { DeleteQuiet(key); Save(); }

        private static void DeleteQuiet(string key)
        {
            Load();
            s_Strings.Remove(key);
            s_Ints.Remove(key);
            s_Floats.Remove(key);
        }

        public static void Save()
        {
            Load();
            Directory.CreateDirectory(Host.DataPath);
            var all = new Dictionary<string, object> { { "strings", s_Strings }, { "ints", s_Ints }, { "floats", s_Floats } };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void Reset()
        {
            s_Strings = null;
            s_Ints = null;
            s_Floats = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }

        private static string Text(object message)
        {
            if (message == null) return "Null";
            IFormattable f = message as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }
    }
}
