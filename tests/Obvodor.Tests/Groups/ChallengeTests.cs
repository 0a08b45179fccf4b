using System;
using System.Collections.Generic;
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
    /// The challenges of the Obvodor group (its "Challenges" tab): browsing, viewing and commenting, and the admin's
    /// two-language editor; and St. Brendan's challenge post, counting who did it.
    /// </summary>
    [Collection("Phone")]
    public class ChallengeTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this initializer gives every fact
        /// its own copy of the signed-up state.
        /// </summary>
        readonly AtHome home = new AtHome();

        /// <summary>
        /// Called by xUnit after each test: stops the phone and deletes its state copy.
        /// </summary>
        public void Dispose() => home.Dispose();

        /// <summary>
        /// The signed-up user's id, which keys both the permissions document and the users document
        /// below.
        /// </summary>
        string Uid => home.Phone.Auth.CurrentUser.Uid;

        /// <summary>
        /// Grants the current user the Admin role on the obvodor group; screens opened afterwards
        /// show admin controls, as the Delete check after this call shows.
        /// </summary>
        void MakeObvodorAdmin() => home.Phone.Do(() => Store.Set("permissions/" + Uid,
            new JObject { ["obvodor"] = new JObject { ["type"] = "Group", ["title"] = "Obvodor", ["role"] = "Admin" } }, true));

        [Fact]
        public void AChallengeOpenedFromItsLinkShowsItsTitleAndANewCommentOnTop()
        {
            // The link opens the challenge viewer directly, without going through the tabs.
            var screen = home.Phone.Run("open https://obvodor.example/groups/obvodor/challenges/advent-kindness");
            Assert.Contains("== One act of kindness (ChallengeViewer) ==", screen);
            Assert.Contains("I shoveled my neighbor's walk.", screen);

            home.Phone.Run("type 1 = Done it today!");
            screen = home.Phone.Run("tap {PaperPlane}");

            // The new comment must sit above the seeded one, so its position in the screen text
            // must come first.
            Assert.True(screen.IndexOf("Done it today!") < screen.IndexOf("I shoveled my neighbor's walk."), screen);
            // The comment must also reach the store, in the challenge's messages collection.
            Assert.Contains(Store.List("groups/obvodor/challenges/advent-kindness/messages"), m => (string)m.Value["content"] == "Done it today!");
        }

        [Fact]
        public void AChallengePostDoneCountsItsParticipantUntilUndone()
        {
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap St. Brendan Parish");
            home.Phone.Run("tap Pray a decade a day");
            home.Phone.Run("tap I Did It");
            home.Phone.Run("tap AMEN");
            home.Phone.Run("back");
            // After I Did It and AMEN, the post shows the check icon and a count of one.
            Assert.Contains("[{CheckCircle}]\n  1 Participant\n", home.Phone.Run("tap Pray a decade a day"));

            home.Phone.Run("tap {CheckCircle}");
            home.Phone.Run("back");
            Assert.DoesNotContain("Participant", home.Phone.Run("tap Pray a decade a day"));
            // Undoing removes the participant line from the screen and sets the stored
            // participantCount back to 0.
            Assert.Equal(0, (int)Store.Get("groups/st-brendan/posts/rosary-challenge")["participantCount"]);
        }

        [Fact]
        public void LongPressingAChallengeCopiesItOrLetsAnAdminDeleteIt()
        {
            home.Phone.Run("tap {Comment}");
            home.Phone.Run("tap Obvodor Announcements");
            var screen = home.Phone.Run("tap Challenges");
            Assert.Contains("== Challenges (ChallengesPage) ==", screen);
            Assert.Contains("- One act of kindness", screen);
            Assert.DoesNotContain("{Pencil}", screen);

            // The clipboard copy shows only as console output, so Console.Out is captured for
            // these steps.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Without admin rights, the long-press menu offers no Delete.
                Assert.DoesNotContain("[Delete]", home.Phone.Run("press Do one hidden act"));
                home.Phone.Run("answer Copy to Clipboard");
            }
            finally
            {
                // Restored in finally so that the later steps and tests write to the real console
                // even when an assertion fails.
                Console.SetOut(console);
            }
            Assert.Contains("Clipboard holds: Do one hidden act of kindness today.", output.ToString());

            MakeObvodorAdmin();
            // The same long press, after the grant, now offers Delete, and deleting also removes
            // the stored document.
            Assert.Contains("[Delete]", home.Phone.Run("press Do one hidden act"));
            Assert.DoesNotContain("One act of kindness", home.Phone.Run("answer Delete"));
            Assert.Null(Store.Get("groups/obvodor/challenges/advent-kindness"));
        }

        [Fact]
        public void AnAdminWritesATwoLanguageChallengeAndDeletesAnother()
        {
            // The pencil shows only for admins; the earlier test sees none without this grant.
            MakeObvodorAdmin();
            home.Phone.Run("open https://obvodor.example/groups/obvodor");
            home.Phone.Run("tap Challenges");
            Assert.Contains("(ObvodorPostEditor)", home.Phone.Run("tap {Pencil}"));
            // Fields 1 to 4 take the English title and body, then the Spanish ones, as the store
            // checks below confirm.
            home.Phone.Run("type 1 = Fast from sweets");
            home.Phone.Run("type 2 = No sweets on Friday.");
            home.Phone.Run("type 3 = Ayuna de dulces");
            home.Phone.Run("type 4 = Sin dulces el viernes.");
            Assert.Contains("- Fast from sweets", home.Phone.Run("tap Post"));

            // Single fails if no stored challenge, or more than one, has this English title.
            var challenge = Store.List("groups/obvodor/challenges").Single(c => (string)c.Value["translatedTitle"]?["en"] == "Fast from sweets").Value;
            Assert.Equal("Ayuna de dulces", (string)challenge["translatedTitle"]["es"]);
            Assert.Equal("Sin dulces el viernes.", (string)challenge["translatedBody"]["es"]);

            home.Phone.Run("tap One act of kindness");
            home.Phone.Run("tap Settings");
            home.Phone.Run("tap Edit Post");
            home.Phone.Run("tap Delete");
            Assert.Null(Store.Get("groups/obvodor/challenges/advent-kindness"));
        }

        [Fact]
        public void AChallengeSavedUnchangedInSpanishKeepsItsEnglishText()
        {
            MakeObvodorAdmin();
            // With the profile language set to es, the app shows the Spanish labels that the later
            // taps name.
            home.Phone.Do(() => Store.Update("users/" + Uid, new Dictionary<string, object> { ["profile.applicationLanguage"] = "es" }));
            home.Phone.Run("open https://obvodor.example/groups/obvodor/challenges/advent-kindness");
            home.Phone.Run("tap Configuración");
            Assert.Contains("(ObvodorPostEditor)", home.Phone.Run("tap Editar publicación"));
            // Saves with no edits; the checks below confirm that both languages' text and both
            // dates are unchanged.
            home.Phone.Run("tap Guardar");

            var challenge = Store.Get("groups/obvodor/challenges/advent-kindness");
            Assert.Equal("Do one hidden act of kindness today.", (string)challenge["translatedBody"]["en"]);
            Assert.Equal("Haz hoy un acto de bondad escondido.", (string)challenge["translatedBody"]["es"]);
            // Its dates, past in the seed, stay as they were.
            Assert.Equal(new DateTime(2025, 12, 1), ((DateTime)challenge["startsAt"]).ToLocalTime().Date);
            // ToLocalTime().Date compares calendar days in local time, not the stored instants.
            Assert.Equal(new DateTime(2025, 12, 24), ((DateTime)challenge["endsAt"]).ToLocalTime().Date);
        }
    }
}
