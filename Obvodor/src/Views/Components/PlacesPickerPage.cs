/*
 * A generic base page lets the user type a place name, lists autocomplete predictions from Places,
 * and once a prediction is chosen by a tap or the search button, fetches its details and asks the
 * subclass for TResult items to show in the same list. The list therefore holds predictions first
 * and subclass results afterwards, and its tap handler sends each kind down a different path.
 * SetItems is where the list source changes, where the list area and the empty label swap
 * visibility, and where ResultsUpdated is raised. Subclasses supply the messages, the result
 * lookup and the handling of tapped results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Framework.Google.Response;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prediction = Obvodor.Framework.Google.Response.PlaceResponse.Prediction;

namespace Obvodor.Views.Components
{
    public abstract class PlacesPickerPage<TResult> : ObvodorPage
    {
        protected List<TResult> Results { get; private set; }
        protected List<Prediction> Predictions { get; private set; }
        protected EmptyListLabel EmptyLabel { get; set; }
        protected ListView ItemsList { get; set; }
        protected Label ItemsLabel { get; set; }
        protected AbsoluteLayout ItemsLayout { get; set; }
        protected StackLayout ItemsInnerLayout { get; set; }
        protected AbsoluteLayout MainLayout { get; set; }
        protected SearchBar SearchEntry { get; set; }
        public bool HasShown { get; set; }

        protected abstract string EmptyMessage { get; }
        protected abstract string InitialEmptyMessage { get; }
        protected abstract Task<List<TResult>> ResultsForSelection(GeocodeResponse.Result selection);
        protected abstract void OnItemTapped(TResult item);
        protected event EventHandler<PlacesSelectionMadeArgs> OnItemsListPopulated;
        public event EventHandler<ResultsUpdatedArgs> ResultsUpdated;

        public double SearchBarHeight { get; set; }

        protected PlacesPickerPage() : base(false)
        {
            Init();
        }

        /// <summary>
        /// Runs from the base constructor, so the abstract messages are read before any subclass
        /// constructor body has run; overrides must not rely on state set there.
        /// </summary>
        private void Init()
        {
            SearchBarHeight = 60;
            
            // A null InitialEmptyMessage falls back to EmptyMessage; EmptyMessage later replaces
            // this text when a selection yields no results.
            EmptyLabel = new EmptyListLabel(
                InitialEmptyMessage ?? EmptyMessage
            );
            
            SearchEntry = new SearchBar
            {
                Placeholder = i18n.EnterCityPlaceholder
            };
            SearchEntry.TextChanged += SearchEntry_TextChanged;
            // Takes the first prediction currently listed; when there is none (text shorter than
            // three characters, or a failed lookup) a warning is shown instead.
            SearchEntry.SearchButtonPressed += (sender, e) =>
            {
                var prediction = Predictions?.FirstOrDefault();
                if (prediction != null)
                {
                    PlaceDetailsFromPrediction(prediction);
                }
                else
                {
                    App.CurrentPage.DisplayAlert(
                        i18n.Warning, 
                        i18n.CityMissingMessage,
                        i18n.Ok
                    );
                }
            };

            ItemsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = new PlacesPickerTemplateSelector(),
                HasUnevenRows = true
            };
            // The Prediction test comes first, and anything else must be a TResult to reach
            // OnItemTapped; the selection is cleared after every tap so no row stays highlighted.
            ItemsList.ItemTapped += (sender, e) =>
            {
                if (e.Item is Prediction prediction)
                {
                    PlaceDetailsFromPrediction(prediction);
                }
                else if(e.Item is TResult item)
                {
                    OnItemTapped(item);
                }

                ItemsList.SelectedItem = null;
            };

            MainLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0)
            };

            ItemsLayout = new AbsoluteLayout();
            ItemsLabel = new Label
            {
                IsVisible = false,
                FontAttributes = FontAttributes.Italic
            };
            ItemsLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            ItemsInnerLayout = new StackLayout
            {
                Children =
                {
                    ItemsLabel,
                    ItemsList
                },
                IsVisible = false
            };
            // The list area and the empty label both fill ItemsLayout proportionally and overlap;
            // only their IsVisible flags decide which one is seen.
            ItemsLayout.Children.Add(
                ItemsInnerLayout,
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.All
            );
            ItemsLayout.Children.Add(
                EmptyLabel,
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.All
            );
            
            MainLayout.Children.Add(
                new StackLayout
                {
                    Children = 
                    {
                        SearchEntry,
                        ItemsLayout
                    }
                },
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.All
            );

            Content = MainLayout;
        }

        /// <summary>
        /// Each keystroke hides the items label, then queries only for three or more characters:
        /// "Pr" clears the list, "Pra" starts a lookup. A null text also takes the clearing branch,
        /// and any lookup failure clears the list silently.
        /// </summary>
        private async void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetItemsLabel();
            
            if (e.NewTextValue?.Length > 2)
            {
                try
                {
                    var places = await Places.Autocomplete(e.NewTextValue);
                    Predictions = places.Predictions;
                    SetItems(Predictions);
                }
                catch (Exception)
                {
                    Predictions = null;
                    SetItems<object>(null);
                }
            }
            else
            {
                Predictions = null;
                SetItems<object>(null);
            }
        }

        /// <summary>
        /// Unfocuses the search bar and shows loading while the details and then the subclass
        /// results are fetched; results must not be null because Count is read. When the details
        /// have no Result, only the loading state is reset.
        /// </summary>
        private async void PlaceDetailsFromPrediction(Prediction prediction)
        {
            SearchEntry.Unfocus();
            IsLoading = true;
            
            try
            {
                var details = await Places.PlaceDetails(prediction.PlaceId);

                if (details.Result != null)
                {
                    // Detaching the handler keeps the formatted address from starting another
                    // autocomplete that would replace the results with predictions.
                    SearchEntry.TextChanged -= SearchEntry_TextChanged;
                    SearchEntry.Text = details.Result.FormattedAddress;
                    SearchEntry.TextChanged += SearchEntry_TextChanged;
                    
                    // Clears the predictions before the subclass lookup, so they are not left
                    // showing while results load.
                    SetItems<object>(null);

                    var results = await ResultsForSelection(details.Result);
                    Results = results;
                    SetItems(results);
                    var hasResults = results.Count > 0;

                    ItemsInnerLayout.IsVisible = hasResults;
                    EmptyLabel.IsVisible = !hasResults;

                    if (!hasResults)
                    {
                        // Swaps the initial prompt for the no-results message only after a real
                        // selection came back empty.
                        EmptyLabel.Text = EmptyMessage;
                    }

                    OnItemsListPopulated?.Invoke(this, new PlacesSelectionMadeArgs
                    {
                        Selection = details.Result
                    });
                }

                IsLoading = false;
            }
            catch (Exception e)
            {
                IsLoading = false;

                // A PermissionException gets a platform-specific message; on platforms other than
                // iOS and Android that message stays empty.
                if (e is PermissionException _)
                {
                    var platformMessage = "";
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        platformMessage = i18n.LocationUnavailableIos;
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        platformMessage = i18n.LocationUnavailableAndroid;
                    }

                    await DisplayAlert(
                        i18n.LocationUnavailableTitle,
                        platformMessage,
                        i18n.Ok
                    );
                }
                else
                {
                    await DisplayAlert(
                        i18n.Error,
                        i18n.FetchCityFailed,
                        i18n.Ok
                    );
                }
            }
        }

        /// <summary>
        /// Calling with no argument, or with blank text, hides the label.
        /// </summary>
        protected void SetItemsLabel(string text = null)
        {
            ItemsLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
            ItemsLabel.Text = text;
        }

        /// <summary>
        /// Null and empty input both count as no results. LocationSelected depends on the type
        /// argument, not on the items: SetItems(Predictions) gives false, while SetItems(results)
        /// or SetItems&lt;object&gt;(null) gives true whenever the search text is not blank, e.g.
        /// "Pr" after a cleared list.
        /// </summary>
        private void SetItems<T>(IEnumerable<T> items)
        {
            ItemsList.ItemsSource = items;

            var hasResults = items?.Any() == true;
            ItemsInnerLayout.IsVisible = hasResults;
            EmptyLabel.IsVisible = !hasResults;

            var isLocationSelected = 
                typeof(T) != typeof(Prediction) && 
                !string.IsNullOrWhiteSpace(SearchEntry.Text);

            this.ResultsUpdated?.Invoke(this, new ResultsUpdatedArgs
            {
                HasResults = hasResults,
                LocationSelected = isLocationSelected
            });
        }
        
        /// <summary>
        /// Only the first appearance focuses the search bar, on Android after a 500 ms delay;
        /// HasShown is public, so outside code can also mark the page as shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!HasShown)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Delay(500);
                }
                SearchEntry.Focus();
                HasShown = true;
            }
        }
        
        /// <summary>
        /// Payload of ResultsUpdated, filled in only by SetItems.
        /// </summary>
        public class ResultsUpdatedArgs : EventArgs
        {
            public bool HasResults;
            public bool LocationSelected;
        }
    }
}
