/*
 * Exercises behaviour that spans the whole app: deep links, notification taps, signing out and in,
 * sleep and resume, version checks and live counters. Printed swaps Console.Out so a test can
 * capture what the harness prints for actions handed to the phone. SignOut leaves a test on the
 * intro page. Tests change backend documents through Store and then run "resume" or "screen", so
 * the app reads the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivitor.Xampfire.Injections.Firebase;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using IFirestore = Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Framework
{
    /// <summary>
    /// What the app does as a whole: links and notifications handed over by the phone, signing out and in, the
    /// app going to sleep and coming back, and what the backend tells every screen.
    /// </summary>
    [Collection("Phone")]
    public class FrameworkTests
    {
        /// <summary>
        /// The signed-in user's id from app state; tests that sign out read it first, because they
        /// still need it afterwards.
        /// </summary>
        static string Uid => App.State.AuthUser.Id;

        /// <summary>
        /// What the phone printed (the browser, dialler and store it opened) while the commands ran.
        /// </summary>
        internal static string Printed(Action run)
        {
            // The previous writer is kept so the finally block can restore it even when run
            // throws.
            var old = Console.Out;
            var printed = new StringWriter();
            // Synchronized wraps the writer so that writes coming from other threads while run
            // executes do not interleave.
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(old);
            }
            // The text is read after the old writer is restored, so it holds only what was printed
            // during run.
            return printed.ToString();
        }

        static void SignOut(AtHome home)
        {
            home.Phone.Run("tap UserCircle");
            Assert.Contains("(IntroPage)", home.Phone.Run("tap Log Out"));
        }

        [Fact]
        public void LinksOpenTheirPageInTheAppAndOthersGoToThePhone()
        {
            using var home = new AtHome();
            // A link with a path the app knows opens the matching page inside the app.
            Assert.Contains("(RosaryHomePage)", home.Phone.Run("open https://obvodor.example/rosary"));
            home.Phone.Run("back");
            // This page opens with an alert, which is answered before going back.
            Assert.Contains("(web) Live from St. Brendan", home.Phone.Run("open https://obvodor.example/rosary/live"));
            home.Phone.Run("answer OK");
            home.Phone.Run("back");

            // Links the app does not take over are printed by the harness as phone actions, and
            // Printed captures them here.
            var printed = Printed(() =>
            {
                home.Phone.Run("open tel://2175550111");
                home.Phone.Run("open https://example.org/news");
                home.Phone.Run("open https://obvodor.example/nowhere");
                home.Phone.Run("open https://obvodor.example/invite/app/maria-lopez");
            });
            Assert.Contains("Phone dials 2175550111", printed);
            Assert.Contains("Browser opens https://example.org/news", printed);
            Assert.Contains("Browser opens https://obvodor.example/nowhere", printed);
            // An app invite records who invited and stays in the app.
            Assert.DoesNotContain("Browser opens https://obvodor.example/invite", printed);
            // The last segment of the invite path is kept in user prefs as the id of whoever sent
            // the invite.
            Assert.Equal("maria-lopez", global::Obvodor.Framework.UserPrefs.InvitedById);
            Assert.Contains("(HomePage)", home.Phone.Screen());
            // Text with no scheme is refused with a message and is not opened.
            Assert.StartsWith("The app does not take this link.", home.Phone.Run("open obvodor.example/rosary"));

            // A short link is resolved to the invite it stands for, on either name of the app's host.
            var links = DependencyService.Get<IDynamicLinks>();
            // Create returns a task, and Result waits for the short link before it is opened.
            var shortLink = links.Create(new DynamicLinkParameters("https://obvodor.example/invite/group/claim1/user7", global::Obvodor.Environment.DynamicLinkDomain), true).Result;
            Assert.Contains("(ClaimLinkPopup)", home.Phone.Run("open " + shortLink));
        }

        [Fact]
        public void SigningOutShowsTheIntroAndStopsTheGroupsPushes()
        {
            using var home = new AtHome();
            var uid = Uid;
            var messaging = (Messaging)DependencyService.Get<IMessaging>();
            // While the user is signed in, the topic for the parish's posts is subscribed.
            Assert.Contains("groups_st-brendan_posts", messaging.Topics);

            SignOut(home);
            // After sign-out only the two app-wide topics remain, in this order.
            Assert.Equal(new[] { "groups_obvodor_posts", "obvodor_android" }, messaging.Topics);
            var tokens = (Newtonsoft.Json.Linq.JObject)Store.Get("users/" + uid)["fcmTokens"];
            Assert.NotEmpty(tokens.Properties());
            // NotEmpty comes first so that All has tokens to check; every stored token stays in
            // the document but is set to false.
            Assert.All(tokens.Properties(), t => Assert.False((bool)t.Value));
        }

        [Fact]
        public void AnInviteLinkOpenedWhileSignedOutOpensAfterSigningIn()
        {
            using var home = new AtHome();
            SignOut(home);
            // A link opened while signed out is held until sign-in completes.
            home.Phone.Run("open https://obvodor.example/invite/group/claim1/user7");
            // Only an invite waits for the sign-in; another link is dropped.
            Assert.Contains("(IntroPage)", home.Phone.Run("open https://obvodor.example/rosary"));

            home.Phone.Run("tap Get Started");
            home.Phone.Run("tap Continue with Email");
            home.Phone.Run("type Email = anna@example.org");
            // Typing the password completes sign-in, and the held invite opens right away.
            Assert.Contains("(ClaimLinkPopup)", home.Phone.Run("type Password = secret123"));
            Assert.Contains("groups_st-brendan_posts", ((Messaging)DependencyService.Get<IMessaging>()).Topics);
            Assert.Contains("(HomePage)", home.Phone.Run("tap OK"));
            // Once the held link has been shown, it is cleared.
            Assert.Null(global::Obvodor.Framework.UserPrefs.StickyDeepLink);
        }

        [Fact]
        public void ATappedGoalReminderOpensTheGoal()
        {
            using var home = new AtHome();
            home.Phone.Run("tap New goal");
            home.Phone.Run("type 1 = Morning offering");
            home.Phone.Run("pick Time = 07:30");
            // Saving prints the reminder the phone sets, with the goal's title and time.
            Assert.Contains("Phone sets a reminder: Morning offering: Daily at 07:30", Printed(() => home.Phone.Run("tap Save")));
            // The new goal's document id is the last segment of its store path.
            var goal = Store.List($"users/{Uid}/goals").Single().Key.Split('/').Last();

            home.Phone.Run("tab Pray");
            // A notify command hands the phone a notification of the given kind for the given id.
            var screen = home.Phone.Run($"notify Goal {goal}");
            Assert.Contains("(GoalViewPage)", screen);
            Assert.Contains("Morning offering", screen);
        }

        [Fact]
        public void ATappedPrayerOrPostNotificationOpensItOverItsGroup()
        {
            using var home = new AtHome();
            // Opening from a notification builds a back stack of the prayer, the group's chat, the
            // group profile and then home.
            var screen = home.Phone.Run("notify Plog groups/holy-family/messages/rain");
            Assert.Contains("(PrayerActivityPage)", screen);
            Assert.Contains("Please pray for rain for our farmers", screen);
            Assert.Contains("(CommunityChatPage)", home.Phone.Run("back"));
            Assert.Contains("Holy Family Parish (GroupProfilePage)", home.Phone.Run("back"));
            Assert.Contains("(HomePage)", home.Phone.Run("back"));

            Assert.Contains("== Advent penance service (PostViewer) ==", home.Phone.Run("notify Post st-brendan/advent-penance"));
            Assert.Contains("St. Brendan Parish (GroupProfilePage)", home.Phone.Run("back"));
        }

        [Fact]
        public void ANewerVersionIsOfferedOnceAndARequiredOneSendsToTheStore()
        {
            using var home = new AtHome();
            Assert.DoesNotContain("-- alert:", home.Phone.Run("resume"));
            // Raising the stored Android version makes the next resume offer an optional update.
            Store.Update("globals/values", new Dictionary<string, object> { ["versions.android"] = 101 });

            Assert.Contains("-- alert: Update Available --", home.Phone.Run("resume"));
            home.Phone.Run("answer Not Now");
            // Once declined, the optional update is not offered again on later resumes.
            Assert.DoesNotContain("-- alert:", home.Phone.Run("resume"));

            Store.Update("globals/values", new Dictionary<string, object> { ["versions.updateRequired"] = true });
            Assert.Contains("-- alert: Update Required --", home.Phone.Run("resume"));
            // Answering Update opens the app's store page, which is captured from the printed
            // output.
            Assert.Contains("Phone opens https://play.google.com/store/apps/details?id=", Printed(() => home.Phone.Run("answer Update")));
        }

        [Fact]
        public void ThePrayerTimerStopsWhileTheAppSleeps()
        {
            using var home = new AtHome();
            home.Phone.Run("tab Pray");
            home.Phone.Run("tap []");
            home.Phone.Run("type Enter your intention = For my mother");
            home.Phone.Run("tap Save");
            home.Phone.Run("tap For my mother");
            home.Phone.Run("tap Start Praying");

            // Finds the one line shaped like h:mm:ss; Single fails if the timer line is missing or
            // appears twice.
            string Duration() => home.Phone.Screen().Split('\n').Single(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\d+:\d\d:\d\d$"));
            home.Phone.Run("sleep");
            // Going to sleep clears the user's current activity in the store.
            Assert.Null((string)Store.Get("users/" + Uid)["currentActivity"]);
            // The wait is just over a second, so a running timer would have ticked by the next
            // read.
            System.Threading.Thread.Sleep(1100);
            home.Phone.Run("screen");
            var asleep = Duration();
            System.Threading.Thread.Sleep(1100);
            home.Phone.Run("screen");
            // Two reads taken a second apart are equal, which shows the timer stopped while the
            // app slept.
            Assert.Equal(asleep, Duration());

            home.Phone.Run("resume");
            System.Threading.Thread.Sleep(1100);
            home.Phone.Run("screen");
            // After resume, the timer display changes again.
            Assert.NotEqual(asleep, Duration());
        }

        [Fact]
        public void HomeShowsHowManyArePrayingNow()
        {
            using var home = new AtHome();
            Assert.Contains("0 praying with you now", home.Phone.Screen());

            // Someone else opens the rosary on their phone.
            Store.Set("counters/obvodor-views-rosary-rosarypage", new Dictionary<string, object> { ["count"] = 0 }, false);
            Store.Set("counters/obvodor-views-rosary-rosarypage/users/friend", new Dictionary<string, object>(), false);
            Store.Set("counters/obvodor-views-rosary-divinemercychapletpage", new Dictionary<string, object> { ["count"] = 2 }, false);
            Assert.Contains("3 praying with you now", home.Phone.Run("screen"));

            Store.Remove("counters/obvodor-views-rosary-rosarypage/users/friend");
            Assert.Contains("2 praying with you now", home.Phone.Run("screen"));
        }
    }
}
