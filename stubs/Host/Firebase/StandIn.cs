// Shared by the stand-ins for Google's Firebase services (Auth, Firestore, Storage, Dynamic Links, Cloud Messaging,
// Instance ID, Analytics): the JSON files they keep in the state folder and the thread their callbacks land on.
using System;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Obvodor.Host.Firebase
{
    public static class StandIn
    {
        /// <summary>
        /// Runs listener and progress callbacks; the host sets it to post to the app's main thread.
        /// </summary>
        public static Action<Action> Dispatch { get; set; } = action => action();

        public static T Load<T>(string file) where T : new()
        {
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : new T();
        }

        public static void Save(string file, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        /// <summary>
        /// Random letters and digits, as the SDKs make document ids and tokens.
        /// </summary>
        public static string RandomId(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var id = new char[length];
            for (var i = 0; i < length; i++)
            {
                id[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            }
            return new string(id);
        }
    }
}
