/*
 * These tests cover resource tiles: the prayer library with its search, the pope's tweets and the
 * Mass times finder. Each test reads the rendered screen text, using index positions where the
 * order of items matters.
 */
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The prayers of the app's language, the pope's tweets and the Mass times finder.
    /// </summary>
    [Collection("Phone")]
    public class PrayersTests
    {
        /// <summary>
        /// The list is sorted by title; a search filters the index of titles, and clearing it brings the list back.
        /// </summary>
        [Fact]
        public void ThePrayerLibraryListsSearchesAndOpensPrayers()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            var screen = phone.Run("tap All prayers");
            Assert.Contains("== Prayers (PrayersPage) ==", screen);
            // The index comparisons check that the titles are listed in alphabetical order.
            Assert.True(screen.IndexOf("- Act of Contrition") >= 0 && screen.IndexOf("- Act of Contrition") < screen.IndexOf("- Glory Be")
                && screen.IndexOf("- Glory Be") < screen.IndexOf("- Hail Mary") && screen.IndexOf("- Hail Mary") < screen.IndexOf("- Our Father"), screen);

            screen = phone.Run("type 1 = hail");
            Assert.Contains("- Hail Mary", screen);
            // The search narrows the list to matching titles.
            Assert.DoesNotContain("- Our Father", screen);
            screen = phone.Run("tap Hail Mary");
            Assert.Contains("(PrayerDetailsPage)", screen);
            Assert.Contains("Hail Mary, full of grace", screen);
            phone.Run("back");
            // An empty search brings the full list back.
            Assert.Contains("- Our Father", phone.Run("type 1 ="));
        }

        [Fact]
        public void ThePopesTweetsAreListed()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            var screen = phone.Run("tap Pope Tweets");
            Assert.Contains("== Pope Tweets (PopeTweetsPage) ==", screen);
            Assert.Contains("- Rejoice in the Lord always.", screen);
            Assert.Contains("- Prayer is the breath of the soul.", screen);
        }

        [Fact]
        public void TheMassTimesOfAChurchNearATownAreFound()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            phone.Run("tap Mass Times");
            // The city search may raise an alert first. It is dismissed only when it shows.
            if (phone.Run("type Enter your city = Spring").Contains("-- alert:"))
                phone.Run("answer OK");
            var screen = phone.Run("tap Springfield, IL, USA");
            // The churches near the chosen town must appear in exactly this order.
            Assert.True(screen.IndexOf("- St. Brendan") >= 0 && screen.IndexOf("- St. Brendan") < screen.IndexOf("- Holy Family") && screen.IndexOf("- Holy Family") < screen.IndexOf("- St. Anne"), screen);
            // Tapping a church shows its Mass times in an alert titled with its name.
            Assert.Contains("-- alert: St. Brendan --\nSaturday 5:00 PM Mass / Sunday 9:00 AM Mass", phone.Run("tap St. Brendan"));
        }
    }
}
