// Stand-in for the Xamarin.Essentials package (whose netstandard build throws on every device call):
// Preferences, the phone's key-value store, kept in the JSON file that the phone stand-in names in
// FilePath, or in memory while it is unset.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static Dictionary<string, object> values;
        private static string loadedPath;

        public static string FilePath { get; set; }

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        /// <summary>
        /// A null value removes the key, as on the phone.
        /// </summary>
        public static void Set(string key, string value) => Store(key, value);

        public static void Set(string key, bool value) => Store(key, value);

        private static T Get<T>(string key, T defaultValue) =>
            Load().TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;

        private static void Store(string key, object value)
        {
            var all = Load();
            if (value == null)
                all.Remove(key);
            else
                all[key] = value;

            if (FilePath != null)
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
        }

        /// <summary>
        /// Reads the file again when FilePath has changed since the last read.
        /// </summary>
        private static Dictionary<string, object> Load()
        {
            if (values == null || loadedPath != FilePath)
            {
                loadedPath = FilePath;
                values = FilePath != null && File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, object>();
            }
            return values;
        }
    }
}
