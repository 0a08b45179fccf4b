/*
 * A place search box. Typing three or more characters queries Places.Autocomplete and fills the
 * list with predictions. A tapped prediction, the first prediction on Return, or the device
 * position is then resolved into a geocode result. Place-details and device-position lookups raise
 * FetchStarted and always end with FetchFinished, with Error set on failure; autocomplete failures
 * raise FetchFinished alone. ChoseLocation is the one place a result is applied: it writes the
 * address into the entry, raises SelectionMade and closes the drawer. The view never resizes the
 * list itself; it announces open and close through Autocomplete, and closing clears Predictions.
 */
namespace Obvodor.Views.Controls
{
    using Obvodor.Framework;
    using Obvodor.Framework.Google;
    using Obvodor.Framework.Google.Response;
    using Obvodor.Models;
    using Obvodor.Views.CustomRenderers;
    using Mivitor.Xampfire.Firestore.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Location = Xamarin.Essentials.Location;

    public class AutocompletePlacesView : ContentView
    {
        public ListView AutocompleteList { get; set; }
        public Entry SearchEntry { get; set; }
        protected StackLayout SearchLayout { get; set; }
        private BoxView ClearBox { get; set; }
        protected StatusLabel DescriptionLabel { get; set; }
        protected StackLayout DescriptionLayout { get; set; }
        public IconButton LocationButton { get; set; }

        /// <summary>
        /// Latest autocomplete results. They back both the list and the Return shortcut, and
        /// SetDrawerOpen(false) resets them to null.
        /// </summary>
        private List<Obvodor.Framework.Google.Response.PlaceResponse.Prediction> Predictions { get; set; }

        public Task<Diocese> DioceseLookupAsync { get; private set; }

        /// <summary>
        /// FetchFinished also fires for autocomplete errors that had no FetchStarted before them,
        /// so handlers cannot assume the two always come in pairs.
        /// </summary>
        public EventHandler FetchStarted;
        public EventHandler<PlacesFetchFinishedArgs> FetchFinished;
        public EventHandler<PlacesSelectionMadeArgs> SelectionMade;
        public EventHandler<PlacesAutocompleteArgs> Autocomplete;

        /// <summary>
        /// Set just before the view writes into SearchEntry itself, so the TextChanged that follows
        /// is swallowed once instead of starting an autocomplete query for the chosen address.
        /// </summary>
        private bool IgnoreNextTextChange { get; set; }

        private const int RowHeight = 40;
        private const int NumRows = 5;
        public const double ResultsHeight = 200;

        public double SearchBarHeight => SearchLayout.Height;

        private Rectangle BaseBounds => new Rectangle(0, 0, Width, SearchEntry.Height);

        public AutocompletePlacesView()
        {
            // Each list row shows the Description of one prediction.
            var cell = new DataTemplate(typeof(DynamicTextCell));
            cell.SetBinding(TextCell.TextProperty, "Description");

            // Starts at zero height, and this class only ever changes its ItemsSource, never its
            // height.
            AutocompleteList = new ListView
            {
                RowHeight = RowHeight,
                ItemTemplate = cell,
                HeightRequest = 0
            };

            SearchEntry = new Entry
            {
                Placeholder = i18n.EnterCityPlaceholder,
                ReturnType = ReturnType.Search,
                Margin = new Thickness(0, 8, 0, 8),
            };

            IsClippedToBounds = true;

            SearchEntry.TextChanged += async (sender, e) =>
            {
                // The flag is consumed by the first change after a programmatic write, so it
                // suppresses at most one event.
                if (IgnoreNextTextChange)
                {
                    IgnoreNextTextChange = false;
                    return;
                }

                // For null text the lifted comparison is false, so null counts as short. "Ro"
                // closes the drawer; "Rom" sends a query.
                if (e.NewTextValue?.Length > 2)
                {
                    try
                    {
                        var suggestions = await Places.Autocomplete(e.NewTextValue);
                        // The user may keep typing while the request is awaited. If the entry no
                        // longer holds the text this query was for, the answer is dropped, so a
                        // slow reply for "Rom" cannot replace results meant for "Rome".
                        if (SearchEntry.Text != e.NewTextValue)
                        {
                            return;
                        }
                        Predictions = suggestions.Predictions;
                        AutocompleteList.ItemsSource = Predictions;
                        // Opening only raises Autocomplete with IsShowing true; Predictions stays
                        // set for taps and Return.
                        SetDrawerOpen(true);
                    }
                    catch (Exception ex)
                    {
                        FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs
                        {
                            Error = ex,
                        });
                    }
                }
                else
                {
                    // Also reached when the clear button or overlay empties the text, so clearing
                    // always closes the drawer and drops the predictions.
                    SetDrawerOpen(false);
                }
            };

