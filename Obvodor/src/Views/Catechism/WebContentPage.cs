/*
 * Shows catechism pages fetched from a remote site in a WebView, rewriting their HTML before
 * display. NavToPageAsync downloads a page and splits it at the third horizontal rule from the
 * end. The part before it is the text, and the part after it holds the notes and the previous/next
 * links that drive the two buttons. The text has its links made absolute, its note numbers
 * replaced by the note text, recognised references turned into links through TagIndex, and an
 * optional query highlighted. WebView_Navigating intercepts link taps. Cross-reference pages open
 * an action sheet through FetchAndDisplayCrossReferenceAsync, app links go to App, links to pages
 * under RootPath reload through NavToPageAsync, and any other http link opens in the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Models.Catechism;
using Obvodor.Views.Bible;
using Obvodor.Views.Catechism;
using Obvodor.Views.Components;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Catechism
{
    public class WebContentPage : ObvodorPage
    {
        /// <summary>
        /// Base prepended to relative paths. Containing it is also how WebView_Navigating decides a
        /// link stays inside this page.
        /// </summary>
        public const string RootPath = "http://www.scborromeo.org/ccc/";

        /// <summary>
        /// Inline styles that replace the site's mobile stylesheet link in NavToPageAsync. The
        /// query and citation classes match the spans that the page inserts.
        /// </summary>
        private const string Styles = @"<style>
            body {
	            margin-top: 0px;
	            padding: 0;
	            font-family: Arial, Helvetica, sans-serif;
            }

            a[href] {
                color: #007AFF;
            }

            h1 {
	            margin: 0;
	            padding: 0;
	            font-size: larger;
            }


            h2 {
	            margin: 0;
	            padding: 0;
	            font-size: large;
            }
 
            .credits {
	            font-size: small;  
	            color:#999999 !important;
            }

            .query {
                background-color: yellow;
            }

            .citation {
                color: #626262;
            }
            </style>";

        /// <summary>
        /// Appended last, and closes the body and html elements of the rewritten page.
        /// </summary>
        private const string FooterHtml = "<hr><span class='credits'>Copyright permission for posting of the english translation of the CATECHISM OF THE CATHOLIC CHURCH on the <a href= 'http://www.scborromeo.org/' class='credits'>St.Charles Borromeo Catholic Church</a> web site was granted by Amministrazione Del Patrimonio Della Sede Apostolica, case number 130389.<br /></span></body></html>";

        protected override string AppActivity => "catechism";

        protected override Models.PrayResource CurrentResource => new Models.PrayResource.Catechism();

        private Button PrevButton { get; set; }

        private Button NextButton { get; set; }

        private WebView WebView { get; set; }

        /// <summary>
        /// Builds a bar with three columns in the ratio 1:3:1, with Previous on the left and Next
        /// on the right, above a WebView that fills the rest. The buttons get their commands only
        /// once a page has been parsed.
        /// </summary>
        public WebContentPage() : base(false)
        {
            Title = i18n.Catechism;

            NavigationPage.SetBackButtonTitle(this, i18n.Back);

            WebView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var PrevNextLayout = new Grid 
            {
                Padding = new Thickness(10D, 0D),
            };

            // Set as dynamic resources so that the bar and button colours follow a theme change.
            PrevNextLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "TertiaryColor");

            PrevNextLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            PrevNextLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            PrevNextLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            PrevNextLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            PrevButton = new Button { Text = Obvodor.Resources.FontAwesome.ChevronLeft, FontFamily = Obvodor.Resources.FontAwesome.Font, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill };
            PrevButton.SetDynamicResource(Button.TextColorProperty, "TertiaryTextColor");

            NextButton = new Button { Text = Obvodor.Resources.FontAwesome.ChevronRight, FontFamily = Obvodor.Resources.FontAwesome.Font, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill };
            NextButton.SetDynamicResource(Button.TextColorProperty, "TertiaryTextColor");

            PrevNextLayout.Children.Add(PrevButton, 0, 0);
            PrevNextLayout.Children.Add(NextButton, 2, 0);

            var layout = new StackLayout
            {
                Children = { PrevNextLayout, WebView },
                Spacing = 0
            };

            Content = layout;

            WebView.Navigating += WebView_Navigating;
            WebView.Navigated += WebView_Navigated;
        }

        /// <summary>
        /// Checks run in this order: cross-reference page, app link, then any other http URL. For
        /// example, a URL ending in "cr/123.htm" yields the match "cr/123.htm" and opens the action
        /// sheet. Every handled case sets e.Cancel so the WebView itself loads nothing, while URLs
        /// without "http" are left to the WebView.
        /// </summary>
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var crossRefMatch = System.Text.RegularExpressions.Regex.Match(e.Url, @"cr\/\d+\.htm", RegexOptions.IgnoreCase).Groups[0].Value;
            if (!string.IsNullOrWhiteSpace(crossRefMatch))
            {
                FetchAndDisplayCrossReferenceAsync(crossRefMatch);
                e.Cancel = true;
            }
            else if (e.Url.Contains("https://obvodor.example"))
            {
                App.OnLocalDeepLinkReceived(e.Url);
                e.Cancel = true;
            }
            else if (e.Url.Contains("http"))
            {
                if (e.Url.Contains(RootPath))
                {
                    NavToPageAsync(e.Url);
                }
                else
                {
                    Browser.OpenAsync(new Uri(e.Url));
                }
                e.Cancel = true;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Clears the loading indicator once the WebView has loaded its HTML.
        /// </summary>
        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            IsLoading = false;
        }

        /// <summary>
        /// source may be a path relative to RootPath or a full URL. query, when given, is
        /// highlighted in the text.
        /// </summary>
        public WebContentPage(string source, string query = null) : this()
        {
            NavToPageAsync(source, query);
        }

        /// <summary>
        /// The paragraph number is turned into a page URL asynchronously through SearchPage, then
        /// loaded like a path.
        /// </summary>
        public WebContentPage(int paragraph, string query = null) : this()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var source = await SearchPage.UrlFromParagraphAsync(paragraph.ToString());
                NavToPageAsync(source, query);
            });
        }

        private async void NavToPageAsync(string source, string query = null)
        {
            IsLoading = true;

            // http://www.scborromeo.org/ccc//part1/sect1/chapter3/art4/p4.htm
            if (!source.Contains(RootPath))
            {
                // A source that already contains RootPath is used as it is.
                source = RootPath + source;
            }

            // The #anchor is stripped for the request. It is read again from source further down
            // to scroll the page.
            var html = await API.MakeRequest(SanitizeHash(source));

            Analytics.TrackEvent("catechism_read");

            // get rid of italics around Bible book abbreviations
            html = System.Text.RegularExpressions.Regex.Replace(html, @"(?:<em>|<i>)\s*(" + Models.Bible.Bible.BookAbbreviationsRegexPattern + @")\s*(?:</em>|</i>)\s*", (match) => { return match.Groups[1].Value + " "; }, RegexOptions.IgnoreCase);
            // RightToLeft returns matches from the end of the page, so hrMatches[2] is the third
            // rule counted from the bottom. With fewer than three rules, citationStart is -1 and
            // the page is shown without rewriting.
            var hrMatches = System.Text.RegularExpressions.Regex.Matches(html, @"(<p>)?\n?<hr\n?(<p>)?", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
            var citationStart = hrMatches.Count >= 3 ? hrMatches[2].Index : -1;

            var toParse = html;

            if (citationStart > 0)
            {
                toParse = toParse.Substring(0, citationStart);

                var citations = citationStart >= 0 ? html.Substring(citationStart) : "";

                var prevNext = html.Substring(citationStart);
                // Takes the href of the first anchor on a line that also contains "previous"; .*
                // does not cross newlines. With no such line, the path is empty.
                var prevPath = System.Text.RegularExpressions.Regex.Match(prevNext, @"<a href=""?([^\s""]+)""?.*previous", RegexOptions.IgnoreCase).Groups[1].Value;
                var nextPath = System.Text.RegularExpressions.Regex.Match(prevNext, @"<a href=""?([^\s""]+)""?.*next", RegexOptions.IgnoreCase).Groups[1].Value;

                // Previous is hidden when there is no link or when it points to the table of
                // contents page. Next is hidden only when its link is empty.
                PrevButton.IsVisible = prevPath?.Length > 0 && prevPath != "ccc_toc.htm";
                NextButton.IsVisible = nextPath?.Length > 0;

                // Each command captures its path; relative paths get RootPath prefixed in
                // NavToPageAsync.
                PrevButton.Command = new Command(() => NavToPageAsync(prevPath));
                NextButton.Command = new Command(() => NavToPageAsync(nextPath));

                // Adds a viewport meta tag just ahead of the closing head tag so the page scales
                // to the device width.
                toParse = toParse.Insert(toParse.IndexOf("</head>", StringComparison.InvariantCultureIgnoreCase) - 1, "<meta name='viewport' content='width=device-width, initial-scale=1.0'/>");
                toParse = toParse.Replace(@"<link href=""../css/mobile.css"" rel=""stylesheet"" type=""text/css"" />", Styles);

                // Any href or src value without "http" is rewritten as an absolute URL under the
                // site root; for example, href=p5.htm becomes that root followed by "p5.htm" in
                // quotes. The page is loaded later without a BaseUrl, so these links depend on
                // this rewrite.
                toParse = System.Text.RegularExpressions.Regex.Replace(toParse, @"(href|src)=""?([^\s"">]+)""?", (match) =>
                {
                    var path = match.Groups[2].Value;
                    if (!path.Contains("http"))
                    {
                        return match.Groups[1].Value + @"=""http://www.scborromeo.org/ccc/" + path + @"""";
                    }
                    else
                    {
                        return match.Value;
                    }
                }, RegexOptions.IgnoreCase);

                // Each superscript number n is looked up as a line in the notes that starts with
                // "n ". Its text, minus a trailing period or tag, is inlined in parentheses; for
                // example, <sup>12</sup> becomes the text of note 12. When no line matches, the
                // parentheses stay empty.
                toParse = System.Text.RegularExpressions.Regex.Replace(toParse, @"<sup>(\d+)</sup>", (match) =>
                {
                    var citation = System.Text.RegularExpressions.Regex.Match(citations, @"^\s*?" + match.Groups[1].Value + @" (.*?)\.?\s?(?:<[a-z ]+/?>)?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    return @" <span class=""citation"">(" + citation.Groups[1].Value + @")</span>";
                }, RegexOptions.IgnoreCase);

                // Matches runs of text that contain no angle brackets or line breaks, so only
                // visible text is changed and tags keep their markup.
                toParse = System.Text.RegularExpressions.Regex.Replace(toParse, @"((?:^|\n)|>)([^<>\r\n]+)(<|(?:$|\r))", (match) => 
                {
                    var before = match.Groups[1].Value;
                    var middle = match.Groups[2].Value;
                    var after = match.Groups[3].Value;

                    var tags = TagIndex.ParseTags(middle, allowUrls: false);

                    // Tags are inserted from the last one to the first, so adding markup at a
                    // later offset leaves the Start and End of earlier tags valid.
                    tags.Reverse(); 

                    foreach (var tag in tags)
                    {
                        if (tag.Tag.ToLower() != "catechism")
                        {
                            middle = middle.Insert(tag.End, "</a>");
                            middle = middle.Insert(tag.Start, "<a href=\"" + tag.DeepLinkUrl + "\">");
                        }
                    }

                    // The query is escaped to a literal and matched case-insensitively. q.Value
                    // keeps the text's own casing inside the highlight span.
                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        middle = System.Text.RegularExpressions.Regex.Replace(middle, System.Text.RegularExpressions.Regex.Escape(query), (q) => 
                        {
                            return @"<span class=""query"">" + q.Value + @"</span>";
                        }, RegexOptions.IgnoreCase);
                    }

                    return before + middle + after;
                }, RegexOptions.IgnoreCase);

                // The anchor is taken from the unsanitised source; for example, "p4.htm#123" gives
                // "123". The script then scrolls the first element with that name into view.
                var anchorMatch = System.Text.RegularExpressions.Regex.Match(source, @"#([\w]+)$", RegexOptions.Multiline);
                var anchor = anchorMatch.Groups[1].Value;

                if (anchor?.Length > 0)
                {
                    toParse += "<script>(function() { document.getElementsByName('" + anchor + "')[0].scrollIntoView(); })();</script>";
                }

                toParse += FooterHtml;
            }

            // The HTML is loaded with no BaseUrl.
            WebView.Source = new HtmlWebViewSource { Html = toParse };
            IsLoading = false;
        }

        /// <summary>
        /// Fetches the cross-reference page and collects every link of the form "../path" followed
        /// by a number into an entry "CCC n" mapped to that path. It shows the entries as an action
        /// sheet and pushes a new WebContentPage for the one chosen.
        /// </summary>
        private async void FetchAndDisplayCrossReferenceAsync(string source)
        {
            IsLoading = true;

            var html = await API.MakeRequest($@"{RootPath}/{source}");

            IsLoading = false;

            Dictionary<string, string> crossRefs = new Dictionary<string, string>();

            var regex = new System.Text.RegularExpressions.Regex(@"a href=""\.\.\/([\w\.#]+)"".*?>(\d+)", RegexOptions.IgnoreCase);
            foreach (System.Text.RegularExpressions.Match Match in regex.Matches(html))
            {
                crossRefs.Add("CCC " + Match.Groups[2].Value, Match.Groups[1].Value);
            }

            var result = await DisplayActionSheet(i18n.CrossReferences, i18n.Cancel, null, crossRefs.Keys.ToArray<string>());

            // Cancel or dismissal returns the cancel text or null, and neither is a key, so
            // nothing is opened.
            if (result != null && crossRefs.ContainsKey(result))
            {
                await Navigation.PushAsync(new WebContentPage(crossRefs[result]));
            }
        }

        /// <summary>
        /// Removes a trailing "#word" anchor, so "p4.htm#123" becomes "p4.htm". An anchor that is
        /// not at the end, or that has non-word characters, is left in place.
        /// </summary>
        private string SanitizeHash(string source)
        {
            return System.Text.RegularExpressions.Regex.Replace(source, @"#([\w]+)$", "");
        }
    }
}
