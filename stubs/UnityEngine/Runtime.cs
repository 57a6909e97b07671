// Stand-in for the Unity engine's runtime services: Time, Debug, PlayerPrefs (kept in a JSON file
// whose path is the setting PLAYERPREFS_PATH), Input over the keyboard the host presses,
// Application, JsonUtility, QualitySettings and Gizmos.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        private static string loadedPath;
        private static JsonObject prefs;

        private static JsonObject Prefs
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
                if (path != loadedPath)
                {
                    loadedPath = path;
                    prefs = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
                }
                return prefs;
            }
        }

        public static string GetString(string key) => Get(key, "");
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key) => Get(key, 0f);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void Save() => File.WriteAllText(loadedPath, Prefs.ToJsonString());

        private static T Get<T>(string key, T fallback) => Prefs[key] is JsonValue value && value.TryGetValue(out T result) ? result : fallback;

        /// <summary>
        /// Every Set and DeleteKey writes the whole JSON file at once, while Unity keeps changes in
        /// memory and writes them to disk on Save or when the application quits.
        /// </summary>
        private static void Set(string key, JsonNode value)
        {
            Prefs[key] = value;
            Save();
        }
    }

    public enum KeyCode
    {
        A,
        D,
        E,
        S,
        W,
        LeftShift,
        RightShift
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are serialized here as well as fields, while Unity's JsonUtility
        /// writes only serializable fields and skips properties.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public static class QualitySettings
    {
        private static int level;

        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    /// <summary>Editor drawing only; nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
