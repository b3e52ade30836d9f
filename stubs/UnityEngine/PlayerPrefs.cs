// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): a JSON object kept in EngineHost.PlayerPrefsFile.
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static JsonObject s_Data;

        private static JsonObject Data
        {
            get
            {
                if (s_Data == null)
                {
                    string file = EngineHost.PlayerPrefsFile;
                    s_Data = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
                }
                return s_Data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data[key] is JsonValue v && v.TryGetValue(out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Every set writes the file at once; Unity keeps changes in memory until Save or quit.
            Data[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data[key] is JsonValue v && v.TryGetValue(out string s) ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(EngineHost.PlayerPrefsFile, Data.ToJsonString());
        }
    }
}
