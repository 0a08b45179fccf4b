/*
 * These tests cover the English catechism, opened from its contents, by paragraph number, by a
 * word search and by a deep link, and the Spanish contents shown once the profile language is
 * Spanish. The web pages report which paragraph they show as "(web) N", which is how the tests
 * follow the page turns. The word search is checked through the document the app writes to the
 * "search" collection.
 */
using System.Linq;
using Obvodor.Host.Firebase;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Content
{
    /// <summary>
    /// The catechism read from the web site (www.scborromeo.org) and searched through the search documents.
    /// </summary>
    [Collection("Phone")]
    public class CatechismTests
    {
        /// <summary>
        /// Chapter One opens at paragraph 27. The next page starts at 50, and going back returns to
        /// 27.
        /// </summary>
        [Fact]
        public void AChapterOfTheContentsOpensItsPageWhosePreviousAndNextButtonsTurnIt()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            Assert.Contains("- Chapter One: Man's Capacity for God", phone.Run("tap Catechism"));
            var screen = phone.Run("tap Chapter One");
            Assert.Contains("(WebContentPage)", screen);
            Assert.Contains("(web) 27", screen);
            Assert.Contains("(web) 50", phone.Run("tap {ChevronRight}"));
            Assert.Contains("(web) 27", phone.Run("tap {ChevronLeft}"));
        }

        /// <summary>
        /// A number opens its paragraph, a number past the last paragraph is refused, and words are searched (none
        /// found: an alert).
        /// </summary>
        [Fact]
        public void TheCatechismSearchFindsParagraphsByNumberAndByWords()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tab Resources");
            phone.Run("tap Catechism");
            var screen = phone.Run("type 1 = 50");
            Assert.Contains("(WebContentPage)", screen);
            Assert.Contains("(web) 50", screen);
            phone.Run("back");
            // The check on a typed number happens before any page opens. 2866 is one past the last
            // paragraph, 2865, so it is refused with an alert.
            Assert.Contains("-- alert: Search by paragraph number --", phone.Run("type 1 = 2866"));
            phone.Run("answer OK");

            screen = phone.Run("type 1 = soul");
            Assert.Contains("- What is man? Man is a creature composed of body and soul", screen);
            Assert.Contains("  Paragraph #50", screen);
            // The search is queued as a document in the "search" collection, and `Single` requires
            // that exactly one search was made for "soul".
            var firestore = (Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>();
            var search = firestore.List("search").Single().Value;
            Assert.Equal("catechism-en", (string)search["request"]["index"]);
            Assert.Contains("(web) 27", phone.Run("tap Paragraph #27"));
            phone.Run("back");
            // A word with no hits raises an alert instead of showing an empty list.
            Assert.Contains("-- alert: No Results Found --", phone.Run("type 1 = zebra"));
        }

        [Fact]
        public void InSpanishTheCatechismTileOpensTheSpanishContentsAndAChapterItsPage()
        {
            using var home = new AtHome();
            var phone = home.Phone;
            phone.Run("tap {UserCircle}");
            phone.Run("pick 1 = Spanish");
            // Saving Spanish relabels the home tabs at once.
            Assert.Contains("tabs: *Inicio* | Rezar | Recursos | Donar", phone.Run("tap Save"));
            phone.Run("tab Recursos");
            Assert.Contains("- Capítulo primero: El hombre es «capaz» de Dios", phone.Run("tap Catecismo"));
            var screen = phone.Run("tap Capítulo primero");
            Assert.Contains("== Catecismo (EsWebContentPage) ==", screen);
            // The Spanish chapter opens a separate page type pointing at the external Spanish
            // text.
            Assert.Contains("(web http://www.intratext.com/IXT/ESL0022/_P4.HTM)", screen);
        }

        [Fact]
        public void ACatechismLinkOpensThePageOfItsParagraph()
        {
            using var home = new AtHome();
            // The paragraph number in the link selects the page, here the one beginning at 50.
            var screen = home.Phone.Run("open https://obvodor.example/catechism/50");
            Assert.Contains("== Catechism (WebContentPage) ==", screen);
            Assert.Contains("(web) 50", screen);
        }
    }
}