            // Items come from Predictions, which is why the cast to Prediction holds.
            AutocompleteList.ItemTapped += (sender, e) => PlaceDetailsFromPrediction((Obvodor.Framework.Google.Response.PlaceResponse.Prediction)(e.Item));

            SearchEntry.Completed += (sender, e) =>
            {
                // Predictions is null before any query succeeds and after the drawer closes, and
                // in both cases Return leads to the alert.
                var prediction = Predictions?.FirstOrDefault();
                if (prediction != null)
                {
                    PlaceDetailsFromPrediction(prediction);
                }
                else
                {
                    App.CurrentPage.DisplayAlert(i18n.Warning, i18n.CityMissingMessage, i18n.Ok);
                }
            };

            // Runs the same code as the public UserLocationClicked.
            LocationButton = new IconButton(Obvodor.Resources.FontAwesome.LocationArrow, UserLocationClicked)
            {
                FontFamily = Obvodor.Resources.FontAwesome.FontSolid,
                Margin = 5,
                TextColor = Constants.Colors.Blue
            };

            // The empty assignment goes through TextChanged, which closes the drawer; focus then
            // returns so the user can type again.
            var clearButton = new IconButton(Obvodor.Resources.FontAwesome.Times, () =>
            {
                SearchEntry.Text = "";
                SearchEntry.Focus();
            })
            {
                FontFamily = Obvodor.Resources.FontAwesome.FontLight
            };
            clearButton.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");

            var SearchGrid = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // A transparent overlay over the whole search area, added last so it sits above the
            // entry and the clear button. Only a device-position lookup shows it. While it is
            // visible, a tap anywhere on the field wipes the reverse-geocoded address and hides
            // the overlay, giving back a normal editable entry.
            ClearBox = new BoxView
            {
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            var clearBoxTap = new TapGestureRecognizer();
            clearBoxTap.Tapped += (sender, e) =>
            {
                SearchEntry.Text = "";
                SearchEntry.Focus();
                ClearBox.IsVisible = false;
            };
            ClearBox.GestureRecognizers.Add(clearBoxTap);

            // A rectangle of (0,0,1,1) with AbsoluteLayoutFlags.All means full proportional width
            // and height, so the entry fills the grid.
            SearchGrid.Children.Add(SearchEntry, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // Only X and Y are proportional here: X 1 puts the 35 by 30 button flush against the
            // right edge, and Y 0.5 centres it vertically on top of the entry.
            SearchGrid.Children.Add(clearButton, new Rectangle(1, 0.5, 35, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            SearchGrid.Children.Add(ClearBox, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            SearchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children =
                {
                    SearchGrid,
                    LocationButton
                }
            };

            DescriptionLabel = new StatusLabel();
            DescriptionLabel.SetDynamicResource(Label.TextColorProperty, "SuccessColor");

            var descriptionCheck = new Label
            {
                FontFamily = Obvodor.Resources.FontAwesome.FontSolid,
                Text = Obvodor.Resources.FontAwesome.Check
            };
            descriptionCheck.SetDynamicResource(Label.TextColorProperty, "SuccessColor");

            DescriptionLayout = new StackLayout
            {
                Opacity = 0,
                Margin = new Thickness(5, 0, 0, 5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    DescriptionLabel,
                    descriptionCheck
                }
            };

            // Vertical order: the search row, then the description row (it starts at opacity 0),
            // then the list.
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    SearchLayout,
                    DescriptionLayout,
                    AutocompleteList
                }
            };
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. Every outcome is therefore reported
        /// through FetchFinished, and the catch keeps errors from escaping the handler. Unfocusing
        /// first takes the keyboard away while the request runs.
        /// </summary>
        private async void PlaceDetailsFromPrediction(Obvodor.Framework.Google.Response.PlaceResponse.Prediction prediction)
        {
            SearchEntry.Unfocus();
            FetchStarted?.Invoke(this, new EventArgs());

            try
            {
                // If the details hold no result, ChoseLocation ignores it, yet FetchFinished below
                // still reports success.
                var placeDetails = await Places.PlaceDetails(prediction.PlaceId);
                ChoseLocation(placeDetails.Result);
                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs());
            }
            catch (Exception e)
            {
                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs
                {
                    Error = e,
                });
            }
        }

