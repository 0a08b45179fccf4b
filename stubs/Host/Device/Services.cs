// Stand-ins for the platform services the phone's head registers for the app (Obvodor.Injections): build and
// device facts, typed preferences, goal reminders (alarms), image resizing, the address book, the vibration
// motor and the web views' asset folder. Each keeps its data in the state folder or prints what the phone does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obvodor.Host.Firebase;
using Obvodor.Injections;
using Obvodor.Models;

namespace Obvodor.Host.Services
{
    /// <summary>
    /// Stands in for the build's and the OS's facts: a development build of version 1.0 (100) on Android 10.
    /// </summary>
    public class EnvironmentService : IEnvironment
    {
        public EnvironmentService(bool dark)
        {
            CurrentDeviceTheme = dark ? AppTheme.Dark : AppTheme.Light;
        }

        public string AppId => "com.obvodor.app";
        public bool IsDev => true;
        public int VersionCode => 100;
        public string VersionName => "1.0";
        public string AppStoreUrl => "https://play.google.com/store/apps/details?id=" + AppId;
        public bool OsSupportsDarkMode => true;
        public AppTheme CurrentDeviceTheme { get; }

        public void LaunchStoreRatingDialog() => Console.WriteLine("Store shows its rating dialog");

        public bool IsOSVersionAtLeast(int major, int minor) => major < 10 || major == 10 && minor == 0;
    }

    /// <summary>
    /// Stands in for Android's SharedPreferences: the values kept in userprefs.json in the state folder.
    /// </summary>
    public class UserPrefsService : IUserPrefs
    {
        readonly string file;
        readonly Dictionary<string, object> values;

        public UserPrefsService(string stateDir)
        {
            file = Path.Combine(stateDir, "userprefs.json");
            values = StandIn.Load<Dictionary<string, object>>(file);
        }

        T Get<T>(string key) => values.TryGetValue(key, out var value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : default;

        void Set(string key, object value)
        {
            values[key] = value;
            StandIn.Save(file, values);
        }

        public bool GetBoolean(string key) => Get<bool>(key);
        public int GetInteger(string key) => Get<int>(key);
        public float GetFloat(string key) => Get<float>(key);
        public double GetDouble(string key) => Get<double>(key);
        public string GetString(string key) => Get<string>(key);
        public void SetBoolean(string key, bool val) => Set(key, val);
        public void SetInteger(string key, int val) => Set(key, val);
        public void SetFloat(string key, float val) => Set(key, val);
        public void SetDouble(string key, double val) => Set(key, val);
        public void SetString(string key, string val) => Set(key, val);
    }

    /// <summary>
    /// Stands in for the alarm that raises a goal's reminder: keeps the reminders set (reminders.json) and prints them.
    /// </summary>
    public class NotifSchedulerService : INotifScheduler
    {
        readonly string file;

        public NotifSchedulerService(string stateDir)
        {
            file = Path.Combine(stateDir, "reminders.json");
            Reminders = StandIn.Load<Dictionary<string, string>>(file);
        }

        /// <summary>
        /// Goal id to the reminder's description.
        /// </summary>
        public Dictionary<string, string> Reminders { get; }

        public void SetGoalReminder(Goal goal)
        {
            Reminders[goal.Id] = $"{goal.Title}: {goal.RecurType} at {goal.RemindTime:hh\\:mm}";
            StandIn.Save(file, Reminders);
            Console.WriteLine($"Phone sets a reminder: {Reminders[goal.Id]}");
        }

        public void CancelGoalReminder(Goal goal)
        {
            if (Reminders.Remove(goal.Id))
                StandIn.Save(file, Reminders);
        }
    }

    /// <summary>
    /// Stands in for the platform's image resizing: gives the file's bytes as they are.
    /// </summary>
    public class ImageHelperService : IImageHelper
    {
        public Task<byte[]> ImageDataFromVideoAsync(string videoPath, float largestSide) => File.ReadAllBytesAsync(videoPath);

        public Task<byte[]> ResizedImageFromFileAsync(string imagePath, float largestSide) => File.ReadAllBytesAsync(imagePath);
    }

    /// <summary>
    /// Stands in for the address book: the contacts in contacts.json in the data folder.
    /// </summary>
    public class ContactsService : IContacts
    {
        readonly string file;

        public ContactsService(string dataDir)
        {
            file = Path.Combine(dataDir, "contacts.json");
        }

        public Task<IEnumerable<Contact>> GetContactListAsync(Func<Contact, bool> filter = null)
        {
            var contacts = File.Exists(file) ? JsonConvert.DeserializeObject<List<Contact>>(File.ReadAllText(file)) : new List<Contact>();
            return Task.FromResult(filter == null ? contacts : contacts.Where(filter));
        }
    }

    /// <summary>
    /// Stands in for the vibration motor: prints each buzz.
    /// </summary>
    public class HapticFeedbackService : IHapticFeedback
    {
        public void Impact(HapticImpactType type) => Console.WriteLine($"Phone buzzes ({type} impact)");
        public void Notification(HapticNotificationType type) => Console.WriteLine($"Phone buzzes ({type})");
        public void Selection() => Console.WriteLine("Phone buzzes (selection)");
    }

    /// <summary>
    /// Stands in for the app's bundled asset folder (default.css, default.js), which web views load relative to.
    /// </summary>
    public class BaseUrlService : IBaseUrl
    {
        public string Get() => new Uri(Path.Combine(AppContext.BaseDirectory, "Assets") + Path.DirectorySeparatorChar).AbsoluteUri;
    }
}
