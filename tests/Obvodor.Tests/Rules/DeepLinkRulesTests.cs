/*
 * Opens app links through DeepLink.Parse on the main thread and checks which page each one yields.
 * When Parse reports no success, it checks what the phone printed instead: the dialer, the mail
 * app or the browser taking over. Invite links are checked both for what they record and for
 * whether ShouldSurviveLogin keeps them for after sign-in.
 */
using System;
using System.IO;
using Obvodor.Framework;
using Obvodor.Views.Bible;
using Obvodor.Views.Catechism;
using Obvodor.Views.Prayers;
using Obvodor.Views.Rosary;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// Where the links of the app (tags, cards, shared links) lead, and what the phone does with links of others.
    /// </summary>
    [Collection("Phone")]
    public class DeepLinkRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;

        public DeepLinkRulesTests(AtHome home) => this.home = home;

        /// <summary>
        /// Parses the link on the main thread and gives the result with what the phone printed meanwhile.
        /// </summary>
        (DeepLinkResult Result, string Said) Open(string url)
        {
            // Console output is swapped for a StringWriter so the phone's printed actions can be
            // asserted; the finally puts the old writer back even when Parse throws.
            DeepLinkResult result = null;
            var said = new StringWriter();
            var console = Console.Out;
            Console.SetOut(said);
            try
            {
                home.Phone.Do(() => result = DeepLink.Parse(url));
            }
            finally
            {
                Console.SetOut(console);
            }
            return (result, said.ToString());
        }

        /// <summary>
        /// Reads the URL that a Bible page's web view was pointed at; any other page type fails the
        /// cast.
        /// </summary>
        static string Readings(Page page) => ((UrlWebViewSource)((WebBiblePage)page).WebView.Source).Url;

        [Fact]
        public void SectionLinksOpenTheirPagesWithTheirDateSetOrNumber()
        {
            // The date in the path becomes a file name of month, day and two-digit year.
            Assert.EndsWith("/bible/readings/031724.cfm", Readings(Open("https://obvodor.example/readings/2024-03-17").Result.Page));
            // An unreadable date falls back to today.
            Assert.EndsWith($"/bible/readings/{DateTime.Now:MMddyy}.cfm", Readings(Open("https://obvodor.example/readings/someday").Result.Page));

            Assert.IsType<RosaryHomePage>(Open("https://obvodor.example/rosary").Result.Page);
            Assert.Equal("Joyful Mysteries", Assert.IsType<RosaryPage>(Open("https://obvodor.example/rosary/joyful/43").Result.Page).Title);
            // An unknown rosary set fails and is handed to the browser.
            var noSuchSet = Open("https://obvodor.example/rosary/weekly");
            Assert.False(noSuchSet.Result.Success);
            Assert.Contains("Browser opens https://obvodor.example/rosary/weekly", noSuchSet.Said);

            Assert.IsType<PrayersPage>(Open("https://obvodor.example/prayers").Result.Page);
            Assert.IsType<PrayerDetailsPage>(Open("https://obvodor.example/prayers/ourFather").Result.Page);

            Assert.IsType<WebContentPage>(Open("https://obvodor.example/catechism/2865").Result.Page);
            // Neighbouring catechism numbers lead to different page types, so the number alone
            // picks the page.
            Assert.IsType<Obvodor.Views.Catechism.TableOfContentsPage>(Open("https://obvodor.example/catechism/2866").Result.Page);
        }

        [Fact]
        public void OthersLinksGoToThePhonesAppsAndOnlyInvitesAreKeptForAfterSignIn()
        {
            var call = Open("tel://217-555-0100");
            Assert.False(call.Result.Success);
            Assert.Contains("Phone dials 217-555-0100", call.Said);
            // A tel link goes only to the dialer and never also to the browser.
            Assert.DoesNotContain("Browser opens", call.Said);
            Assert.Contains("Mail app composes to anna@example.org", Open("mailto://anna@example.org").Said);
            Assert.Contains("Browser opens https://www.vatican.va/", Open("https://www.vatican.va/").Said);

            // An app invite only records who invited.
            Assert.False(Open("https://obvodor.example/invite/app/user9").Result.Success);
            Assert.Equal("user9", UserPrefs.InvitedById);

            // Group and chat invites that carry a claim and an inviter survive on either accepted
            // host; other invite paths, unrecognised hosts and null do not.
            Assert.True(DeepLink.ShouldSurviveLogin("https://obvodor.example/invite/group/claim1/user7"));
            Assert.True(DeepLink.ShouldSurviveLogin("https://app.example/invite/chat/claim2/user7"));
            Assert.False(DeepLink.ShouldSurviveLogin("https://obvodor.example/invite/new"));
            Assert.False(DeepLink.ShouldSurviveLogin("https://elsewhere.example/invite/group/claim1/user7"));
            Assert.False(DeepLink.ShouldSurviveLogin(null));
        }
    }
}
