/*
 * The application root for Xamarin.Forms. It creates the shared state and the auth manager, then
 * swaps MainPage between a loading page, onboarding pages (name, then parish), the intro page and
 * the tabbed home as auth events arrive. Deep links and notification taps wait until auth state is
 * known and the tabbed home is in place, then push pages onto whatever CurrentPage resolves to.
 * Static members expose the single App instance, its state, lazily built databases and the
 * effective culture. Lifecycle hooks start App Center and the auth listener, refresh the theme and
 * check for a new version.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Database;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Themes;
using Obvodor.Views;
using Obvodor.ViewModels.AppState;
using Mivitor.Xampfire;
using Obvodor.Views.Lentfit;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Resources;
using Plugin.Multilingual;
using System.Collections.Generic;
using Obvodor.Framework;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Obvodor.Injections;
using AppCenter = Microsoft.AppCenter.AppCenter;
using Obvodor.Views.Components;
using Obvodor.Views.OnBoarding;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Themes;

namespace Obvodor
{
    public partial class App : Application
    {
        public static string AppName { get { return "obvodor"; } }
        public static string DeepLinkUrl { get { return Device.RuntimePlatform == "iOS" ? "obvodor://obvodor.example/app" : "https://obvodor.example/app"; } }
        /// <summary>
        /// A non-blank profile language takes priority. Otherwise the plugin's current culture is
        /// used, so the UI culture follows the signed-in user's choice once a profile is loaded.
        /// </summary>
        public static System.Globalization.CultureInfo CurrentCulture { get
            {
                if (!string.IsNullOrWhiteSpace(State?.AuthUser?.Profile?.ApplicationLanguage))
                    return System.Globalization.CultureInfo.GetCultureInfo(State.AuthUser.Profile.ApplicationLanguage);

                return CrossMultilingual.Current.CurrentCultureInfo;
            }
        }
        public static string CurrentLanguage { get
            {
                // Only a null profile language falls back to the culture's two-letter name. An
                // empty or blank stored value is returned as it is, unlike CurrentCulture, which
                // treats blank as absent.
                return State?.AuthUser?.Profile?.ApplicationLanguage ?? CurrentCulture.TwoLetterISOLanguageName;
            }
        }
        public static App Instance { get { return (App)Current; } }
        public static AppStateViewModel State { get { return Instance.AppState; } }
        /// <summary>
        /// This is true only after GoToHomepage has installed a NavigationPage rooted at the stored
        /// RootTabPage. The deep-link and notification handlers poll it before navigating, and
        /// logout sets it back to false by clearing RootTabPage.
        /// </summary>
        public static bool IsAuthedAndReady { get { return Instance.MainPage is NavigationPage navPage && navPage.RootPage == Instance.RootTabPage && Instance.RootTabPage != null; } }
        public bool IsBackgrounded { get; set; }
        public bool UpdateNoticeSeen { get; set; } = false;
        /// <summary>
        /// Replaces the whole state object, so State returns the new instance from then on.
        /// Anything still holding the previous instance keeps the old data.
        /// </summary>
        public void ResetState()
        {
            AppState = new AppStateViewModel();
        }

        public AppTheme CurrentTheme { get; private set; }
        public TabbedMainPage RootTabPage { get; set; }
        public AuthStateManager AuthManager { get; set; }
        /// <summary>
        /// Created on first access and reused for the rest of the process. The catechism database
        /// below follows the same pattern.
        /// </summary>
        public static BibleDatabase BibleDatabase
        {
            get
            {
                if (bibleDatabase == null)
                {
                    bibleDatabase = new BibleDatabase();
                }
                return bibleDatabase;
            }
        }
        public static CatechismDatabase CatechismDatabase
        {
            get
            {
                if (catechismDatabase == null)
                {
                    catechismDatabase = new CatechismDatabase();
                }
                return catechismDatabase;
            }
        }
        private static BibleDatabase bibleDatabase;
        private static CatechismDatabase catechismDatabase;

        /// <summary>
        /// Resolves the page that navigation calls should target. If the navigation root is showing
        /// the tabbed home, the selected tab wins. Otherwise, a NavigationPage on top of the modal
        /// stack wins, and then the navigation page's own top page. For example, with an onboarding
        /// NavigationPage and a modal NavigationPage open, the modal's current page is returned. A
        /// modal that is not a NavigationPage is skipped.
        /// </summary>
        public static Page CurrentPage { get {
                if (Instance.MainPage is NavigationPage navPage)
                {
                    if (navPage.CurrentPage is TabbedMainPage tabbedPage)
                    {
                        return tabbedPage.CurrentPage;
                    }
                    else
                    {
                        var modalStack = navPage.Navigation.ModalStack;
                        if(modalStack.Count > 0)
                        {
                            if(modalStack[modalStack.Count - 1] is NavigationPage modalNavPage)
                            {
                                return modalNavPage.CurrentPage;
                            }
                        }
                        return navPage.CurrentPage;
                    }
                }
                else if (Instance.MainPage is TabbedPage tabbedPage)
                {
                    return tabbedPage.CurrentPage;
                }

                return Instance.MainPage;
        } }
        /// <summary>
        /// Kept private and reached through the static State property. The constructor sets it
        /// through ResetState before any auth event can read it.
        /// </summary>
        private AppStateViewModel AppState { get; set; }
        public bool IsFullBleedScreen { get; set; } = false;
        /// <summary>
        /// Starts as a light theme instance, but it is not in Resources until SetTheme adds it.
        /// </summary>
        public ResourceDictionary CurrentThemeResource { get; private set; } = new LightTheme();

        /// <summary>
        /// Handlers are attached before OnStart starts the auth listener, so no user event is
        /// missed. The state exists before those events arrive, and the loading page stays up until
        /// OnUserInit or OnUserLogout replaces it.
        /// </summary>
        public App()
        {
            InitializeComponent();
            AppResources.Culture = CrossMultilingual.Current.DeviceCultureInfo;
            AuthManager = new AuthStateManager();
            AuthManager.UserInit += OnUserInit;
            AuthManager.Logout += OnUserLogout;
            ResetState();
            MainPage = new LoadingPage();
            InitPushTopics();
        }

        /// <summary>
        /// Every platform subscribes to the announcements topic. iOS and Android each add their own
        /// platform topic as well.
        /// </summary>
        private void InitPushTopics()
        {
            Framework.Google.Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.ObvodorAnnouncements, true);
            if(Device.RuntimePlatform == "iOS")
                Framework.Google.Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.ObvodorIos, true);
            if (Device.RuntimePlatform == "Android")
                Framework.Google.Firebase.Messaging.SetFcmTopicSubscription(Constants.PushTopics.ObvodorAndroid, true);
        }

        /// <summary>
        /// Async void because it overrides a lifecycle hook. App Center gets per-platform keys
        /// chosen by Environment.IsDev before the auth listener starts. The version check is
        /// awaited last, so it does not hold up auth or theming.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            AppCenter.Start(
                "ios=" + (Environment.IsDev ? "<DEV_IOS_APPCENTER_SECRET>" : "<IOS_APPCENTER_SECRET>") + ";" +
                "android=" + (Environment.IsDev ? "<DEV_ANDROID_APPCENTER_SECRET>" : "<ANDROID_APPCENTER_SECRET>") + ";",
                typeof(Analytics),
                typeof(Crashes)
            );
            AuthManager.StartAuthListener(listenToRelevantUserData: true);
            RefreshTheme();
            await UpdateManager.CheckNewVersionAsync();
        }

        /// <summary>
        /// AuthUser is null-checked because the app can sleep before anyone has signed in.
        /// IsBackgrounded stays true until OnResume clears it.
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            State.AuthUser?.SetCurrentActivity(null);
            IsBackgrounded = true;
        }

        /// <summary>
        /// The theme is refreshed on every resume, so an automatic theme picks up a device theme
        /// change made while the app was in the background.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            RefreshTheme();
            State.Intentions.OnResume();
            IsBackgrounded = false;
            await UpdateManager.CheckNewVersionAsync();
        }

        /// <summary>
        /// Only defers to the base class. Link handling in this class goes through the static
        /// deep-link methods below.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
        }

        /// <summary>
        /// Returns true as soon as the URL is valid, while the real work is queued on the main
        /// thread. That work polls every 25 ms until IsAuthenticated has a value, because null
        /// means auth state is not yet known. A signed-in user then waits for the tabbed home
        /// before the link is handled.
        /// </summary>
        public static bool OnDeepLinkRequestReceived(string url)
        {
            if (DeepLink.IsValid(url))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    while (!Instance.AuthManager.IsAuthenticated.HasValue)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(25));
                    }
                    if (Instance.AuthManager.IsAuthenticated.Value)
                    {
                        while (!IsAuthedAndReady)
                        {
                            await Task.Delay(TimeSpan.FromMilliseconds(25));
                        }
                        // Clears any link stored during a signed-out session, so a link handled
                        // directly does not leave an older one behind.
                        UserPrefs.StickyDeepLink = null;
                        HandleDeepLink(url);
                    }
                    else
                    {
                        // When signed out, the link is only kept if it should be reopened after
                        // sign-in, and parsed now so the inviter it names is on the record that
                        // sign-up creates. Otherwise it is dropped.
                        if (DeepLink.ShouldSurviveLogin(url))
                        {
                            UserPrefs.StickyDeepLink = url;
                            DeepLink.Parse(url);
                        }
                    }
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike external links, this path skips validation and the auth wait. Open popups are
        /// closed first, but PopAllAsync is not awaited, so handling starts while they close.
        /// </summary>
        public static void OnLocalDeepLinkReceived(string url)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAllAsync(true);

                HandleDeepLink(url);
            });
        }

        /// <summary>
        /// Only URLs on the dynamic link domain are resolved to their long form. If resolution
        /// returns a blank result, the original URL is parsed instead. A failed parse pushes
        /// nothing. Popup results go through the popup stack, and other pages are pushed on
        /// CurrentPage's navigation.
        /// </summary>
        private static async void HandleDeepLink(string url)
        {
            Analytics.TrackEvent("deeplink_open", new Dictionary<string, object>() { { "url", url } });
            if (url.Contains(Environment.DynamicLinkDomain))
            {
                var unshortenedUrl = await Framework.Google.Firebase.DynamicLinkResolve(url);
                if (!string.IsNullOrWhiteSpace(unshortenedUrl))
                {
                    url = unshortenedUrl;
                }
            }
            var result = DeepLink.Parse(url);
            if (result.Success)
            {
                if (result.Page is Rg.Plugins.Popup.Pages.PopupPage popup)
                    await PopupNavigation.Instance.PushAsync(popup);
                else
                    await CurrentPage.Navigation.PushAsync(result.Page);
            }
        }

        /// <summary>
        /// Carries only a model id for event handlers.
        /// </summary>
        public class ModelIdArgs : EventArgs
        {
            public string ModelId { get; set; }
        }

        /// <summary>
        /// Carries a typed model instance for event handlers.
        /// </summary>
        public class ModelArgs<T> : EventArgs
        {
            public T Model { get; set; }
        }

        /// <summary>
        /// T is used only for its type name and for the Plog comparison; no value of type T is
        /// read. The method waits in the same way as deep links, and does nothing when signed out.
        /// Each handled tap first pops to the root without animation, so the pushed pages sit
        /// directly above the home.
        /// </summary>
        public async Task OnNotificationReceived<T>(string modelId, BaseModel parent = null)
        {
            while (!AuthManager.IsAuthenticated.HasValue)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(25));
            }
            if (AuthManager.IsAuthenticated.Value)
            {
                while (!IsAuthedAndReady)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(25));
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    Analytics.TrackEvent("notification_open", new Dictionary<string, object>() { { "type", (typeof(T)).Name }, { "modelId", modelId } });
                    await CurrentPage.Navigation.PopToRootAsync(false);

                    switch(typeof(T).Name)
                    {
                        // If the id matches the user's Lentfit goal, the Lentfit page opens. An id
                        // starting with "journeys" is treated as a journey, with its id taken
                        // after the last underscore: "journeys_abc" opens the journey "abc".
                        // Anything else opens the goal viewer.
                        case "Goal": if(State.AuthUser.Preferences?.Lentfit?.GoalId == modelId)
                                await CurrentPage.Navigation.PushAsync(new LentfitPage(), false);
                            else if (modelId.StartsWith("journeys"))
                                await CurrentPage.Navigation.PushAsync(new Views.Groups.GroupProfilePage<Models.Groups.Journey>(modelId.Substring(modelId.LastIndexOf('_') + 1)), false);
                            else
                                await CurrentPage.Navigation.PushAsync(new Views.Goals.GoalViewPage(modelId), false);
                            break;
                        case "Chat": {
                                // If that chat is already the current page, nothing is pushed,
                                // which avoids a duplicate chat on the stack.
                                if (CurrentPage is Views.Chats.ChatPage chat && chat.ThisChat.Id == modelId)
                                    break; 
                                await CurrentPage.Navigation.PushAsync(new Views.Chats.ChatPage(modelId), false);
                            }
                            break;
                        case "Post": {
                                // The parent is expected to be a group. If it is not, group is
                                // null and is still passed to the pages. The special id
                                // "community" opens the group's community chat instead of a single
                                // post.
                                var group = parent as Models.Groups.Group;
                                await CurrentPage.Navigation.PushAsync(new Views.Groups.GroupProfilePage<Models.Groups.Group>(group), false);
                                if(modelId == "community")
                                    await CurrentPage.Navigation.PushAsync(new Views.Groups.CommunityChatPage(group), false);
                                else
                                    await CurrentPage.Navigation.PushAsync(new Views.Groups.PostViewer(group, modelId), false);
                        }
                            break;
                        case "Plog":
                        case "Reaction":
                            // Here modelId is a slash-separated document path and needs at least
                            // four segments. For "chats/c1/messages/m1", segment 1 is the chat and
                            // segment 3 is the message. Any other first segment, or a shorter
                            // path, opens nothing beyond the root.
                            var modelIdSplit = modelId.Split('/');
                            if(modelIdSplit.Length >= 4)
                            {
                                switch (modelIdSplit[0])
                                {
                                    case "chats": {
                                            if (modelIdSplit[2] != "messages")
                                                break;
                                            var docRef = new Message() { Id = modelIdSplit[3], DocRefPath = modelId };
                                            Page activityPage;
                                            if (typeof(T) == typeof(Plog))
                                                activityPage = new Views.Chats.PrayerActivityPage(docRef, true);
                                            else
                                                activityPage = new Views.Chats.ReactionActivityPage(docRef, true);

                                            await CurrentPage.Navigation.PushAsync(activityPage);

                                            // The activity page is pushed first, then the chat is
                                            // inserted beneath it, so Back from the activity lands
                                            // in that chat.
                                            CurrentPage.Navigation.InsertPageBefore(new Views.Chats.ChatPage(modelIdSplit[1]), activityPage);
                                        }
                                        break;
                                    case "groups":
                                    case "journeys":
                                        var groupId = modelIdSplit[1];
                                        string commentId = null;
                                        Page groupSubPage = null;
                                        // "groups/g1/messages/m1" opens the community chat with
                                        // comment m1. "groups/g1/posts/p1/messages/m1" has six
                                        // segments, so it passes the length check and opens post
                                        // p1 with comment m1. Other shapes leave groupSubPage null
                                        // and nothing is pushed.
                                        if (modelIdSplit[2] == "messages")
                                        {
                                            commentId = modelIdSplit[3];
                                            groupSubPage = new Views.Groups.CommunityChatPage(groupId);
                                        }
                                        else if(modelIdSplit.Length > 5 && modelIdSplit[2] == "posts" && modelIdSplit[4] == "messages")
                                        {
                                            commentId = modelIdSplit[5];
                                            groupSubPage = new Views.Groups.PostViewer(modelIdSplit[0], groupId, modelIdSplit[3]);
                                        }

                                        if (groupSubPage != null)
                                        {
                                            var docRef = new Message() { Id = commentId, DocRefPath = modelId };
                                            Page activityPage;
                                            if (typeof(T) == typeof(Plog))
                                                activityPage = new Views.Chats.PrayerActivityPage(docRef, true);
                                            else
                                                activityPage = new Views.Chats.ReactionActivityPage(docRef, true);

                                            await CurrentPage.Navigation.PushAsync(activityPage);

                                            // Building the stack beneath the activity page gives a
                                            // Back order of activity, then sub page, then group or
                                            // journey profile.
                                            CurrentPage.Navigation.InsertPageBefore(groupSubPage, activityPage);
                                            Page groupProfilePage;
                                            if (modelIdSplit[0] == "journeys")
                                            {
                                                groupProfilePage = new Views.Groups.GroupProfilePage<Models.Groups.Journey>(groupId);
                                            }
                                            else
                                            {
                                                groupProfilePage = new Views.Groups.GroupProfilePage<Models.Groups.Group>(groupId);
                                            }

                                            CurrentPage.Navigation.InsertPageBefore(groupProfilePage, groupSubPage);
                                        }

                                        break;
                                }
                            }
                            break;
                        default:
                        {
                        }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Each check may replace MainPage with an onboarding page and stop here; that page's
        /// completion handler continues the flow instead. If the loading page is still animating,
        /// the method polls until it finishes before showing the home.
        /// </summary>
        private async void OnUserInit(object sender, UserArgs args)
        {
            if (!CheckUserNameSet()) return;
            if (!CheckLocationSet()) return;

            var currentPage = CurrentPage;
            if(currentPage is LoadingPage loadingPage)
            {
                while(!loadingPage.AnimationFinished)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(25));
                }
            }
            GoToHomepage();
        }

        /// <summary>
        /// If the intro page is already showing, no second copy is built, so its Completed handler
        /// is not attached twice.
        /// </summary>
        private bool CheckUserNameSet()
        {
            if (!State.AuthUser.HasNameSet)
            {
                if (!(CurrentPage is UserInfoIntroPage))
                {
                    var page = new UserInfoIntroPage();
                    page.Completed += OnUserNameSet;
                    MainPage = new NavigationPage(page);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// After the name is set, the location check still applies before the completion page is
        /// shown.
        /// </summary>
        private void OnUserNameSet(object sender, EventArgs e)
        {
            if (!CheckLocationSet()) return;
            MainPage = new CompletePage();
        }

        private bool CheckLocationSet()
        {
            if (!State.AuthUser.HasLocationSet)
            {
                if (!(CurrentPage is ParishPickerPage))
                {
                    var page = new ParishPickerPage()
                    {
                        Title = i18n.Obvodor,
                    };
                    page.HomeSelected += OnParishSelected;
                    MainPage = new NavigationPage(page);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The selection is saved to the profile before the completion page appears.
        /// </summary>
        private async void OnParishSelected(object sender, HomeSelectedEventArgs e)
        {
            await State.AuthUser.UpdateInitialProfile(e);
            MainPage = new CompletePage();
        }

        /// <summary>
        /// The intro page is installed only if it is not already at the root. Clearing RootTabPage
        /// makes IsAuthedAndReady false and lets the next GoToHomepage build a fresh home.
        /// </summary>
        private void OnUserLogout(object sender, EventArgs e)
        {
            if (!(MainPage is NavigationPage navPage && navPage.Navigation.NavigationStack[0] is IntroPage))
            {
                MainPage = new NavigationPage(new IntroPage());
                RootTabPage = null;
            }
        }

        /// <summary>
        /// Without force this does nothing while a home already exists, so repeated auth events do
        /// not rebuild the tabs.
        /// </summary>
        public void GoToHomepage(bool force = false)
        {
            if (RootTabPage == null || force)
            {
                RootTabPage = new TabbedMainPage();
                var navPage = new NavigationPage(RootTabPage);
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetPrefersLargeTitles(navPage.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                MainPage = navPage;
            }
        }

        /// <summary>
        /// Checks only when the home is ready and no modal is open, so the cache modal never stacks
        /// on another modal. Returns true only when it pushed that modal.
        /// </summary>
        public async Task<bool> BibleNeeded()
        {
            var needed = IsAuthedAndReady && CurrentPage.Navigation.ModalStack.Count == 0;
            if (needed)
                needed = !await VerifyCacheModal.IsValid();
            if(needed)
                await CurrentPage.Navigation.PushModalAsync(new VerifyCacheModal());
            return needed;
        }
        
        /// <summary>
        /// In manual mode only the stored names "Light" and "Dark" apply a theme; any other value
        /// leaves the theme unchanged. In automatic mode the device theme is applied on the main
        /// thread.
        /// </summary>
        public void RefreshTheme()
        {
            if (!UserPrefs.SelectThemeAutomatically)
            {
                switch (UserPrefs.SelectedTheme)
                {
                    case "Light":
                        SetTheme(AppTheme.Light);
                        return;
                    case "Dark":
                        SetTheme(AppTheme.Dark);
                        return;
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => SetTheme(Environment.CurrentDeviceTheme));
            }
        }

        /// <summary>
        /// Removes the first merged dictionary whose type namespace or source path contains
        /// "Theme". Stopping after that one removal also ends the enumeration of the collection
        /// just changed. The chosen name is saved, and it matches the "Light" and "Dark" cases that
        /// RefreshTheme reads back.
        /// </summary>
        public void SetTheme(AppTheme theme)
        {
            if (theme == CurrentTheme)
                return;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unload Current Theme
                var resources = Resources.MergedDictionaries;
                foreach (var resource in resources)
                {
                    if (resource.GetType().Namespace.Contains("Theme") || (resource.Source != null && resource.Source.OriginalString.Contains("Theme")))
                    {
                        resources.Remove(resource);
                        break;
                    }
                }

                // Load new theme
                if (theme == AppTheme.Dark)
                {
                    CurrentThemeResource = new DarkTheme();
                }
                else
                {
                    CurrentThemeResource = new LightTheme();
                }

                resources.Add(CurrentThemeResource);

                UserPrefs.SelectedTheme = theme.ToString();
                CurrentTheme = theme;
            });
        }
    }
}
