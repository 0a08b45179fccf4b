using System;
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The Bible read from the database downloaded at the home tabs (the default version), or online (another
    /// version), and the day's Mass readings.
    /// </summary>
    [Collection("Phone")]
    public class BibleTests
    {
        /// <summary>
        /// The sample Bible holds John 1 only: chapter 3 falls back to chapter 1, and there is no next chapter.
        /// </summary>
        [Fact]
        public void ABooksChapterIsReadFromTheDownloadedBible()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            Assert.Contains("- John\n", phone.Run("tap Bible"));
            Assert.Contains("- Chapter 21", phone.Run("tap John"));
            var screen = phone.Run("tap Chapter 3");
            Assert.Contains("== John (BookChapterPage) ==", screen);
            Assert.Contains("Chapter 1\n", screen);
            Assert.Contains("(web) In the beginning was the Word", screen);
            Assert.Contains("Chapter 1\n", phone.Run("tap {ChevronRight}"));
        }

        [Fact]
        public void AChapterOfAnotherVersionIsReadOnline()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tap {UserCircle}");
            phone.Run("tap King James Version");
            phone.Run("tap Douay-Rheims");
            phone.Run("tap Save");
            phone.Run("tab Resources");
            phone.Run("tap Bible");
            phone.Run("tap John");
            var screen = phone.Run("tap Chapter 3");
            Assert.Contains("== John 3 (WebBiblePage) ==", screen);
            Assert.Contains("(web http://www.biblegateway.com/passage/?search=JOHN%203&version=DRA)", screen);
        }

        [Fact]
        public void TheMassReadingsTileOpensTodaysReadings()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            var screen = phone.Run("tap Mass Readings");
            Assert.Contains("(web http://bible.usccb.org/bible/readings/" + DateTime.Now.ToString("MMddyy") + ".cfm)", screen);
        }
    }
}
