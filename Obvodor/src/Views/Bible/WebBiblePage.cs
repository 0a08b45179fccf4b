using System;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Views.Components;

namespace Obvodor.Views.Bible
{
    /// <summary>
    /// Scripture shown online: the readings of a date, or a chapter, verse or verse range in the
    /// user's Bible version.
    /// </summary>
    public class WebBiblePage : WebViewPage
    {
        public WebBiblePage(DateTime date) : base()
        {
            Title = i18n.MassReadings;
            var folder = App.CurrentLanguage == "es" ? "es/bible/lecturas" : "bible/readings";
            WebView.Source = $"http://bible.usccb.org/{folder}/{date:MMddyy}.cfm";
        }

        public WebBiblePage(int bookId, string chapter, string verseStart = null, string verseEnd = null) : base()
        {
            var book = Models.Bible.Bible.Books.First(b => b.Id == bookId);
            Title = $"{book.Name} {chapter}";

            // Book name as written in the catalogue, e.g. "1 SAMUEL 3:4-10".
            var passage = $"{book.Abbreviations.Keys.First()} {chapter}"
                + (verseStart == null ? "" : $":{verseStart}")
                + (verseEnd == null ? "" : $"-{verseEnd}");
            var version = App.State.AuthUser?.Preferences.BibleVersion?.Key;
            WebView.Source = $"http://www.biblegateway.com/passage/?search={Uri.EscapeDataString(passage)}&version={version}";
        }
    }
}
