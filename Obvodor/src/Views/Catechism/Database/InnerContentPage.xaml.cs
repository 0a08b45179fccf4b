/*
 * Shows a search bar above a list of catechism paragraph results. Submitting or typing runs a
 * database search once the raw text reaches three characters. Tapping a result opens it in an
 * InnerContentPage along with the current search text.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Obvodor.Models.Catechism.Database;

namespace Obvodor.Views.Catechism.Database
{
    public class SearchPage : Views.Components.ObvodorPage
    {
        public SearchBar searchBar;
        public Grid grid;
        public ListView listView;

        /// <summary>
        /// The layout is two auto-height rows in one star-width column: the search bar goes in row
        /// 0 and the result list in row 1.
        /// </summary>
        public SearchPage() : base(false)
        {
            Title = Framework.i18n.Search;
            grid = new Grid();
            listView = new ListView();
            searchBar = new SearchBar();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(searchBar, 0, 0);
            grid.Children.Add(listView, 0, 1);
            Content = grid;

            Init();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including the return from a tapped result, so the
            // search bar has input focus again.
            searchBar.Focus();
        }

        public void Init()
        {
            // One command serves both the search key and every text change. The value passed by
            // TextChanged is ignored, because _SearchAsync reads searchBar.Text itself.
            Command searchCommand = new Command(async () => await _SearchAsync());
            searchBar.SearchCommand = searchCommand;
            searchBar.TextChanged += (sender, e) =>
            {
                searchCommand.Execute(e.NewTextValue);
            };
            listView.ItemTapped += (sender, e) =>
            {
                var paragraph = (Paragraph)e.Item;
                // Clearing the selection lets the same row be tapped again without staying
                // highlighted.
                listView.SelectedItem = null;
                Navigation.PushAsync(new Views.Catechism.Database.InnerContentPage(paragraph, searchBar.Text));
            };
        }

        private async Task _SearchAsync()
        {
            // Length is checked before trimming. "ab" returns and keeps the previous results,
            // while "ab " passes and searches for "ab".
            if (
                string.IsNullOrWhiteSpace(searchBar.Text) ||
                searchBar.Text.Length < 3
            ) return;
            listView.ItemsSource = await App.CatechismDatabase.Search(searchBar.Text.Trim());
            // The template is rebuilt on each search. The converter gets the trimmed query as its
            // parameter to shape the shown text, and the citation becomes the detail line.
            listView.ItemTemplate = new DataTemplate(typeof(TextCell))
            {
                Bindings =
                {
                    { TextCell.TextProperty, new Binding("text", converter: new ValueConverters.Bible.SearchResultFullVerseToRelevantText(),
                        converterParameter:searchBar.Text.Trim()) },
                    { TextCell.DetailProperty, new Binding("citation") }
                }
            };
        }
    }
}
