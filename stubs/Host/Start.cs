// Stand-in for the app's platform head (the Android MainActivity): points the device's folders at the state
// folder, registers the platform services and Google's services for the app, and starts Obvodor's App.
using System;
using System.Globalization;
using System.IO;
using Mivitor.Xampfire.Injections.Firebase;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Mivitor.Xampfire.Injections.Firebase.Storage;
using Obvodor.Host.Firebase;
using Obvodor.Host.Services;
using Obvodor.Injections;
using Plugin.ContactService;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Host
{
    public partial class Phone
    {
        /// <summary>
        /// The seed data shipped beside the host (stubs/Host/data).
        /// </summary>
        public static string DefaultDataDir => Path.Combine(AppContext.BaseDirectory, "data");

        public static string DefaultStateDir => Path.Combine(Path.GetTempPath(), "obvodor-phone");

        /// <summary>
        /// Starts Obvodor on the phone: dataDir holds the seed the backend starts from, stateDir what the phone and
        /// the backend keep between runs; location is where the phone is (none: unknown).
        /// </summary>
        public static Phone Start(string dataDir = null, string stateDir = null, bool darkTheme = false, Location location = null)
        {
            dataDir = Path.GetFullPath(dataDir ?? DefaultDataDir);
            stateDir = Path.GetFullPath(stateDir ?? DefaultStateDir);
            var files = Path.Combine(stateDir, "files");
            Directory.CreateDirectory(files);
            // The app's own files (its SQLite databases) go to LocalApplicationData.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", files);
            Preferences.FilePath = Path.Combine(stateDir, "preferences.json");
            CrossContactService.ContactsFile = Path.Combine(dataDir, "contacts.json");
            Geolocation.DeviceLocation = location;
            var culture = CultureInfo.GetCultureInfo("en-US");
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CrossMultilingual.Current.DeviceCultureInfo = culture;

            StandIn.Dispatch = action => Device.BeginInvokeOnMainThread(action);
            var auth = new Auth(stateDir);
            auth.LoadSeed(dataDir);
            var firestore = new Firestore(stateDir);
            firestore.LoadSeed(dataDir);
            DependencyService.RegisterSingleton<IAuth>(auth);
            DependencyService.RegisterSingleton<IFirestore>(firestore);
            var storage = new Storage(stateDir, dataDir) { LocalDataDir = files };
            var dynamicLinks = new DynamicLinks(stateDir);
            Backend.LocalBackend.Start(dataDir, stateDir, firestore, storage, dynamicLinks);
            DependencyService.RegisterSingleton<IStorage>(storage);
            DependencyService.RegisterSingleton<IDynamicLinks>(dynamicLinks);
            DependencyService.RegisterSingleton<IMessaging>(new Messaging(stateDir));
            DependencyService.RegisterSingleton<IInstanceId>(new InstanceId(stateDir));
            DependencyService.RegisterSingleton<IAnalytics>(new Analytics());
            DependencyService.RegisterSingleton<IEnvironment>(new EnvironmentService(darkTheme));
            DependencyService.RegisterSingleton<IUserPrefs>(new UserPrefsService(stateDir));
            DependencyService.RegisterSingleton<INotifScheduler>(new NotifSchedulerService(stateDir));
            DependencyService.RegisterSingleton<IImageHelper>(new ImageHelperService());
            DependencyService.RegisterSingleton<IContacts>(new ContactsService(dataDir));
            DependencyService.RegisterSingleton<IHapticFeedback>(new HapticFeedbackService());
            DependencyService.RegisterSingleton<IBaseUrl>(new BaseUrlService());

            // The app keeps its databases open in statics, and this process runs phone after phone: each phone starts
            // with them closed, as a new app process does, so it reads its own files.
            Obvodor.App.BibleDatabase.CloseAsync().Wait();
            Obvodor.App.CatechismDatabase.CloseAsync().Wait();
            var phone = Start(() => new Obvodor.App(), darkTheme);
            phone.Auth = auth;
            return phone;
        }
    }
}
