// Stand-in for UnityEngine's PlayerPrefs and RemoteSettings (engine replaced): PlayerPrefs live in a JSON file
// (UNITY_PLAYERPREFS_PATH, default <app>/playerprefs.json); remote settings are read from a local JSON file
// (UNITY_REMOTESETTINGS_PATH, default <app>/remotesettings.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        internal static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is { Length: > 0 } p ? p : Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, object>(); s_LoadedFrom = path;
                if (File.Exists(path) && JsonNode.Parse(File.ReadAllText(path)) is JsonObject root)
                    foreach (var (section, node) in root)
                        if (node is JsonObject items)
                            foreach (var (k, v) in items)
                                s_Values[k] = section switch { "int" => (object)v.GetValue<int>(), "float" => v.GetValue<float>(), _ => v.GetValue<string>() };
                return s_Values;
            }
        }

        static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Values reach the file only when Save is called here, so anything set without it is lost
        /// when the process ends; Unity also writes preferences out when the application quits.
        /// </summary>
        public static void Save()
        {
            var root = new JsonObject { ["int"] = new JsonObject(), ["float"] = new JsonObject(), ["string"] = new JsonObject() };
            foreach (var (k, v) in Values)
                root[v switch { int => "int", float => "float", _ => "string" }][k] = v switch { int i => JsonValue.Create(i), float f => JsonValue.Create(f), _ => JsonValue.Create((string)v) };
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, root.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static JsonObject s_Values;

        static string FilePath => Environment.GetEnvironmentVariable("UNITY_REMOTESETTINGS_PATH") is { Length: > 0 } p ? p : Path.Combine(AppContext.BaseDirectory, "remotesettings.json");
        static JsonObject Values => s_Values ??= Load();
        static JsonObject Load() => File.Exists(FilePath) && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject o ? o : new JsonObject();

        /// <summary>
        /// ForceUpdate here rereads the local file and raises Updated at once, on the calling
        /// thread; Unity's requests the settings from its remote service and raises Updated only
        /// when the answer arrives.
        /// </summary>
        public static void ForceUpdate()
        {
            s_Values = Load();
            Updated?.Invoke();
        }
        static string Raw(string key) => Values.TryGetPropertyValue(key, out var n) && n != null ? (n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString()) : null;
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Raw(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => float.TryParse(Raw(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Raw(key) ?? defaultValue;
        internal static void ResetState() { s_Values = null; Updated = null; }
    }
}
