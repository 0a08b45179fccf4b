/*
 * Renders the Mass readings for one date as HTML in a WebView, and falls back to loading the
 * external readings site if anything fails. The readings come either from an asynchronous fetch by
 * date, which then calls Init, or from a MassReading passed in. Init looks up each citation in the
 * local Bible database and writes a heading, an in-app link and the verses for each one.
 * WebView_Navigating catches those links and hands them to the app's deep-link handler instead of
 * letting the WebView follow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Injections;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Bible
{

    public class ReadingsPage : ObvodorPage
    {

        private DateTime MassReadingDate { get; set; }
        private MassReading CurrentReading { get; set; }

        private WebView ReadingsWebView { get; set; }

        protected override string AppActivity => "readings";
        protected override PrayResource CurrentResource => new PrayResource.MassReadings();

        public ReadingsPage() : this(DateTime.Now) { }

        public ReadingsPage(DateTime date) : base(false)
        {
            MassReadingDate = date;
            // Init runs only after the fetch completes, so the page has no content until then.
            Device.BeginInvokeOnMainThread(async () => 
            { 
                CurrentReading = await MassReading.ReadingsForDate(date); 
                Init();
            });
        }

        public ReadingsPage(MassReading reading) : base(false)
        {
            CurrentReading = reading;
            // With a null reading the date falls back to now. Init then throws on CurrentReading
            // inside its try block, which leads to the web fallback for today.
            MassReadingDate = reading == null ? DateTime.Now : reading.Date;
            Init();
        }

        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Links built in Init point at this host. Cancelling keeps the WebView on the readings
            // page while the app opens the citation itself.
            if (e.Url.Contains("https://obvodor.example"))
            {
                App.OnLocalDeepLinkReceived(e.Url);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// The try block catches every failure in building the page, so any missing group, key or
        /// verse lookup error ends in the web fallback.
        /// </summary>
        public async void Init()
        {
            Analytics.TrackEvent("readings_read", new Dictionary<string, object> { { "readings_date", MassReadingDate.ToString("yyyy-MM-dd") } });
            
            ReadingsWebView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            ReadingsWebView.Navigating += WebView_Navigating;

            Content = ReadingsWebView;

            IsLoading = true;

            try
            {

                // Spanish always goes straight to the web fallback, which uses the Spanish path
                // there.
                if (App.CurrentLanguage == "es") { throw new Exception("Mass Readings not supported in Spanish."); }

                // Only reading group "0" is used. A name containing "Default" is replaced by the
                // generic localized title.
                Title = CurrentReading.ReadingGroups["0"].Name.Contains("Default") ? i18n.MassReadings : CurrentReading.ReadingGroups["0"].Name;

                var source = new HtmlWebViewSource();
                var body = "";

                // Keyed by reading type. Two readings with the same type make ToDictionary throw,
                // which leads to the fallback.
                var readings = CurrentReading.ReadingGroups["0"].Readings.Values.ToDictionary(r => r.Type, r => r);
                // Fixed display order. Types not in this list are never shown, and listed types
                // that are absent are skipped.
                var readingOrder = new List<string> { "Reading 1", "Psalm", "Reading 2", "Gospel" };


                foreach(var type in readingOrder)
                {
                    if (readings.ContainsKey(type))
                    {
                        var reading = readings[type];
                        var citations = reading.Citations.Values.ToList();

                        for (int i = 0; i < citations.Count; i++)
                        {
                            var currentCitation = citations[i];
                            var result = await App.BibleDatabase.GetCitation(currentCitation.Reference);

                            // A citation with no verses in the local database gets no heading or
                            // text at all.
                            if (result.Count <= 0)
                            {
                                continue;
                            }

                            // Every citation after the first is marked as an alternate. A Gospel
                            // with two citations shows "Gospel" and then "Gospel (Alternate)". The
                            // index also counts skipped citations, so if the first one is skipped,
                            // the second is still marked alternate.
                            var readingType = i > 0 ? reading.Type + " (" + i18n.Alternate + ")" : reading.Type;
                            // The CSS class drops spaces and lowercases the type, so "Reading 1"
                            // becomes "reading1".
                            body += $"<h3 class='reading-type {reading.Type.Replace(" ", "").ToLower()}'>{readingType}</h3>";
                            // The link path holds the book, the chapter and the first and last
                            // verse numbers found. Verses 3 to 9 of chapter 2 give
                            // .../bible/{book}/2/3/9.
                            body += $"<small class='citation'><a href='https://obvodor.example/bible/{result[0].book_id}/{result[0].chapter}/{result[0].verse_num}/{result[result.Count - 1].verse_num}'>{currentCitation.Reference}</a></small>";
                            body += $"<div class='clearfix'></div>";

                            foreach (var verse in result)
                            {
                                body += $"<sup id='citation-{verse.verse_num}' class='citation'>{verse.verse_num}</sup>";
                                body += $"<span id='verse-{verse.verse_num}' class='verse'>{verse.verse}</span>";
                            }

                            body += $"<div class='clearfix'></div>";
                        }

                    }
                }


                // The platform base URL lets the relative default.css and default.js resolve from
                // the app's bundled files.
                source.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
                source.Html = $@"
                <html>
                    <head>
                        <link rel='stylesheet' type='text/css' href='default.css'/>
                        <script type='text/javascript' src='default.js'></script>
                        <meta name='viewport' content='width=device-width, initial-scale=1.0'/>
                    </head>
                    <body>
                        <h1 style='text-align:center;'>{CurrentReading.Title}<h1/>
                        {body}
                    </body>
                </html>";

                ReadingsWebView.Source = source;

                IsLoading = false;

            }
            catch
            {
                // Only Spanish changes the path: it adds a language prefix and uses a different
                // folder name.
                var languagePrefix = App.CurrentLanguage == "es" ? "es/" : "";
                var folder = App.CurrentLanguage == "es" ? "lecturas" : "readings";
                // MMddyy gives six digits: month, day, then the two-digit year.
                ReadingsWebView.Source = $"http://bible.usccb.org/{languagePrefix}bible/{folder}/{MassReadingDate.ToString("MMddyy")}.cfm";
                // Here the loading indicator follows the WebView's own navigation events, because
                // the success path's IsLoading = false is not reached.
                ReadingsWebView.Navigating += (sender, e) => { IsLoading = true; };
                ReadingsWebView.Navigated += (sender, e) => { IsLoading = false; };
                Analytics.TrackEvent("readings_parse_failed", new Dictionary<string, object> { { "readings_date", MassReadingDate.ToString("yyyy-MM-dd") } });
                Title = i18n.MassReadings;
            }




        }
    }

}
