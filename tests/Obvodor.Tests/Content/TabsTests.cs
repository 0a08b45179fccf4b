/*
 * Checks the home, resources and give tabs through Phone commands, mostly by reading the screen
 * text. The order of items is checked by comparing their IndexOf positions in that text. For
 * giving, the test also reads the user document that the app writes to Firestore.
 */
using System;
using System.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The home, resources and give tabs.
    /// </summary>
    [Collection("Phone")]
    public class TabsTests
    {
        [Fact]
        public void TheHomeTabListsANewGoalAndTheResourceLastUsed()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tap New goal");
            phone.Run("type 1 = Pray daily");
            var screen = phone.Run("tap Save");
            Assert.Contains("Pray daily (tap)", screen);
            Assert.DoesNotContain("You haven't set any goals yet.", screen);

            phone.Run("tab Resources");
            phone.Run("tap Catechism");
            phone.Run("back");
            // Opening a resource and leaving it is enough for the resource to appear on the home
            // tab.
            screen = phone.Run("tab Home");
            Assert.Contains("(image https://assets.example/resources/catechism.jpg) (tap)\nCatechism", screen);
            Assert.DoesNotContain("The resources you use will show up here.", screen);
            // Tapping the resource tile on home switches tabs, and the name between stars marks
            // the selected tab.
            Assert.Contains("tabs: Home | Pray | *Resources* | Give", phone.Run("tap Resources"));
        }

        /// <summary>
        /// The prayer row: the rosary, the chaplet and the stations, then the prayers last prayed, then the prayers
        /// of the index by title.
        /// </summary>
        [Fact]
        public void ResourceTilesOpenTheirPagesAndThePrayerRowPutsRecentPrayersFirst()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            var screen = phone.Run("tab Resources");
            // Each title is searched with a leading newline so that it only matches at the start
            // of a line; the whole screen is passed as the failure message.
            Assert.True(screen.IndexOf("\nStations") < screen.IndexOf("\nAct of Contrition") && screen.IndexOf("\nAct of Contrition") < screen.IndexOf("\nOur Father"), screen);

            Assert.Contains("(AdorecastPage)", phone.Run("tap Adoration"));
            Assert.Contains("(AdorecastViewPage)", phone.Run("tap adorecast_preview"));
            phone.Run("back");
            phone.Run("back");
            Assert.Contains("Our Father, who art in heaven", phone.Run("tap Our Father"));
            screen = phone.Run("back");
            // After Our Father has been prayed, it moves ahead of Act of Contrition in the prayer
            // row.
            Assert.True(screen.IndexOf("\nOur Father") < screen.IndexOf("\nAct of Contrition"), screen);
            // Splitting on the full line gives two pieces only when the line occurs once, so the
            // recent entry and the index entry are not both listed.
            Assert.Equal(2, screen.Split("\nOur Father\n").Length);
        }

        [Fact]
        public void GivingStoresANonceOnTheUserAndInvitingOpensTheInvitePopup()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Give");
            phone.Run("tap ♥");

            // The registered Firestore service is cast to the host class so the test can read
            // documents from it directly.
            var firestore = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
            var user = firestore.Get("users/" + phone.Auth.CurrentUser.Uid);
            // When the donation map is missing, ?. yields null, the cast gives a null string and
            // TryParse returns false; the user document is then printed as the failure message.
            Assert.True(Guid.TryParse((string)user["donation"]?["nonce"], out _), user.ToString());

            Assert.Contains("(AppInvitePage)", phone.Run("tap Invite a friend"));
            Assert.Contains("(GivePage)", phone.Run("back"));
        }
    }
}
