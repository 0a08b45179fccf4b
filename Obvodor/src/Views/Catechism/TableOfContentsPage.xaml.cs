/*
 * Shows the catechism's table of contents and doubles as its search page: entries open web pages,
 * and searched text is either resolved as a paragraph number or sent as a Firestore search. A
 * search writes an ElasticSearchResult document and points SearchViewModel at it. The Updated
 * handler then swaps the list's ItemsSource from the contents entries to the mapped hits, and
 * clearing the search bar swaps it back. OpenPage chooses the Spanish or default web page by the
 * app's current language.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using Mivitor.Xampfire.Firestore.ViewModels;

using Obvodor.Framework;
using Obvodor.Models.Catechism;
using Obvodor.Models;
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace Obvodor.Views.Catechism
{
    public class TableOfContentsPage : Views.CustomRenderers.SearchablePage
    {
        public ObservableCollection<SearchResult> Results;
        private Xamarin.Forms.ListView TocList { get; set; }
        protected override string AppActivity => "catechism";
        protected override Models.PrayResource CurrentResource => new Models.PrayResource.Catechism();

        Mivitor.Xampfire.Firestore.ViewModels.DocumentViewModel<ElasticSearchResult> SearchViewModel { get; set; }

        public override string SearchBarPlaceholder => Framework.i18n.CatechismSearchPlaceholder;

        public TableOfContentsPage()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Automatic);

            Title = Framework.i18n.Catechism;
            Analytics.TrackEvent("catechism_opened");
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Framework.i18n.Back);

            TocList = new Xamarin.Forms.ListView
            {
                HasUnevenRows = true,
                ItemsSource = Models.Catechism.Catechism.Entries,
                ItemTemplate = new ToCTemplateSelector()
            };

            TocList.ItemTapped += (sender, e) => {
                TocList.SelectedItem = null;
                // Contents entries open without a query; search hits pass the current search text
                // along.
                switch (e.Item)
                {
                    case TocEntry toc:
                        OpenPage(toc.Path);
                        break;
                    case SearchResult result:
                        OpenPage(result.Path, SearchBarText);
                        break;
                }
            };

            TocList.ItemAppearing += async (sender, e) => {
                // Paging applies only while the list is bound to the Results collection. It reuses
                // SearchPage.SearchAsync to fetch and append the next page when the last row with
                // a next-page link appears.
                if (TocList.ItemsSource == Results)
                {
                    var result = (SearchResult)e.Item;
                    if (e.ItemIndex == Results.Count - 1)
                    {
                        if (result.LoadMoreUrl?.Length > 0)
                        {
                            IsLoading = true;
                            var searchResults = await SearchPage.SearchAsync(result.Query, result.LoadMoreUrl);
                            IsLoading = false;
                            foreach (var theResult in searchResults)
                                Results.Add(theResult);
                        }
                    }
                }
            };

            SearchViewModel = new Mivitor.Xampfire.Firestore.ViewModels.DocumentViewModel<ElasticSearchResult>(Framework.Google.Firebase.Firestore, documentId: null);
            SearchViewModel.Updated += (_, e) => 
            {
                // An update with no Results yet is ignored; an empty Results list clears the view
                // and shows a no-results alert.
                if (e.Model?.Results == null)
                    return;

                if (e.Model.Results.Count > 0)
                {
                    TocList.ItemsSource = e.Model.Results.Select(p => new SearchResult
                    {
                        Snippet = p.Text,
                        Paragraph = p.Id.ToString(),
                        Query = SearchBarText,
                        Path = p.Path
                    });
                    SearchViewModel.StopListening();
                    IsLoading = false;
                }
                else
                {
                    TocList.ItemsSource = null;
                    DisplayAlert(Framework.i18n.NoResultsFound, Framework.i18n.TryDifferentSearch, Framework.i18n.Ok);
                }
            };
            Content = TocList;
        }

        private void OpenPage(string path, string query = null)
        {
            // For the Spanish language the query is not passed on, because EsWebContentPage takes
            // only a path.
            Xamarin.Forms.Page pg = App.CurrentLanguage == "es" ? (Xamarin.Forms.Page)new EsWebContentPage(path) : (Xamarin.Forms.Page)new WebContentPage(path, query);
            Navigation.PushAsync(pg);
        }

        public override async void OnSearchBarSearched(string text)
        {
            // Numeric text is treated as a paragraph number: 1 to CatechismParagraphCount looks up
            // its Path and opens it, while '0' or '-4' parse but fail the range check and show an
            // alert. Any other text starts a Firestore search.
            if (int.TryParse(text, out int paragraph))
            {
                if (paragraph > 0 && paragraph <= Constants.Values.CatechismParagraphCount)
                {
                    var p = await Paragraph.GetAsync(paragraph);
                    OpenPage(p.Path, text);
                }
                else
                    await DisplayAlert(Framework.i18n.ParagraphSearch, Framework.i18n.ParagraphOutOfRange, Framework.i18n.Ok);
            }
            else
                await SearchAsync(text);
        }

        public override void OnSearchBarTextChanged(string text)
        {
            // Only an emptied bar restores the contents entries; other edits keep whatever the
            // list shows until a search runs.
            if (text.Length == 0)
                TocList.ItemsSource = Models.Catechism.Catechism.Entries;
        }

        /// <summary>
        /// Upserts a query document and points the view model at its Id, which drives the Updated
        /// handler in the constructor.
        /// </summary>
        public async Task SearchAsync(string query, string url = null)
        {
            var searchResult = new ElasticSearchResult(query);
            await searchResult.UpsertAsync(false);
            SearchViewModel.DocumentId = searchResult.Id;
        }
    }
}
