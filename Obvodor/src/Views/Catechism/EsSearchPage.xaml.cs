/*
 * Searches the catechism through a Firestore document. Submitting text writes an
 * ElasticSearchResult for the query and points a document view model at it, and the list fills
 * when that document's Results arrive. A number typed in the bar instead yields a single go-to row
 * and, on search, opens that paragraph directly. EnteredParagraph is the state shared by the
 * text-changed handler and the search command, so the handler must run before the command reads
 * it. Tapped rows open EsWebContentPage either by path or by paragraph number.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

using Xamarin.Forms;
using Mivitor.Xampfire.Firestore;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models.Catechism;
using Obvodor.Views.Components;
using System.Threading.Tasks;

namespace Obvodor.Views.Catechism
{
    public class EsSearchPage : ObvodorPage
    {
        public SearchBar SearchBar;
        public ListView ResultsList;
        protected override string AppActivity => "catechism";
        protected override Models.PrayResource CurrentResource => new Models.PrayResource.Catechism();

        private int EnteredParagraph;

        Mivitor.Xampfire.Firestore.ViewModels.DocumentViewModel<ElasticSearchResult> SearchViewModel { get; set; }

        /// <summary>
        /// Fetches the paragraph's HTML page and returns the first capture of the relative link
        /// that precedes the 'Enter the Catechism' text, without its leading ../; when nothing
        /// matches, the group value is an empty string.
        /// </summary>
        public static async Task<string> UrlFromParagraphAsync(string paragraph)
        {
            var html = await API.MakeRequest("http://www.scborromeo.org/ccc/para/" + paragraph + ".htm");
            var regex = new Regex("a href=\"\\.\\.\\/([\\w\\.#]+)\".*?>Enter the Catechism", RegexOptions.IgnoreCase);
            var match = regex.Match(html);
            return match.Groups[1].Value;
        }

        public EsSearchPage() : base(false)
        {
            Title = Framework.i18n.Search;
            Analytics.TrackEvent("catechism_searched");

            ResultsList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(SearchResultCell)),
                HasUnevenRows = true
            };

            SearchBar = new SearchBar
            {
                Placeholder = Framework.i18n.CatechismSearchPlaceholder
            };

            SearchViewModel = new Mivitor.Xampfire.Firestore.ViewModels.DocumentViewModel<ElasticSearchResult>(Framework.Google.Firebase.Firestore, documentId: null);
            // Runs on each document update. Only an update carrying Results fills the list, stops
            // listening and clears the loading flag, so an update without Results leaves IsLoading
            // set.
            SearchViewModel.Updated += (_, e) => 
            {
                if (e.Model?.Results != null)
                {
                    // Select is lazy, so each row's Query reads SearchBar.Text when the list
                    // enumerates the sequence, not when the update arrives.
                    ResultsList.ItemsSource = e.Model.Results.Select(p => new SearchResult
                    {
                        Snippet = p.Text,
                        Paragraph = p.Id.ToString(),
                        Query = SearchBar.Text,
                        Path = p.Path
                    });
                    SearchViewModel.StopListening();
                    IsLoading = false;
                }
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

            SearchBar.SearchCommand = new Command(async () =>
            {
                ResultsList.ItemsSource = null;
                IsLoading = true;

                // A positive value here means the last text change was an in-range paragraph
                // number, so the search is skipped and that paragraph opens directly.
                if (EnteredParagraph > 0)
                {
                    await Navigation.PushAsync(new EsWebContentPage(EnteredParagraph));
                    IsLoading = false;
                    return;
                }

                await SearchAsync(SearchBar.Text);
            });

            ResultsList.ItemTapped += async (_, e) =>
            {
                var item = (SearchResult)e.Item;
                ResultsList.SelectedItem = null;
                // Rows built from a typed number have no Path but a numeric Paragraph, so they
                // take the paragraph constructor; search hits carry a Path and use the path
                // constructor.
                if (item.Path == null && int.TryParse(item.Paragraph, out var paragraph))
                    await Navigation.PushAsync(new EsWebContentPage(paragraph));
                else
                    await Navigation.PushAsync(new EsWebContentPage(item.Path));
            };
        }

        /// <summary>
        /// Upserts a new ElasticSearchResult for the query and then sets the view model's
        /// DocumentId to its Id, which starts the Updated flow set up in the constructor.
        /// </summary>
        public async Task SearchAsync(string query, string url = null)
        {
            var searchResult = new ElasticSearchResult(query);
            await searchResult.UpsertAsync(false);
            SearchViewModel.DocumentId = searchResult.Id;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResultsList.ItemsSource = null;
            EnteredParagraph = 0;

            // TryParse writes 0 into EnteredParagraph on failure, so after this handler it is
            // non-zero only for an in-range number. For example, '25' gives one go-to row, while
            // 'faith', '0' or a value above CatechismParagraphCount leave it at 0 and the list
            // empty.
            if (int.TryParse(e.NewTextValue, out EnteredParagraph))
            {
                if (EnteredParagraph > 0 && EnteredParagraph <= Constants.Values.CatechismParagraphCount)
                {
                    var query = $"{ Framework.i18n.Paragraph } { EnteredParagraph}";
                    ResultsList.ItemsSource = new SearchResult[] { new SearchResult
                    {
                        CustomTitle = $"{Framework.i18n.GoTo} {query}",
                        Query = query,
                        Paragraph = EnteredParagraph.ToString()
                    }};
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
