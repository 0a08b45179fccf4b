/*
 * These tests exercise shared views and popups through the same text-driven phone: the pray-now
 * flow, the intention editor, menus, theme choice, the parish picker, rosary presence, the
 * Bible/Catechism reference editor, the in-app browser and photo picking. Most tests act only
 * through `Run` and then read the store, the app's resources or the printed output. Two tests
 * reach below the screen text. The theme test restarts the phone on the same state directory to
 * show the choice persists. The browser test drives the `WebView` controller by hand to simulate
 * the renderer's navigation events.
 */
using System.IO;
using System.Linq;
using IFirestore = Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore;
using Obvodor.Host.Firebase;
using Obvodor.Injections;
using Obvodor.Themes;
using Obvodor.Views.Components;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Components
{
    /// <summary>
    /// The app's shared views and popups, reached from the home tabs as Anna would reach them.
    /// </summary>
    [Collection("Phone")]
    public class ComponentsTests
    {
        /// <summary>
        /// This reads the signed-in user's id from the app state, so it is only valid while a phone
        /// is running.
        /// </summary>
        static string Uid => App.State.AuthUser.Id;

        /// <summary>
        /// This expects the Pray tab to be open already. The add button has an empty label, hence
        /// "tap []". Saving must return to the list, which shows the author's name.
        /// </summary>
        static void AddIntention(AtHome home, string request)
        {
            home.Phone.Run("tap []");
            home.Phone.Run("type Enter your intention = " + request);
            Assert.Contains("- Anna Novak", home.Phone.Run("tap Save"));
        }

        /// <summary>
        /// Starting prayer on the first intention and going forward moves to the next one. Stopping
        /// ends the session and returns to the feed. Each intention prayed for gets one plog.
        /// </summary>
        [Fact]
        public void PrayingThroughMyIntentionsLogsThePrayerForEach()
        {
            using var home = new AtHome();
            home.Phone.Run("tab Pray");
            AddIntention(home, "For my mother");
            AddIntention(home, "For peace");

            var screen = home.Phone.Run("tap For my mother");
            Assert.Contains("(PrayNowPage)", screen);
            Assert.Contains("{Stop}", home.Phone.Run("tap Start Praying"));
            screen = home.Phone.Run("tap Forward");
            Assert.Contains("For peace", screen);
            Assert.DoesNotContain("For my mother", screen);
            // A second on this one too, on the phone's clock.
            System.Threading.Thread.Sleep(1000);
            home.Phone.Run("screen");
            Assert.Contains("(PrayerFeedPage)", home.Phone.Run("tap Stop"));

            // Keys look like "intentions/<id>", so index 1 of the split is the document id.
            var intentions = Store.List("intentions").ToDictionary(i => (string)i.Value["request"], i => i.Key.Split('/')[1]);
            var plogs = Store.List("plogs").Select(p => p.Value).ToList();
            // The ids are compared as sorted lists, so the order in which the plogs were written
            // does not matter.
            Assert.Equal(new[] { intentions["For my mother"], intentions["For peace"] }.OrderBy(i => i), plogs.Select(p => (string)p["intentionId"]).OrderBy(i => i));
            // The one-second sleep ensures each logged duration is at least 1. Every plog must
            // belong to the signed-in user.
            Assert.All(plogs, p => Assert.True((double)p["duration"] >= 1 && (string)p["userId"] == Uid));
        }

        [Fact]
        public void AnIntentionIsEditedAndDeletedFromThePrayNowPage()
        {
            using var home = new AtHome();
            home.Phone.Run("tab Pray");
            AddIntention(home, "For my mother");
            home.Phone.Run("tap For my mother");

            // The editor opens with the current text filled in, and saving it updates the same
            // stored intention in place rather than adding a second one.
            Assert.Contains("<Enter your intention = For my mother>", home.Phone.Run("tap Edit"));
            home.Phone.Run("type Enter your intention = For my mother's health");
            var screen = home.Phone.Run("tap Save");
            Assert.Contains("(PrayNowPage)", screen);
            Assert.Contains("For my mother's health", screen);
            Assert.Equal("For my mother's health", (string)Store.List("intentions").Single().Value["request"]);

            // Trash first asks for confirmation. Cancel leaves the intention and stays on the
            // page, while Remove deletes it and returns to the feed.
            Assert.Contains("-- alert:", home.Phone.Run("tap Trash"));
            Assert.Contains("(PrayNowPage)", home.Phone.Run("answer Cancel"));
            home.Phone.Run("tap Trash");
            screen = home.Phone.Run("answer Remove");
            Assert.Contains("(PrayerFeedPage)", screen);
            Assert.DoesNotContain("For my mother", screen);
            Assert.Empty(Store.List("intentions"));
        }

        /// <summary>
        /// Choosing an item closes the menu popup, so its other options, such as "Enter invite
        /// code", are gone from the next screen.
        /// </summary>
        [Fact]
        public void AMenuClosesAndRunsTheChosenItem()
        {
            using var home = new AtHome();
            home.Phone.Run("tap Comment");
            var screen = home.Phone.Run("tap Settings");
            Assert.Contains("(MenuPopup)", screen);
            Assert.Contains("Enter invite code", screen);

            screen = home.Phone.Run("tap Invite a friend");
            Assert.Contains("(AppInvitePage)", screen);
            Assert.DoesNotContain("Enter invite code", screen);
        }

        [Fact]
        public void TheChosenThemeIsKeptUntilTheDeviceThemeIsFollowedAgain()
        {
            using var home = new AtHome();
            var app = (App)home.Phone.App;
            home.Phone.Run("tap UserCircle");
            // The Dark and Light options appear only once following the device theme is turned
            // off.
            Assert.DoesNotContain("[Dark]", home.Phone.Screen());
            Assert.Contains("[Dark]", home.Phone.Run("toggle Set theme automatically"));
            home.Phone.Run("tap Dark");
            Assert.Equal(AppTheme.Dark, app.CurrentTheme);
            // Choosing Dark swaps the merged resource dictionaries, so only the dark one is
            // present.
            Assert.Contains(app.Resources.MergedDictionaries, d => d is DarkTheme);
            Assert.DoesNotContain(app.Resources.MergedDictionaries, d => d is LightTheme);

            // The phone itself is light: the app starts dark all the same.
            home.Phone.Stop();
            // Restarting on the same state directory keeps the saved choice, so the app starts
            // dark even though the phone is light.
            var phone = Obvodor.Host.Phone.Start(stateDir: home.State);
            app = (App)phone.App;
            Assert.Equal(AppTheme.Dark, app.CurrentTheme);

            phone.Run("tap UserCircle");
            phone.Run("toggle Set theme automatically");
            // Following the device again switches back to the phone's light theme and its
            // dictionary.
            Assert.Equal(AppTheme.Light, app.CurrentTheme);
            Assert.Contains(app.Resources.MergedDictionaries, d => d is LightTheme);
            phone.Stop();
        }

        [Fact]
        public void TheParishPickerTakesAMissingParishOrNone()
        {
            using var home = new AtHome();
            home.Phone.Run("tap UserCircle");
            home.Phone.Run("tap Springfield");
            // The city search may raise an alert before suggestions appear. It is dismissed only
            // when it shows.
            if (home.Phone.Run("type Enter your city = Peo").Contains("-- alert:"))
                home.Phone.Run("answer OK");
            var screen = home.Phone.Run("tap Peoria");
            Assert.Contains("No parishes found near this city.", screen);
            // A city with no parishes offers to add one, and the parish entered is then shown on
            // the profile.
            Assert.Contains("(ParishMissingPage)", home.Phone.Run("tap Add My Parish"));
            home.Phone.Run("type Parish Name = St. Joseph Mission");
            home.Phone.Run("type Parish Address = 12 Oak St, Peoria, IL");
            screen = home.Phone.Run("tap Done");
            Assert.Contains("(ProfilePage)", screen);
            Assert.Contains("St. Joseph Mission", screen);

            Assert.Contains("[No parish selected]", home.Phone.Run("tap Peoria"));
            // Too short a name has no city to search, not the last one's.
            Assert.Contains("Please choose your city.", home.Phone.Run("type Enter your city = Ch"));
            home.Phone.Run("answer OK");
            screen = home.Phone.Run("tap No parish selected");
            Assert.Contains("I don't have a parish", screen);
            Assert.DoesNotContain("St. Joseph Mission", screen);
        }

        [Fact]
        public void ThePrayersOfTheRosaryShowWhoIsHere()
        {
            using var home = new AtHome();
            // Presence is a counter document per user under the rosary page's counters.
            var here = "counters/obvodor-views-rosary-rosarypage/users/" + Uid;
            var screen = home.Phone.Run("open https://obvodor.example/rosary/joyful");
            Assert.Contains("(RosaryPage)", screen);
            Assert.Contains("1 here now", screen);
            // Opening the page writes the user's presence document, so the count reads 1, and
            // leaving the page deletes it.
            Assert.NotNull(Store.Get(here));

            home.Phone.Run("answer OK");
            Assert.Contains("(HomePage)", home.Phone.Run("back"));
            Assert.Null(Store.Get(here));
        }

        [Fact]
        public void TheAnnouncementCardOpensItsLink()
        {
            using var home = new AtHome();
            Assert.Contains("Read today's Mass readings", home.Phone.Screen());
            // The announcement card's link opens in the in-app Bible page.
            Assert.Contains("(WebBiblePage)", home.Phone.Run("tap Read today's Mass readings"));
        }

        [Fact]
        public void TheEditorSuggestsChaptersVersesAndCatechismParagraphs()
        {
            using var home = new AtHome();
            home.Phone.Run("tap New goal");
            var screen = home.Phone.Run("type 2 = Read John");
            // Typing a book name suggests its chapters. Picking one appends it to the text and
            // moves on to verses.
            Assert.Contains("Chapter\n- 1\n", screen);
            screen = home.Phone.Run("tap 1");
            Assert.Contains("< = Read John 1>", screen);
            Assert.Contains("Verse\n- 1\n", screen);
            screen = home.Phone.Run("tap 5");
            Assert.Contains("< = Read John 1:5>", screen);
            // After verse 5 is picked, end-verse suggestions start at the next verse, 6.
            Assert.Contains("End Verse\n- 6\n", screen);

            screen = home.Phone.Run("type 2 = See ccc");
            Assert.Contains("Paragraph\n- 1\n", screen);
            // "ccc" switches to catechism paragraphs, numbered 1 through 2865.
            Assert.Contains("- 2865\n", screen);
            Assert.Contains("< = See ccc 1822>", home.Phone.Run("tap 1822"));
        }

        [Fact]
        public void TheInAppBrowserSendsLaterLinksOfItsSiteToThePhonesBrowser()
        {
            using var home = new AtHome();
            home.Phone.Run("tap UserCircle");
            home.Phone.Run("pick 1 = Spanish");
            home.Phone.Run("tap Save");
            var page = "http://www.intratext.com/IXT/ESL0022/_P1.HTM";
            // In Spanish, a catechism link opens the external Spanish catechism site in the in-app
            // browser.
            Assert.Contains($"(web {page})", home.Phone.Run("open https://obvodor.example/catechism/1"));

            // The renderer's part: the page loads, then a link in it is tapped.
            WebNavigatingEventArgs first = null, link = null;
            // The output printed while the events run is captured, so the handoff to the phone's
            // browser can be checked.
            var printed = Framework.FrameworkTests.Printed(() => home.Phone.Do(() =>
            {
                var web = ((WebViewPage)App.CurrentPage).WebView;
                var controller = (IWebViewController)web;
                controller.SendNavigating(first = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, page));
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, page, WebNavigationResult.Success));
                controller.SendNavigating(link = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, "http://www.intratext.com/IXT/ESL0022/_P2.HTM"));
            }));
            // The first navigation to the page itself is allowed. A later link on the same site,
            // sent after the page has loaded, is cancelled and opened in the phone's browser
            // instead.
            Assert.False(first.Cancel);
            Assert.True(link.Cancel);
            Assert.Contains("Browser opens http://www.intratext.com/IXT/ESL0022/_P2.HTM", printed);
        }

        [Fact]
        public void APickedPhotoIsStoredWithItsThumbnail()
        {
            using var home = new AtHome();
            var photo = Path.Combine(home.State, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            home.Phone.Run("tap UserCircle");
            Assert.Contains("-- choose: Select Photo --", home.Phone.Run("tap Replace Image"));
            // Cancelling the photo chooser leaves no sheet or alert on screen.
            Assert.DoesNotContain("-- ", home.Phone.Run("answer Cancel"));

            home.Phone.Run("tap Replace Image");
            home.Phone.Run("answer Choose from Gallery");
            Assert.Contains($"(image {photo})", home.Phone.Run("answer " + photo));
            home.Phone.Run("tap Save");

            // Saving uploads both the image and a thumbnail into the local storage folder for this
            // user.
            var stored = Path.Combine(home.State, "storage", "users", Uid);
            Assert.True(File.Exists(Path.Combine(stored, "image")) && File.Exists(Path.Combine(stored, "thumb")));
            var user = Store.Get("users/" + Uid);
            // The stored URLs contain the storage path with each '/' encoded as %2F.
            Assert.Contains($"users%2F{Uid}%2Fimage", (string)user["image"]);
            Assert.Contains($"users%2F{Uid}%2Fthumb", (string)user["thumbnail"]);
        }
    }
}
