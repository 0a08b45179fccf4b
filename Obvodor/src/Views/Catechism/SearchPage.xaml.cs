/*
 * Searches the catechism by scraping HTML result pages and lists the hits, loading further pages
 * as the last row scrolls into view. The static SearchAsync turns one result page into
 * SearchResult rows and tags the last row with the next page's address. The ItemAppearing handler
 * follows that tag, and TableOfContentsPage reuses the same method. A number typed in the bar
 * becomes a single go-to row, and EnteredParagraph carries that number from the text-changed
 * handler to the search command. Opening a paragraph first resolves its page URL through
 * UrlFromParagraphAsync and then pushes WebContentPage.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Obvodor.Framework;
using Obvodor.Models.Catechism;
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Catechism
{
    public class SearchPage : ObvodorPage
    {
        private const string SearchDomain = "http://ccc.scborromeo.org.master.com";
        private const string EnSearchPath = "http://ccc.scborromeo.org.master.com/texis/master/search/?s=SS&q=";

        public Xamarin.Forms.SearchBar SearchBar;
        public Xamarin.Forms.ListView ResultsList;
        public ObservableCollection<SearchResult> Results;
        private int EnteredParagraph;

        protected override string AppActivity => "catechism";
        protected override Models.PrayResource CurrentResource => new Models.PrayResource.Catechism();

        public static async Task<List<SearchResult>> SearchAsync(string query, string url = null)
        {
            List<SearchResult> results = new List<SearchResult>();

            // A caller-supplied url (a next-page link) wins; otherwise the query is URL-encoded
            // onto the search path, e.g. 'holy spirit' becomes q=holy+spirit.
            url = url ?? EnSearchPath + HttpUtility.UrlEncode(query);
            var html = await API.MakeRequest(url);
            string nextPage = null;

            // The href before the 'next>>' marker is relative, so it is prefixed with SearchDomain
            // below; with no such link nextPage stays null.
            Match nextPageMatch = new Regex(@"<a href=""([\S]+)"".*next</font>&gt;&gt;", RegexOptions.IgnoreCase).Match(html);

            if (nextPageMatch.Success)
            {
                nextPage = SearchDomain + nextPageMatch.Groups[1].Value;
            }

            // Each match yields a paragraph number in group 1 and the text between the next two
            // <BR> tags in group 2. Singleline lets the snippet span line breaks, and a page with
            // no match returns an empty list.
            MatchCollection ms = new Regex(@"paragraph # ([\d]+).*?<BR>(.*?)<BR>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Matches(html);

            foreach (Match m in ms)
            {
                string paragraph = m.Groups[1].Value;
                // Removes bold tags and any edition header with its trailing number from the
                // snippet.
                string snippet = Regex.Replace(m.Groups[2].Value, @"(CATECHISM OF THE CATHOLIC CHURCH SECOND EDITION [\d]+)|(</?b>)", "", RegexOptions.IgnoreCase);

                // Only the last match, compared by reference with the collection's final item,
                // carries the next-page link. For example, ten hits plus a next link give
                // LoadMoreUrl on row 10 and null on rows 1 to 9.
                var loadMoreUrl = nextPage?.Length > 0 && m == ms[ms.Count - 1] ? nextPage : null;
                results.Add(new SearchResult { Query = query, Paragraph = paragraph, Snippet = snippet, LoadMoreUrl = loadMoreUrl });
            }

            return results;
        }

        public static async Task<string> UrlFromParagraphAsync(string paragraph)
        {
            var html = await API.MakeRequest("http://www.scborromeo.org/ccc/para/" + paragraph + ".htm");
            var regex = new Regex("a href=\"\\.\\.\\/([\\w\\.#]+)\".*?>Enter the Catechism", RegexOptions.IgnoreCase);
            var match = regex.Match(html);
            return match.Groups[1].Value;
        }

        public SearchPage() : base(false)
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);
            Title = Framework.i18n.Search;

            Analytics.TrackEvent("catechism_searched");

            Results = new ObservableCollection<SearchResult>();

            ResultsList = new Xamarin.Forms.ListView
            {
                ItemsSource = Results,
                ItemTemplate = new DataTemplate(typeof(SearchResultCell)),
                HasUnevenRows = true
            };

            SearchBar = new Xamarin.Forms.SearchBar
            {
                Placeholder = Framework.i18n.CatechismSearchPlaceholder
            };

            SearchBar.TextChanged += SearchBar_TextChanged;

            Content = new StackLayout
            {
                Children =
                {
                    SearchBar,
                    ResultsList
                }
            };

            SearchBar.SearchCommand = new Command(async () => {
                Results.Clear();
                IsLoading = true;

                if (EnteredParagraph > 0)
                {
                    // The typed number is resolved to a page URL before navigating, and the bar's
                    // text is passed to WebContentPage with it.
                    string url = await UrlFromParagraphAsync(EnteredParagraph.ToString());
                    await Navigation.PushAsync(new WebContentPage(url, SearchBar.Text));
                    IsLoading = false;
                    return;
                }

                var searchResults = await SearchAsync(SearchBar.Text);
                IsLoading = false;
                foreach (var result in searchResults)
                    Results.Add(result);
            });

            ResultsList.ItemAppearing += async (_, e) => {
                var result = (SearchResult)e.Item;
                // When the last row appears and carries a next-page link, the next page is fetched
                // and appended. Its own last row then carries the following link, so pages chain
                // until one has none.
                if (e.ItemIndex == Results.Count - 1)
                {
                    if (result.LoadMoreUrl?.Length > 0)
                    {
                        IsLoading = true;
                        var searchResults = await SearchAsync(result.Query, result.LoadMoreUrl);
                        IsLoading = false;
                        foreach (var theResult in searchResults)
                            Results.Add(theResult);
                    }
                }
            };

            ResultsList.ItemTapped += async (_, e) => 
            {
                ResultsList.SelectedItem = null;
                var item = (SearchResult)e.Item;
                IsLoading = true;
                string url = await UrlFromParagraphAsync(item.Paragraph);
                IsLoading = false;
                await Navigation.PushAsync(new WebContentPage(url, SearchBar.Text));
            };
        } 


        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            Results.Clear();
            EnteredParagraph = 0;

            // After this handler EnteredParagraph is non-zero only for a number from 1 to
            // CatechismParagraphCount, which then appears as one go-to row in Results; other text
            // leaves it 0.
            if (int.TryParse(e.NewTextValue, out EnteredParagraph))
            {
                if (EnteredParagraph > 0 && EnteredParagraph <= Constants.Values.CatechismParagraphCount)
                {
                    var query = $"{ Framework.i18n.Paragraph } { EnteredParagraph}";
                    Results.Add(new SearchResult
                    {
                        CustomTitle = $"{Framework.i18n.GoTo} {query}",
                        Query = query,
                        Paragraph = EnteredParagraph.ToString()
                    });
                }
                else
                    EnteredParagraph = 0;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SearchBar.Focus();
        }
    }
}
