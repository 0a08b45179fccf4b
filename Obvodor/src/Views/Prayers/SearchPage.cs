/*
 * A standalone search page. Each text change runs the search command, which filters the global
 * prayer index by the bar's current text, and tapping a result opens that prayer's details by id.
 * The bar sits above the results in a two-row grid and takes focus each time the page appears.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Views.Components;

namespace Obvodor.Views.Prayers
{
	public class SearchPage : ObvodorPage
	{
		public SearchBar searchBar;
		public Grid grid;
		public ListView listView;

		public SearchPage(bool forPrayerReaction = false) : base(false)
		{
			Title = i18n.Search;
			grid = new Grid();
			listView = new ListView()
			{
				ItemTemplate = new DataTemplate(typeof(SearchResultCell)),
			};

			searchBar = new SearchBar();

			Analytics.TrackEvent("prayers_searched", null);

			Command searchCommand = new Command(() =>
			{
				// The command ignores its parameter and reads searchBar.Text instead. Blank text
				// clears the results, and matching uppercases both sides.
				listView.ItemsSource = string.IsNullOrWhiteSpace(searchBar.Text) ? null : App.State.Globals.PrayersIndex
					.Where(p => p.Value.ToUpper().Contains(searchBar.Text.ToUpper()))
					.Select(p => new SearchResult
					{
						Id = p.Key,
						Title = p.Value,
						Query = searchBar.Text
					});
			});
			searchBar.SearchCommand = searchCommand;

			searchBar.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				searchCommand.Execute(e.NewTextValue);
			};

			listView.ItemTapped += (object sender, ItemTappedEventArgs e) =>
			{
				// The tapped row is read as a SearchResult, and only its Id is passed on, so the
				// details page does the fetch.
				var result = (SearchResult)e.Item;
				listView.SelectedItem = null;
				Navigation.PushAsync(new PrayerDetailsPage(result.Id, forPrayerReaction));
			};

			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			grid.Children.Add(searchBar, 0, 0);
			grid.Children.Add(listView, 0, 1);
			Content = grid;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			searchBar.Focus();
		}
	}
}
