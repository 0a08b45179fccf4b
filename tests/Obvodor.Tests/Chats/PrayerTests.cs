/*
 * These tests drive a simulated phone with text commands and check what reaches the backend store.
 * Each `Run` returns the rendered screen as text, which the tests search for page names, list
 * items and alerts. Each test builds its own `AtHome` inside `using`, so it is disposed when the
 * test ends. Because the class is in the xUnit collection "Phone", its tests never run in parallel
 * with the other classes in that collection.
 */
using System.Linq;
using Xunit;
using static Obvodor.Tests.Chats.ChatTests;
using static Obvodor.Tests.AtHome;

namespace Obvodor.Tests.Chats
{
    /// <summary>
    /// Intentions in chats and in the Pray tab, and who prayed or reacted. In the seed's "Youth Ministry" chat Maria Lopez
    /// prayed an Our Father for Fr. John's retreat and liked his welcome message.
    /// </summary>
    [Collection("Phone")]
    public class PrayerTests
    {
        /// <summary>
        /// "No, thanks" still sends the intention to the chat, but only stores it in
        /// `intentionsArchive`. "Yes" keeps it in `intentions` under the user's id. The picker
        /// later offers kept intentions only.
        /// </summary>
        [Fact]
        public void AnIntentionAddedToAChatIsSentAndKeptOnlyWhenTheUserSaysSo()
        {
            using var home = new AtHome();
            home.Phone.Run("notify Chat youth");
            home.Phone.Run("tap {Plus}");
            Assert.Contains("(PrayerRequestPicker)", home.Phone.Run("tap {Pray}"));
            Assert.Contains("- 🙏 Add 'Exams next week'", home.Phone.Run("type Search or create an intention = Exams next week"));
            home.Phone.Run("tap Add 'Exams next week'");
            var screen = home.Phone.Run("answer No, thanks");
            Assert.Contains("(ChatPage)", screen);
            Assert.Contains("Exams next week", screen);
            // `Single` fails unless exactly one archived entry has this text, so a duplicate write
            // would also fail the test.
            var archived = Store.List("intentionsArchive").Single(i => (string)i.Value["request"] == "Exams next week");
            var message = Store.List("chats/youth/messages").Select(m => m.Value).Single(m => (string)m["content"] == "Exams next week");
            Assert.Equal("Intention", (string)message["type"]);
            // Store keys are paths, so the last segment after '/' is the document id that the chat
            // message points back to through `typeSourceId`.
            Assert.Equal(archived.Key.Split('/').Last(), (string)message["typeSourceId"]);

            home.Phone.Run("tap {Plus}");
            home.Phone.Run("tap {Pray}");
            home.Phone.Run("type Search or create an intention = Healing for my aunt");
            home.Phone.Run("tap Add 'Healing for my aunt'");
            home.Phone.Run("answer Yes");
            var kept = Store.List("intentions").Single(i => (string)i.Value["request"] == "Healing for my aunt");
            Assert.Equal(Uid(home), (string)kept.Value["userId"]);
            // The declined intention must not be in `intentions`, even though it was sent to the
            // chat and archived.
            Assert.DoesNotContain(Store.List("intentions"), i => (string)i.Value["request"] == "Exams next week");

            home.Phone.Run("tap {Plus}");
            screen = home.Phone.Run("tap {Pray}");
            Assert.Contains("- Healing for my aunt", screen);
            // Only the kept intention is listed, so no text from "Exams next week" may appear in
            // the picker.
            Assert.DoesNotContain("Exams", screen);
        }

