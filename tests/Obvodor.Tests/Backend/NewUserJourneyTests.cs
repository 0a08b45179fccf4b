/*
 * Runs a whole sign-up as one test on a fresh phone with its own state folder. It opens the app
 * through an invite link, fills in the account form, picks a city and parish, and confirms with
 * Amen. It then checks three things: what the screen shows, the files the Bible download leaves,
 * and the user and invite records in the backend's Firestore store.
 */
using System;
using System.IO;
using System.Linq;
using Obvodor.Host;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Backend
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so this test never runs alongside
    /// another "Phone" test while they share the static DependencyService.
    /// </summary>
    [Collection("Phone")]
    public class NewUserJourneyTests
    {
        /// <summary>
        /// Registration through a friend's app invite, the town typed in the parish picker (Places autocomplete and details), the nearby parishes
        /// (queryNearbyGroups) nearest first, Amen, and the tabs with the Bible downloaded from Storage.
        /// </summary>
        [Fact]
        public void ANewUserPicksANearbyParishAndReachesTheTabsWithTheBible()
        {
            // A new GUID per run gives each run its own state folder, so one run's leftover files
            // cannot change what the next run starts from.
            var state = Path.Combine(Path.GetTempPath(), "obvodor-journey-" + Guid.NewGuid().ToString("N"));
            try
            {
                var phone = Phone.Start(stateDir: state);
                phone.Run("open https://app.example/invite/app/clare-walsh");
                phone.Run("tap Get Started");
                phone.Run("tap Create Account");
                phone.Run("type First Name = Anna");
                phone.Run("type Last Name = Novak");
                phone.Run("type Email = anna@example.org");
                // Once the password is typed, the form is complete and the app moves on to the
                // parish picker.
                Assert.Contains("(ParishPickerPage)", phone.Run("type Password = secret123"));

                // Enter comes before the suggestions do, so the app asks for a city first.
                var screen = phone.Run("type Enter your city = Spring");
                // An alert is answered first, and the screen returned by that answer must then
                // show the suggestions.
                if (screen.Contains("-- alert:"))
                    screen = phone.Run("answer OK");
                Assert.Contains("- Springfield, IL, USA", screen);

                screen = phone.Run("tap Springfield, IL, USA");
                // Each parish is located by the character index of its "- " list line, and a
                // missing parish gives -1.
                var parishes = new[] { "St. Brendan Parish", "Holy Family Parish", "St. Anne Parish" }.Select(p => screen.IndexOf("- " + p)).ToList();
                Assert.True(parishes.All(at => at >= 0), screen);
                // Sorting leaves the list unchanged only if the indexes already rise: 40, 75, 110
                // passes, but 75, 40, 110 fails. So the parishes must appear nearest first, in the
                // order of the array.
                Assert.Equal(parishes.OrderBy(at => at), parishes);

                Assert.Contains("[AMEN]", phone.Run("tap St. Brendan Parish"));
                screen = phone.Run("tap AMEN");
                Assert.Contains("tabs: *Home* | Pray | Resources | Give", screen);
                var bible = Path.Combine(state, "files", "Bible.db3");
                // Only the sizes are compared: the downloaded copy under files must match the
                // Bible.db3 kept for English under storage.
                Assert.True(File.Exists(bible) && new FileInfo(bible).Length == new FileInfo(Path.Combine(state, "storage", "en", "Bible.db3")).Length);

                var firestore = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
                // Single fails if no user, or more than one user, has this email.
                var user = firestore.List("users").Single(u => (string)u.Value["email"] == "anna@example.org").Value;
                Assert.Equal("st-brendan", (string)user["profile"]["homeParishId"]);
                Assert.Equal("springfield", (string)user["dioceseId"]);
                Assert.Equal("clare-walsh", (string)user["invitedById"]);
                // The invite's owner gets a userCount of exactly 1 from this one sign-up.
                Assert.Equal(1, (int)firestore.Get("userStats/clare-walsh")["userCount"]);
                phone.Stop();
            }
            finally
            {
                // The state folder is deleted even when an assertion fails.
                Directory.Delete(state, true);
            }
        }
    }
}
