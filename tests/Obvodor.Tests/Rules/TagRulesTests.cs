using System.Collections.Generic;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Xunit;
using static Obvodor.Models.Globals;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// What in a post, message or catechism text becomes a tappable link, and where it leads; and the catalogue of
    /// books that citations and the Bible's pages rest on.
    /// </summary>
    [Collection("Phone")]
    public class TagRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;

        public TagRulesTests(AtHome home) => this.home = home;

        List<TagIndex> Parse(string text, bool allowUrls = false, bool allowGlobalDeeplinks = false,
            Dictionary<string, string> customLinks = null, string lang = "en", List<string> exclusions = null)
        {
            List<TagIndex> tags = null;
            home.Phone.Do(() => tags = TagIndex.ParseTags(text, allowUrls, allowGlobalDeeplinks, customLinks, lang, exclusions: exclusions));
            return tags;
        }

        static Dictionary<string, string> Links(List<TagIndex> tags) => tags.ToDictionary(t => t.Tag, t => t.DeepLinkUrl);

        [Fact]
        public void MarkdownLinksWebAddressesMailAndPhoneNumbersBecomeLinks()
        {
            var text = "[Schedule](/masstimes) and [our site](https://obvodor.example/about): give at https://give.example/?u={userId} "
                + "or write anna@example.org\nOffice: 217-555-0100\n217-555-0199 after five";

            var tags = Parse(text, allowUrls: true);

            var links = Links(tags);
            Assert.Equal("https://obvodor.example/masstimes", links["Schedule"]);
            Assert.Equal("https://obvodor.example/about", links["our site"]);
            // Offsets are in the text as shown, with each link collapsed to its text.
            Assert.Equal((13, 21), tags.Where(t => t.Tag == "our site").Select(t => (t.Start, t.End)).Single());
            Assert.Equal("https://give.example/?u=" + App.State.AuthUser.Id, links["https://give.example/?u={userId}"]);
            Assert.Equal("mailto://anna@example.org", links["anna@example.org"]);
            // A phone number is a link only at the end of its line.
            Assert.Equal("tel://217-555-0100", links["217-555-0100"]);
            Assert.Equal(5, tags.Count);

            // Brackets around a link stay out of it, and a link one space after another is found too.
            Assert.Equal(Enumerable.Repeat("mailto://anna@example.org", 3),
                Parse("(anna@example.org) anna@example.org anna@example.org", allowUrls: true).Select(t => t.DeepLinkUrl));

            var shown = TagIndex.StripMarkdown(text);
            Assert.Equal("Schedule and our site", shown.Substring(0, 21));
            Assert.True(DeepLink.Parse(links["Schedule"]).Success);
        }

        [Fact]
        public void MysteriesPrayersCustomAndGlobalLinksAreFoundAndExclusionsLeftOut()
        {
            var news = new DeeplinkObj { Tag = "Parish news", Url = "https://obvodor.example/news/{userId}" };
            App.State.Globals.DeepLinks.Add(news);
            try
            {
                var tags = Parse("Pray the Third Glorious Mystery, the Sorrowful Mysteries and the Live Rosary. "
                        + "Then an Our Father and a Hail Mary. Parish news is out: see the FAQ.",
                    allowGlobalDeeplinks: true, customLinks: new Dictionary<string, string> { ["help/faq"] = "FAQ" },
                    exclusions: new List<string> { "hail mary" });

                var links = Links(tags);
                Assert.Equal("https://obvodor.example/rosary/glorious/43", links["Third Glorious Mystery"]);
                Assert.Equal("https://obvodor.example/rosary/sorrowful/77", links["Sorrowful Mysteries"]);
                Assert.Equal("https://obvodor.example/rosary/live", links["Live Rosary"]);
                Assert.Equal("https://obvodor.example/prayers/ourFather", links["Our Father"]);
                Assert.Equal("https://obvodor.example/help/faq", links["FAQ"]);
                Assert.Equal("https://obvodor.example/news/" + App.State.AuthUser.Id, links["Parish news"]);
                Assert.Equal(6, tags.Count);
            }
            finally
            {
                App.State.Globals.DeepLinks.Remove(news);
            }
        }

        [Fact]
        public void CitationsAreReadInTheTextsOwnLanguage()
        {
            var english = Links(Parse("Read John 3 and 1 Cor 13:4-7"));
            Assert.Equal("https://obvodor.example/bible/50/3", english["John 3"]);
            Assert.Equal("https://obvodor.example/bible/53/13/4/7", english["1 Cor 13:4-7"]);

            // A Spanish post, written while the app is in English; its index of prayers has no Spanish entries.
            var spanish = Links(Parse("Lee Juan 3:16 y Hch 2:1-4. Ayuda aquí.", customLinks: new Dictionary<string, string> { ["ayuda"] = "Ayuda" }, lang: "es"));
            Assert.Equal("https://obvodor.example/bible/50/3/16", spanish["Juan 3:16"]);
            Assert.Equal("https://obvodor.example/bible/51/2/1/4", spanish["Hch 2:1-4"]);
            Assert.Equal("https://obvodor.example/ayuda", spanish["Ayuda"]);
        }
    
        [Fact]
        public void TheBibleHoldsTheSeventyThreeBooksOfTheCatholicCanonInBothLanguages()
        {
            int[] Chapters(string lang)
            {
                int[] counts = null;
                home.Phone.Do(() =>
                {
                    var was = App.State.AuthUser.Profile.ApplicationLanguage;
                    App.State.AuthUser.Profile.ApplicationLanguage = lang;
                    Assert.Equal(Enumerable.Range(1, 73), Bible.Books.Select(b => b.Id));
                    Assert.Equal(Bible.Books.Select(b => b.Name), Bible.BookNames);
                    counts = Bible.Books.Select(b => b.ChapterCount).ToArray();
                    App.State.AuthUser.Profile.ApplicationLanguage = was;
                });
                return counts;
            }

            var english = Chapters("en");
            Assert.Equal(english, Chapters("es"));
            Assert.Equal(1334, english.Sum());
            // Esther with the Greek additions, the Song of Songs, Daniel with its additions, Baruch, Joel and Malachi,
            // numbered as the offline Bible is.
            Assert.Equal(new[] { 16, 8, 14, 6, 3, 4 }, new[] { 19, 26, 34, 32, 36, 46 }.Select(id => english[id - 1]));
        }
    }
}