        [Fact]
        public void PrayingForAChatIntentionLogsThePrayerUnderTheMessage()
        {
            using var home = new AtHome();
            home.Phone.Run("notify Chat youth");
            // The seed already has Maria's Our Father on the retreat message, so the count starts
            // at 1. The Rosary choice makes it 2.
            Assert.Contains("(PrayReactionPage)", home.Phone.Run("tap {PrayingHands}"));
            Assert.Contains("[{PrayingHands}]\n  2", home.Phone.Run("tap {Rosary}"));

            // Plogs are stored under the message they pray for, and each one records the prayer,
            // the intention, its author and the source path.
            var plog = Store.List("chats/youth/messages/retreat/plogs").Select(p => p.Value).Single(p => (string)p["userId"] == Uid(home));
            Assert.Equal("hailMary", (string)plog["prayerId"]);
            Assert.Equal("Hail Mary", (string)plog["prayerTitle"]);
            Assert.Equal("retreat", (string)plog["intentionId"]);
            Assert.Equal("fr-john", (string)plog["recipientId"]);
            Assert.Equal("chats/youth/messages/retreat", (string)plog["sourcePath"]);

            home.Phone.Run("tap {PrayingHands}");
            Assert.Contains("[{PrayingHands}]\n  3", home.Phone.Run("tap {Pray}"));
            // A plain Pray, with no prayer chosen, is still logged, but with a null `prayerId`.
            // This raises the count shown to 3.
            Assert.Contains(Store.List("chats/youth/messages/retreat/plogs"), p => (string)p.Value["userId"] == Uid(home) && (string)p.Value["prayerId"] == null);
            // The server counts the prayers on the message, so the reopened chat shows them.
            Assert.Equal(2, (int)Store.Get("chats/youth/messages/retreat")["plogsIndex"][Uid(home)]);
            // The 3 shown on reopening is Maria's one prayer plus the user's two counted in
            // `plogsIndex`.
            Assert.Contains("[{PrayingHands}]\n  3", home.Phone.Run("notify Chat youth"));
        }

        [Fact]
        public void APrayerNotificationShowsWhoPrayedUnderTheIntentionAndItsAuthor()
        {
            using var home = new AtHome();
            // The notification carries the message's path, which selects the intention the
            // activity page shows.
            var screen = home.Phone.Run("notify Plog chats/youth/messages/retreat");
            Assert.Contains("(PrayerActivityPage)", screen);
            var pinned = screen.IndexOf("Intention: Please pray for our retreat");
            // The author's name must come after the page title and before the pinned intention
            // text. The screen is passed as the failure message.
            Assert.True(pinned > 0 && screen.LastIndexOf("Fr. John Miller", pinned) > screen.IndexOf("(PrayerActivityPage)"), screen);
            Assert.Contains("Maria Lopez", screen);
            Assert.Contains("🙏 Our Father", screen);

            // Going back lands in the chat that the message belongs to, not on the home tabs.
            Assert.Contains("== Youth Ministry (ChatPage) ==", home.Phone.Run("back"));
        }

        [Fact]
        public void AReactionNotificationShowsWhoReactedUnderTheMessage()
        {
            using var home = new AtHome();
            var screen = home.Phone.Run("notify Reaction chats/youth/messages/welcome");
            Assert.Contains("(ReactionActivityPage)", screen);
            Assert.Contains("Message: Welcome! Youth night is Friday at 7.", screen);
            Assert.Contains("Maria Lopez", screen);

            Assert.Contains("== Youth Ministry (ChatPage) ==", home.Phone.Run("back"));
        }

        [Fact]
        public void ThePrayTabListsTheUsersIntentionsToPrayFor()
        {
            using var home = new AtHome();
            // With no intentions yet, the Pray tab shows only the add prompt.
            var screen = home.Phone.Run("tab Pray");
            Assert.Contains("Add an Intention", screen);

            Assert.Contains("(IntentionEditorPopup)", home.Phone.Run("tap []"));
            home.Phone.Run("type Enter your intention = Healing for my aunt");
            screen = home.Phone.Run("tap Save");
            Assert.Contains("- Anna Novak", screen);
            Assert.Contains("Healing for my aunt", screen);
            // Once one intention exists, the add prompt is replaced by the list, which shows the
            // author's name above the request.
            Assert.DoesNotContain("Add an Intention", screen);

            home.Phone.Run("tap Pray");
            home.Phone.Run("tap {Cross}");
            var intention = Store.List("intentions").Single(i => (string)i.Value["request"] == "Healing for my aunt");
            // Prayers from the Pray tab go into the top-level `plogs` collection and are matched
            // to the intention by its document id. Here the Cross choice records "gloryBe".
            var plog = Store.List("plogs").Select(p => p.Value).Single(p => (string)p["intentionId"] == intention.Key.Split('/').Last());
            Assert.Equal("gloryBe", (string)plog["prayerId"]);

            // The Groups tab shows only a placeholder.
            Assert.Contains("Intentions Feed Coming Soon", home.Phone.Run("tap Groups"));
        }
    }
}
