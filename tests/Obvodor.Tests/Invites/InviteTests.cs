/*
 * Covers inviting others: an app invite link, a short code for a chat, claiming a seeded code, and
 * following journey invite links. Short links shown on screen are resolved through the registered
 * dynamic-links service so the tests can check the long link and its escaped invite target. Codes
 * and invites are checked in the store after each UI step. One test writes a member record
 * directly to stand in for another user joining the chat. Each test creates and disposes its own
 * AtHome through a using declaration.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;
using Obvodor.Tests.Goals;
using Obvodor.Tests.OnBoarding;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Invites
{
    /// <summary>
    /// Invitations, from the inbox's menu and from links. The seed's Maria Lopez (maria-lopez) keeps the "Rosary Group"
    /// chat (chats/rosary-group) and has handed out the code 48213 for it and a link to the Advent Journey with that
    /// chat as its small group (journeyInvites/advent-friends).
    /// </summary>
    [Collection("Phone")]
    public class InviteTests
    {
        /// <summary>
        /// Casts the registered IDynamicLinks service to the concrete DynamicLinks type so that
        /// Resolve can be called. An InvalidCastException follows if another implementation is
        /// registered. JourneyTests also uses this helper.
        /// </summary>
        internal static string LongLink(string shortLink) => ((DynamicLinks)DependencyService.Get<IDynamicLinks>()).Resolve(shortLink);

        [Fact]
        public void InviteAFriendGivesALinkToShareThatNamesTheInviter()
        {
            using var home = new AtHome();
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Settings");
            var screen = home.Phone.Run("tap Invite a friend");
            Assert.Contains("(AppInvitePage)", screen);

            // Takes the first short link on the screen. \S+ stops at whitespace, so the match ends
            // where the link's line ends.
            var link = Regex.Match(screen, @"http://\S+/links/\S+").Value;
            // The long link carries the app invite URL as its link parameter, percent-escaped with
            // EscapeDataString and ending in the inviter's uid.
            Assert.Contains("link=" + System.Uri.EscapeDataString("https://app.example/invite/app/" + home.Phone.Auth.CurrentUser.Uid), LongLink(link));
            // Sharing is checked through printed output; the share text puts the short link after
            // a fixed message.
            Assert.Contains("Share sheet offers: Pray with me on Obvodor: " + link, GoalTests.Printed(() => home.Phone.Run("tap Share")));
        }

        [Fact]
        public void AnInviteCodeForAChatIsStoredAndShowsWhoJoined()
        {
            using var home = new AtHome();
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Settings");
            // A new chat is created first so that there is a conversation of the user's own to
            // invite to.
            home.Phone.Run("tap New Conversation");
            home.Phone.Run("type 1 = Rosary circle");
            home.Phone.Run("tap Save");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Invite");
            string screen = null;
            // Printed returns what was printed during the tap, so the screen text is caught
            // through the assignment inside the lambda.
            Assert.Contains("event invite_code_generated", GoalTests.Printed(() => screen = home.Phone.Run("tap Share a code")));
            Assert.Contains("This code expires in 10 minutes.", screen);

            // The code is the five digits standing alone on a line of the screen.
            var code = Regex.Match(screen, @"\n(\d{5})\n").Groups[1].Value;
            var invite = Store.Get("chatInvites/" + code);
            Assert.Equal("shortcode", (string)invite["type"]);
            Assert.Equal("Rosary circle", (string)invite["chatName"]);
            Assert.Equal("Anna Novak", (string)invite["userName"]);

            // Writing a member record stands in for another user claiming the code. The chat id
            // comes from the stored invite.
            home.Phone.Do(() => Store.Set($"chats/{invite["chatId"]}/members/maria-lopez", new JObject { ["displayName"] = "Maria Lopez" }, false));
            // "screen" re-renders without any input, which shows that the join reached the open
            // page through the store.
            Assert.Contains("Maria Lopez joined", home.Phone.Run("screen"));
        }

        [Fact]
        public void AnInviteCodeFromAFriendOpensTheirChatAndAWrongOneIsRefused()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Settings");
            Assert.Contains("(ClaimCodePopup)", home.Phone.Run("tap Enter invite code"));
            // A code that matches no stored invite gives an alert, which the next line dismisses.
            Assert.Contains("-- alert: Invalid Invite Code --", home.Phone.Run("type Invite code = 11111"));
            home.Phone.Run("answer OK");

            // The seeded code opens its chat at once.
            Assert.Contains("== Rosary Group (ChatPage) ==", home.Phone.Run("type Invite code = 48213"));
            Assert.Equal("48213", (string)Store.Get($"chats/rosary-group/members/{uid}")["inviteId"]);
            Assert.True((bool)Store.Get("chats/rosary-group")["memberIndex"][uid]);
            // pendingChatId is checked for a JSON null value, so the key must exist and be cleared
            // rather than removed.
            Assert.Equal(JTokenType.Null, Store.Get("users/" + uid)["pendingChatId"].Type);

            // The popup's wait for the backend ends after 11 seconds; by then the chat is open and stays so.
            Thread.Sleep(11500);
            // After the wait ends, nothing reports a failure.
            Assert.DoesNotContain("The app failed", GoalTests.Printed(() => home.Phone.Run("screen")));
            // Back goes first to the chat list and then to the home page.
            Assert.Contains("- Rosary Group", home.Phone.Run("back"));
            Assert.Contains("(HomePage)", home.Phone.Run("back"));
        }

        [Fact]
        public void AJourneyInviteLinkJoinsTheJourneyAndItsSmallGroupAndAnUnknownOneIsInvalid()
        {
            using var home = new AtHome();
            var uid = home.Phone.Auth.CurrentUser.Uid;
            // "none" is an invite id with no seed record: the link is refused and no Open button
            // is offered.
            var screen = home.Phone.Run("open https://obvodor.example/invite/journey/none/maria-lopez");
            Assert.Contains("Invalid Invite Link", screen);
            Assert.DoesNotContain("[Open]", screen);
            home.Phone.Run("tap OK");

            screen = home.Phone.Run("open https://obvodor.example/invite/journey/advent-friends/maria-lopez");
            Assert.Contains("Maria Lopez added you to the group Advent Journey.", screen);
            // Open leads to the journey's group page.
            Assert.Contains("== Advent Journey (GroupProfilePage) ==", home.Phone.Run("tap Open"));
            var follower = Store.Get($"journeys/advent-journey/followers/{uid}");
            // The follower record links both the small-group chat and the invite it came from, and
            // the next asserts confirm membership of that chat.
            Assert.Equal("rosary-group", (string)follower["chatId"]);
            Assert.Equal("advent-friends", (string)follower["inviteId"]);
            Assert.NotNull(Store.Get($"chats/rosary-group/members/{uid}"));
        }
    }
}