        private async void GeocodeSelection(string selection)
        {
            FetchStarted?.Invoke(this, new EventArgs());

            try
            {
                var response = await Places.Geocode(selection);
                var result = BestLocalResult(response);
                ChoseLocation(result);

                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs());
            }
            catch (Exception e)
            {
                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs
                {
                    Error = e,
                });
            }
        }

        /// <summary>
        /// Public and async void: callers learn the outcome only through FetchFinished.
        /// </summary>
        public async void UserLocationClicked()
        {
            FetchStarted?.Invoke(this, new EventArgs());

            try
            {
                // The cached position is tried first, and a fresh fix is requested only when
                // nothing is cached.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync();
                }

                if (location != null)
                {
                    var response = await Places.ReverseGeocode(new GeoPoint(
                        location.Latitude,
                        location.Longitude));
                    var result = BestLocalResult(response);
                    ChoseLocation(result);
                    // Shows the tap-to-clear overlay, so the next tap on the field starts a fresh
                    // search.
                    ClearBox.IsVisible = true;
                }
                else
                {
                    // A missing position is turned into an exception so the catch below reports it
                    // like any other failure.
                    throw new PermissionException("Location could not be found. You may need to check your permissions.");
                }

                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs());
            }
            catch (Exception e)
            {
                FetchFinished?.Invoke(this, new PlacesFetchFinishedArgs
                {
                    Error = e,
                });
            }
        }

        /// <summary>
        /// Picks the most city-like result by trying types in a fixed order: locality,
        /// administrative_area_level_3, postal_code, administrative_area_level_2, then
        /// administrative_area_level_1. Each tier scans every result before falling back, so for
        /// results typed [route, postal_code, locality] the locality wins even though it comes
        /// last. Returns null when no tier matches.
        /// </summary>
        private GeocodeResponse.Result BestLocalResult(GeocodeResponse response)
        {
            Func<GeocodeResponse.Result, bool> predicate;
            GeocodeResponse.Result result;

            predicate = r => r.Types.Contains("locality");
            result = response.Results.FirstOrDefault(predicate);

            if (result == null)
            {
                predicate = r => r.Types.Contains("administrative_area_level_3");
                result = response.Results.FirstOrDefault(predicate);
            }

            if (result == null)
            {
                predicate = r => r.Types.Contains("postal_code");
                result = response.Results.FirstOrDefault(predicate);
            }

            if (result == null)
            {
                predicate = r => r.Types.Contains("administrative_area_level_2");
                result = response.Results.FirstOrDefault(predicate);
            }

            if (result == null)
            {
                predicate = r => r.Types.Contains("administrative_area_level_1");
                result = response.Results.FirstOrDefault(predicate);
            }

            return result;
        }

        /// <summary>
        /// Null means no usable result: nothing is written, no event is raised and the drawer is
        /// left as it was.
        /// </summary>
        private void ChoseLocation(GeocodeResponse.Result location)
        {
            if (location == null)
            {
                return;
            }

            // Must come before the assignment below, because setting Text raises TextChanged
            // synchronously and the handler checks this flag.
            IgnoreNextTextChange = true;
            SearchEntry.Text = location.FormattedAddress;
            SelectionMade?.Invoke(this, new PlacesSelectionMadeArgs
            {
                Selection = location
            });
            // Closing also clears Predictions, so a later Return shows the missing-city alert
            // until new text brings fresh predictions.
            SetDrawerOpen(false);
        }

        /// <summary>
        /// Both directions only raise Autocomplete; the list's items are not touched, and closing
        /// just drops Predictions.
        /// </summary>
        public void SetDrawerOpen(bool open)
        {
            if (!open)
            {
                Predictions = null;
            }

            Autocomplete?.Invoke(this, new PlacesAutocompleteArgs
            {
                IsShowing = open,
            });
        }
    }
}
