/*
 * These tests drive the chat screens of a signed-up phone, each from its own AtHome copy disposed
 * by using. Each test sends text commands through Phone.Run and checks the returned screen text
 * alongside the records in the backend store (Store, imported from AtHome). Join puts the
 * signed-in user into a chat by writing the store directly. Tests that skip Join reach the chat
 * through "notify Chat youth" as a non-member. All of them share the "Phone" collection, so they
 * run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Chats
{
    /// <summary>
    /// Conversations: the seed's "Youth Ministry" chat (chats/youth) of Fr. John Miller, its admin, holds his welcome
    /// message (liked by Maria Lopez) and his intention "Please pray for our retreat".
    /// </summary>
    [Collection("Phone")]
    public class ChatTests
    {
        /// <summary>
        /// The signed-in user's uid keys that user's records, e.g. users/&lt;uid&gt;,
        /// chats/youth/members/&lt;uid&gt;, permissions/&lt;uid&gt;.
        /// </summary>
        internal static string Uid(AtHome home) => home.Phone.Auth.CurrentUser.Uid;

        /// <summary>
        /// Anna is added to the chat, as an invitation does on the server.
        /// </summary>
        internal static void Join(AtHome home, string chatId)
        {
            // Both writes go through Phone.Do, as the other direct store changes in these tests
            // do.
            home.Phone.Do(() =>
            {
                // The dotted key updates one entry of the chat's memberIndex map, without
                // replacing the chat document.
                Store.Update("chats/" + chatId, new Dictionary<string, object> { ["memberIndex." + Uid(home)] = true });
                // The member document written here is the one later tests read, and expect to be
                // null, once the user has left.
                Store.Set($"chats/{chatId}/members/{Uid(home)}", new JObject { ["displayName"] = "Anna Novak" }, false);
            });
        }

        [Fact]
        public void TheInboxListsTheUsersChatsWithTheirUnreadCount()
        {
            using var home = new AtHome();
            Join(home, "youth");

            var screen = home.Phone.Run("tap {Comment}");
            Assert.Contains("== Inbox (InboxPage) ==", screen);
            Assert.Contains("- Youth Ministry", screen);
            Assert.Contains("Please pray for our retreat", screen);
            // The badge shows 2 because both seeded messages are unread.
            Assert.Contains("  2\n", screen);
            // Opening the inbox sets seenInbox in the user's onboarding preferences.
            Assert.True((bool)Store.Get("users/" + Uid(home))["preferences"]["onboarding"]["seenInbox"]);

            Assert.Contains("(ChatPage)", home.Phone.Run("tap Youth Ministry"));
            screen = home.Phone.Run("back");
            Assert.Contains("- Youth Ministry", screen);
            // After the chat has been opened, the badge is gone and chatReadCounts.youth records
            // the 2 messages as read.
            Assert.DoesNotContain("  2\n", screen);
            Assert.Equal(2, (int)Store.Get("users/" + Uid(home))["chatReadCounts"]["youth"]);
        }

        [Fact]
        public void ASentMessageShowsInTheChatAndInTheInboxAndAReadOnlyChatHidesTheComposer()
        {
            using var home = new AtHome();
            Join(home, "youth");
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Youth Ministry");

            home.Phone.Run("type Type a message... = See you Friday, read Jn 3:16");
            Assert.Contains("See you Friday, read Jn 3:16", home.Phone.Run("tap {PaperPlane}"));
            // Single also proves the user sent exactly one message.
            var sent = Store.List("chats/youth/messages").Select(m => m.Value).Single(m => (string)m["userId"] == Uid(home));
            Assert.Equal("See you Friday, read Jn 3:16", (string)sent["content"]);
            Assert.Equal("Text", (string)sent["type"]);
            // The reference "Jn 3:16" found in the text is stored as the message's first tag.
            Assert.Equal("Jn 3:16", (string)sent["tags"][0]["Tag"]);

            Assert.Contains("See you Friday", home.Phone.Run("back"));
            home.Phone.Run("tap Youth Ministry");
            home.Phone.Do(() => Store.Update("chats/youth", new Dictionary<string, object> { ["isReadOnly"] = true }));
            // isReadOnly is switched while the chat is open, and the message entry must disappear
            // from the current screen without any further command.
            Assert.DoesNotContain("<Type a message...", home.Phone.Screen());
        }

        [Fact]
        public void AMessageIsLikedAndUnlikedAndOnlyItsAuthorMayDeleteIt()
        {
            using var home = new AtHome();
            // Without Join, the user reaches the chat as a non-member through a notification.
            home.Phone.Run("notify Chat youth");
            var reaction = $"chats/youth/messages/welcome/reactions/{Uid(home)}";

            // The seeded like plus this tap makes 2; the next tap takes it back to 1 and deletes
            // both the reaction document and the uid's entry in reactionsIndex.
            Assert.Contains("[{Heart}]\n  2", home.Phone.Run("tap {Heart}"));
            Assert.Equal("Heart", (string)Store.Get(reaction)["type"]);
            // The server keeps the message's reactions index, so the reopened chat counts it too.
            Assert.Contains("[{Heart}]\n  2", home.Phone.Run("notify Chat youth"));
            Assert.Contains("[{Heart}]\n  1", home.Phone.Run("tap {Heart}"));
            Assert.Null(Store.Get(reaction));
            Assert.Null(Store.Get("chats/youth/messages/welcome")["reactionsIndex"][Uid(home)]);

            // A long press opens the Actions sheet. The welcome message belongs to another user,
            // so no Delete is offered.
            var sheet = home.Phone.Run("press Welcome");
            Assert.Contains("-- choose: Actions --", sheet);
            Assert.DoesNotContain("[Delete]", sheet);
            home.Phone.Run("answer Cancel");

            home.Phone.Run("type Type a message... = Typo");
            home.Phone.Run("tap {PaperPlane}");
            // Delete appears only for the user's own message. Answering it removes the message
            // from both the store and the screen.
            Assert.Contains("[Delete]", home.Phone.Run("press Typo"));
            home.Phone.Run("answer Delete");
            Assert.DoesNotContain(Store.List("chats/youth/messages"), m => (string)m.Value["content"] == "Typo");
            Assert.DoesNotContain("Typo", home.Phone.Screen());
        }

        [Fact]
        public void ANewConversationNeedsANameKeepsItsPictureAndOpensOnSave()
        {
            using var home = new AtHome();
            home.Phone.Run("tap {Comment}");
            Assert.Contains("(ChatEditor)", home.Phone.Run("tap {Edit}"));

            // Saving without a conversation name raises an alert instead of creating a chat.
            Assert.Contains("-- alert: ", home.Phone.Run("tap Save"));
            home.Phone.Run("answer OK");

            var photo = System.IO.Path.Combine(home.State, "choir.png");
            System.IO.File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            home.Phone.Run("tap Replace Image");
            home.Phone.Run("answer Choose from Gallery");
            // The gallery choice is answered with the path of the file written above.
            home.Phone.Run("answer " + photo);
            home.Phone.Run("type Conversation name = Choir");
            Assert.Contains("== Choir (ChatPage) ==", home.Phone.Run("tap Save"));

            // List yields pairs of path and value, so the path looks like chats/<id> and
            // Split('/')[1] is that id.
            var (path, chat) = Store.List("chats").Single(c => (string)c.Value["name"] == "Choir");
            Assert.True((bool)chat["memberIndex"][Uid(home)]);
            // Its creator is its member and admin.
            Assert.True((bool)Store.Get($"{path}/members/{Uid(home)}")["isAdmin"]);
            // The creator's permissions record holds role Admin under the new chat's id.
            Assert.Equal("Admin", (string)Store.Get("permissions/" + Uid(home))[path.Split('/')[1]]["role"]);
            // EscapeDataString also turns '/' into %2F, so chats/abc/image appears in the URL as
            // chats%2Fabc%2Fimage.
            Assert.Contains(System.Uri.EscapeDataString(path + "/image"), (string)chat["imageUrl"]);
            Assert.Contains(System.Uri.EscapeDataString(path + "/thumb"), (string)chat["thumbUrl"]);

            Assert.Contains("- Choir", home.Phone.Run("back"));
        }

        [Fact]
        public void AMemberSilencesAChatInItsSettingsAndLeavesIt()
        {
            using var home = new AtHome();
            Join(home, "youth");
            var member = $"chats/youth/members/{Uid(home)}";
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Youth Ministry");
            home.Phone.Run("tap Settings");
            // The silence toggle is on the screen reached by the second Settings tap, and it
            // starts off.
            Assert.Contains("(off) Silence Notifications", home.Phone.Run("tap Settings"));
            home.Phone.Run("toggle Silence Notifications");
            home.Phone.Run("back");
            // isMuted is checked after going back from the settings.
            Assert.True((bool)Store.Get(member)["isMuted"]);

            home.Phone.Run("tap Settings");
            Assert.Contains("(on) Silence Notifications", home.Phone.Run("tap Settings"));
            // Leaving asks first. Only answering Leave returns to the inbox without the chat and
            // deletes the member document.
            Assert.Contains("-- alert: ", home.Phone.Run("tap Leave"));
            var screen = home.Phone.Run("answer Leave");
            Assert.Contains("(InboxPage)", screen);
            Assert.DoesNotContain("Youth Ministry", screen);
            Assert.Null(Store.Get(member));
        }

        [Fact]
        public void AMemberEditsAChatThatStaysItsOwnersAndLeavesFromTheirOwnCard()
        {
            using var home = new AtHome();
            Join(home, "youth");
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Youth Ministry");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Save");
            // A non-admin's Save leaves the chat's owner id unchanged.
            Assert.Equal("fr-john", (string)Store.Get("chats/youth")["userId"]);

            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Members");
            Assert.Contains("Anna Novak\n[Leave]", home.Phone.Run("tap Anna Novak"));
            Assert.Contains("leave this conversation", home.Phone.Run("tap Leave"));
            // Cancelling the leave question keeps the member's profile page open.
            Assert.Contains("(MemberProfilePage)", home.Phone.Run("answer Cancel"));
            home.Phone.Run("tap Leave");
            var screen = home.Phone.Run("answer Leave");
            Assert.Contains("(InboxPage)", screen);
            Assert.DoesNotContain("Youth Ministry", screen);
        }

        [Fact]
        public void TheMembersListShowsTheMembersAndANonAdminMayOnlyWriteToThem()
        {
            using var home = new AtHome();
            home.Phone.Run("notify Chat youth");
            home.Phone.Run("tap Settings");
            var screen = home.Phone.Run("tap Members");
            Assert.Contains("(MembersPage)", screen);
            Assert.Contains("Fr. John Miller", screen);

            screen = home.Phone.Run("tap Fr. John Miller");
            Assert.Contains("(MemberProfilePage)", screen);
            Assert.Contains("[Direct Message]", screen);
            // "Admin]" matches both "[Make Admin]" and "[Remove Admin]", so a non-admin sees
            // neither of them.
            Assert.DoesNotContain("Admin]", screen);
            Assert.DoesNotContain("[Remove]", screen);
        }

        [Fact]
        public void AnAuthorsProfileOpensADirectChatWithThem()
        {
            using var home = new AtHome();
            Join(home, "youth");
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Youth Ministry");

            var screen = home.Phone.Run("tap Fr. John Miller");
            Assert.Contains("(MemberProfilePage)", screen);
            Assert.Contains("John Miller", screen);
            Assert.Contains("St. Brendan Parish", screen);
            Assert.Contains("== Fr. John Miller (ChatPage) ==", home.Phone.Run("tap Direct Message"));

            // The ?. guards skip chats that lack isDirectMessage or memberIndex. A missing flag
            // gives null, which is not equal to true.
            var dm = Store.List("chats").Select(c => c.Value).Single(c => c["isDirectMessage"]?.Value<bool>() == true && c["memberIndex"]?["fr-john"] != null);
            Assert.True((bool)dm["memberIndex"][Uid(home)]);
            screen = home.Phone.Run("back");
            Assert.Contains("(InboxPage)", screen);
            Assert.Contains("- Fr. John Miller", screen);
        }

        [Fact]
        public void AnAdminTakesAwayAnAdminsRightsAndRemovesAMember()
        {
            using var home = new AtHome();
            // Anna is made an admin of the chat, as the admins record the server keeps permissions in step with.
            Join(home, "youth");
            // The user becomes a chat admin by writing the admins record directly.
            home.Phone.Do(() => Store.Set($"chats/youth/admins/{Uid(home)}", new JObject { ["displayName"] = "Anna Novak" }, false));
            home.Phone.Run("notify Chat youth");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Members");

            // Only an admin sees Remove Admin on another admin's card.
            Assert.Contains("[Remove Admin]", home.Phone.Run("tap Fr. John Miller"));
            home.Phone.Run("tap Remove Admin");
            home.Phone.Run("answer Yes");
            Assert.Null(Store.Get("chats/youth/admins/fr-john"));
            // Removing the rights deletes the owner's admins document and sets isAdmin to false on
            // the owner's member document.
            Assert.False((bool)Store.Get("chats/youth/members/fr-john")["isAdmin"]);

            home.Phone.Run("back");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Members");
            // The reopened card now offers Make Admin, which shows the change took effect.
            Assert.Contains("[Make Admin]", home.Phone.Run("tap Fr. John Miller"));
            home.Phone.Run("tap Remove");
            var screen = home.Phone.Run("answer Remove");
            Assert.Null(Store.Get("chats/youth/members/fr-john"));
            // The removed member's document is deleted, and the name is gone from the members
            // screen.
            Assert.DoesNotContain("Fr. John Miller", screen);
        }
    }
}
