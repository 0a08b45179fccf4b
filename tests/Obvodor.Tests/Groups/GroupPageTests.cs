/*
 * Tests a group's profile page as a signed-in member sees it, checking the screen text against the
 * backend Store. Groups are opened through links or from the home page. xUnit creates a new class
 * instance for every test, so the field initializer gives each test a fresh AtHome, and Dispose
 * closes it. Following reads the user's stored follow entry for a group.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Groups
{
    /// <summary>
    /// A group's page as a member sees it: the header, the announcements, following and leaving, the community chat,
    /// invites and journeys. Anna follows St. Brendan Parish (her home parish), her diocese and Obvodor.
    /// </summary>
    [Collection("Phone")]
    public class GroupPageTests : IDisposable
    {
        readonly AtHome home = new AtHome();

        public void Dispose() => home.Dispose();

        string Uid => home.Phone.Auth.CurrentUser.Uid;

        /// <summary>
        /// Returns null when the group has no entry under following; the preferences and following
        /// objects themselves must exist.
        /// </summary>
        JToken Following(string groupId) => Store.Get("users/" + Uid)["preferences"]["following"][groupId];

        [Fact]
        public void MyParishShowsItsHeaderAndItsAnnouncementsNewestFirst()
        {
            // Here the parish is reached through the Comment icon on home, not by a link.
            home.Phone.Run("tap {Comment}");
            var screen = home.Phone.Run("tap St. Brendan Parish");

            Assert.Contains("== St. Brendan Parish (GroupProfilePage) ==", screen);
            Assert.Contains("210 N Walnut St, Springfield, IL (tap)\n  Fr. John Miller\n  (217) 555-0111 (tap)", screen);
            Assert.Contains("[Following]", screen);
            Assert.Contains("Community (tap)\n  Members (tap)\n  Bulletin (tap)\n  Mass Times (tap)", screen);
            // Finds the position of each post on the screen: every post must be present, and the
            // positions must already be ascending, so the posts appear in exactly this order.
            var posts = new[] { "- Christmas Mass times", "- Advent penance service", "- Volunteer form", "- Pray a decade a day" }.Select(p => screen.IndexOf(p)).ToList();
            Assert.True(posts.All(at => at >= 0), screen);
            Assert.Equal(posts.OrderBy(at => at), posts);
            // Posts of other tabs stay on their tabs.
            Assert.DoesNotContain("Bulletin for December 14", screen);
        }

        [Fact]
        public void FollowingAnotherParishWithAllNotificationsThenMutingIt()
        {
            home.Phone.Run("open https://obvodor.example/groups/holy-family");
            // Follow offers notification choices before the follow is saved.
            Assert.Contains("Receive All Notifications", home.Phone.Run("tap Follow"));
            var screen = home.Phone.Run("tap Receive All Notifications");

            Assert.Contains("[Following]", screen);
            // Following writes a follower document that holds the user's display name.
            Assert.Equal("Anna Novak", (string)Store.Get($"groups/holy-family/followers/{Uid}")["username"]);
            // Receive All Notifications turns on both the post flag and the chat flag.
            Assert.True((bool)Following("holy-family")["notifyEnabled"] && (bool)Following("holy-family")["notifyChatEnabled"]);

            home.Phone.Run("tap Following");
            home.Phone.Run("tap Mute Notifications");
            // Muting clears both flags, so neither may be true.
            Assert.False((bool)Following("holy-family")["notifyEnabled"] || (bool)Following("holy-family")["notifyChatEnabled"]);
        }

        [Fact]
        public void LeavingAParishRemovesTheMemberButTheHomeParishCannotBeLeft()
        {
            home.Phone.Run("open https://obvodor.example/groups/holy-family");
            home.Phone.Run("tap Follow");
            home.Phone.Run("tap Receive Notifications");
            home.Phone.Run("tap Settings");
            // Leaving asks for confirmation before anything is removed.
            Assert.Contains("-- alert: Warning --", home.Phone.Run("tap Leave Group"));
            var screen = home.Phone.Run("answer Leave");

            // After leaving, the app moves off the group's page.
            Assert.DoesNotContain("(GroupProfilePage)", screen);
            Assert.Null(Store.Get($"groups/holy-family/followers/{Uid}"));
            Assert.Null(Following("holy-family"));

            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // The settings of the user's home parish offer no Leave Group option.
            Assert.DoesNotContain("Leave Group", home.Phone.Run("tap Settings"));
        }

        [Fact]
        public void TheHeaderOpensTheMapTheDialerTheMailAppAndTheWebsite()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            // Console output is captured by hand around the four taps and restored in finally.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                home.Phone.Run("tap 210 N Walnut St");
                home.Phone.Run("tap (217) 555-0111");
                home.Phone.Run("tap office@stbrendan.example");
                home.Phone.Run("tap https://stbrendan.example");
            }
            finally
            {
                Console.SetOut(console);
            }

            // Tapping the address opens directions in the browser, built from the parish's
            // coordinates.
            Assert.Contains("Browser opens https://maps.google.com/?daddr=39.799,-89.644", output.ToString());
            Assert.Contains("Phone dials (217) 555-0111", output.ToString());
            Assert.Contains("Mail app composes to office@stbrendan.example", output.ToString());
            // The website opens with a trailing slash added.
            Assert.Contains("Browser opens https://stbrendan.example/", output.ToString());
        }

        [Fact]
        public void ACommunityMessageIsSentAndCountedAsRead()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            Assert.Contains("No messages yet", home.Phone.Run("tap Community"));
            home.Phone.Run("type 1 = Hello parish!");
            Assert.Contains("Hello parish!", home.Phone.Run("tap {PaperPlane}"));
            var screen = home.Phone.Run("back");

            // Single fails unless the user has exactly one message in the group.
            Assert.Equal("Hello parish!", (string)Store.List("groups/st-brendan/messages").Single(m => (string)m.Value["userId"] == Uid).Value["content"]);
            // The group's read count is set to cover the one message sent.
            Assert.Equal(1, (int)Store.Get("users/" + Uid)["groupMessageReadCounts"]["st-brendan"]);
            // Nothing is left unread, so the Community tab has no badge.
            Assert.Contains("Community (tap)\n  Members (tap)", screen);
        }

        [Fact]
        public void TheInviteMenuMakesAnInviteLinkToTheParish()
        {
            home.Phone.Run("open https://obvodor.example/groups/st-brendan");
            home.Phone.Run("tap Settings");
            var screen = home.Phone.Run("tap Invite");

            Assert.Contains("(InviteLinkPage)", screen);
            // The invite document is found by the user's id and must name this group.
            Assert.Equal("st-brendan", (string)Store.List("groupInvites").Single(i => (string)i.Value["userId"] == Uid).Value["groupId"]);
        }

        [Fact]
        public void ANewcomerJoinsAJourneyWhoseDaysAreNotOpenYetThenLeavesIt()
        {
            // A journey link opened by someone who has not joined shows the join page first.
            Assert.Contains("(JoinPage)", home.Phone.Run("open https://obvodor.example/journeys/christmas-novena"));
            var screen = home.Phone.Run("tap Join");

            Assert.Contains("== Christmas Novena (GroupProfilePage) ==", screen);
            Assert.Contains("- Day 1\n  Keep watch", screen);
            Assert.NotNull(Store.Get($"journeys/christmas-novena/followers/{Uid}"));
            // Days that are not open yet answer a tap with an alert.
            Assert.Contains("Not yet available", home.Phone.Run("tap Keep watch"));

            // Leaving from my own profile in the member list.
            home.Phone.Run("answer OK");
            home.Phone.Run("tap Community");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Members");
            home.Phone.Run("tap Anna Novak");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Leave Group");
            home.Phone.Run("answer Yes");
            // Leaving from one's own member profile removes the follower document.
            Assert.Null(Store.Get($"journeys/christmas-novena/followers/{Uid}"));
        }
    }
}
