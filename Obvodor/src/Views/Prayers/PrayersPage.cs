/*
 * Lists the prayers offered in the current language from Firestore, sorted by that language's
 * title, and loads further pages as the end of the list scrolls into view. Typing in the search
 * bar swaps the list's source for title matches from the global prayer index, and clearing the
 * text restores the Firestore items. Either kind of row opens PrayerDetailsPage. The view model
 * listens only while the page is showing.
 */
using System;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Firestore;
using Obvodor.Views.CustomRenderers;
using Obvodor.Framework;
using ListView = Xamarin.Forms.ListView;

namespace Obvodor.Views.Prayers
{
	public class PrayersPage : SearchablePage
	{
		CollectionViewModel<Models.Prayer> ViewModel { get; set; }
		ListView PrayersList { get; set; }

		public override string SearchBarPlaceholder => i18n.Search;

		public PrayersPage(bool forPrayerReaction = false)
		{
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Always);

			Title = i18n.Prayers;

			// Keeps documents whose i18n map holds true under the language code. "es" sorts by
			// EsTitle, and every other language sorts by EnTitle.
			ViewModel = new CollectionViewModel<Models.Prayer>(Firebase.Firestore, new WhereClause("i18n." + App.CurrentLanguage, "==", true))
			{
				OrderBy = App.CurrentLanguage == "es" ? nameof(Models.Prayer.EsTitle) : nameof(Models.Prayer.EnTitle)
			};
			BindingContext = ViewModel;

			PrayersList = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				ItemTemplate = new DataTemplate(typeof(SearchResultCell)),
				ItemsSource = ViewModel.Items,
				RowHeight = Constants.Values.FixedRowHeight
			};
			PrayersList.ItemTapped += async (object sender, ItemTappedEventArgs e) =>
			{
				PrayersList.SelectedItem = null;

				if (e.Item is Models.Prayer model)
				{
					await Navigation.PushAsync(new PrayerDetailsPage(model, forPrayerReaction));
					PrayersList.SelectedItem = null;
				}

				// Search rows carry only an id and a title, so the details page fetches the prayer
				// itself.
				if (e.Item is SearchResult result)
				{
					await Navigation.PushAsync(new PrayerDetailsPage(result.Id, forPrayerReaction));
				}
			};

			PrayersList.ItemAppearing += (sender, e) =>
			{
				// While search results are shown, the rows are new SearchResult objects that never
				// equal the view model's last item, so searching does not page.
				if (e.Item == ViewModel.Items.LastOrDefault())
				{
					if (!ViewModel.HasFetchedAll)
					{
						ViewModel.AddPage();
					}
				}
			};

			if (forPrayerReaction)
			{
				var header = new Label
				{
					Text = $"Select a prayer to intercede…",
					Padding = new Thickness(20, 10)
				};
				header.SetDynamicResource(BackgroundColorProperty, "HighlightColor");
				header.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

				var stack = new StackLayout
				{
					Children =
					{
						header,
						PrayersList
					},
					Spacing = 0
				};
				Content = stack;
			}
			else
			{
				Content = PrayersList;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			ViewModel?.StartListening();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel?.StopListening();
		}

		public override void OnSearchBarSearched(string text)
		{
		}

		public override void OnSearchBarTextChanged(string text)
		{
			if (text.Length > 0)
			{
				// Matching uppercases both sides, so "mary" finds a title containing "Mary". Text
				// made only of spaces passes the length check and clears the list.
				PrayersList.ItemsSource = string.IsNullOrWhiteSpace(text) ? null : App.State.Globals.PrayersIndex
					.Where(p => p.Value.ToUpper().Contains(text.ToUpper()))
					.Select(p => new SearchResult
					{
						Id = p.Key,
						Title = p.Value,
						Query = text
					});
			}
			else
			{
				PrayersList.ItemsSource = ViewModel.Items;
			}
		}
	}
}
