/*
 * Lets the user pick a home parish from groups near a geocoded location and reports the choice
 * through HomeSelected. The base picker calls ResultsForSelection with a chosen geocode result.
 * That method fills HomeLocation from the address parts, asks the queryNearbyGroups cloud function
 * for groups within 25 miles, keeps the parishes sorted by distance and appends an empty group.
 * Tapping a parish, tapping Done or submitting the missing-parish popup each raises HomeSelected
 * with HomeLocation and a parish. The footer buttons appear only once a location is selected.
 */
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Framework.Google.Response;
using Obvodor.Models;
using Obvodor.Models.Groups;
using static Obvodor.Models.User;
using static Obvodor.Models.User.ProfileObject;
using Obvodor.Views.Controls;
using Obvodor.Views.OnBoarding;
using Mivitor.Xampfire.Firestore.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Obvodor.Views.Components {
    public class ParishPickerPage : PlacesPickerPage<Group> {
        /// <summary>
        /// This is a public delegate field rather than an event. DoneTapped and the missing-parish
        /// popup handler raise it, each passing HomeLocation as Location.
        /// </summary>
        public EventHandler<HomeSelectedEventArgs> HomeSelected;

        private const double FooterButtonHeight = 50;
        private const double FooterMargin = 10;

        /// <summary>
        /// ResultsForSelection rebuilds this on each call, so it describes the latest geocode
        /// selection. It is null until then, which DoneTapped handles with ?. when it reads City.
        /// </summary>
        protected HomeLocObject HomeLocation { get; set; }

        protected override string InitialEmptyMessage => i18n.LocationSearch;
        protected override string EmptyMessage => i18n.NoParishesFound;

        /// <summary>
        /// OnItemTapped sets this, or DoneTapped sets it to the group it builds when nothing was
        /// tapped. Once it is set, later Done taps reuse it.
        /// </summary>
        private Group SelectedParish { get; set; }

        private PillButton FooterButton { get; set; }
        private PillButton DoneButton { get; set; }
        private StackLayout ButtonsLayout { get; set; }


        public ParishPickerPage() {
            this.Title = i18n.MyLocation;

            FooterButton = new PillButton {
                Text = i18n.AddParishButton,
                TextColor = Constants.Colors.White,
                BackgroundColor = Constants.Colors.Blue,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Command = new Command(ParishMissingTapped)
            };

            DoneButton = new PillButton {
                Text = i18n.NoParishSelected,
                TextColor = Constants.Colors.White,
                BackgroundColor = Constants.Colors.AccentBlue,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Command = new Command(DoneTapped)
            };

            // Sends a request to the same endpoint with no query parameters on a background
            // thread. The task is not awaited and its result is not used.
            Task.Run(() => { return Framework.API.MakeRequest(Environment.CloudFunctionDomain + "queryNearbyGroups", null, null); });

            // The handler reads ButtonsLayout when the event fires, not when it is subscribed, so
            // it uses the layout assigned just below.
            ResultsUpdated += (sender, e) => {
                ButtonsLayout.IsVisible = e.LocationSelected;
            };

            ButtonsLayout = new StackLayout() {
                Children = {
                        FooterButton,
                        DoneButton,
                },
                Margin = new Thickness(0, 0, 0, 30),
                Spacing = FooterMargin,
                Padding = 0,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // X and Y proportional at 1 pin the buttons to the bottom of MainLayout, and width
            // proportional 1 spans its full width. The absolute height is 50 * 2 + 10 + 30 = 140:
            // two buttons, the spacing between them and the bottom margin.
            this.MainLayout.Children.Add(ButtonsLayout,
                new Rectangle(1, 1, 1, ((FooterButtonHeight * 2) + FooterMargin + (30))),
                AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        /// <summary>
        /// Each address component sets at most one field, and the first matching branch wins.
        /// Locality and administrative_area_level_3 both write City, so whichever comes later in
        /// AddressComponents is kept.
        /// </summary>
        protected override async Task<List<Group>> ResultsForSelection(GeocodeResponse.Result selection) {
            var results = new List<Group>();

            IsLoading = true;
            HomeLocation = new HomeLocObject();
            foreach (var c in selection.AddressComponents) {
                if (c.Types.Contains("locality")) {
                    HomeLocation.City = c.LongName;
                } else if (c.Types.Contains("administrative_area_level_3")) {
                    HomeLocation.City = c.LongName;
                } else if (c.Types.Contains("administrative_area_level_2")) {
                    HomeLocation.County = c.LongName;
                } else if (c.Types.Contains("administrative_area_level_1")) {
                    HomeLocation.State = c.LongName;
                } else if (c.Types.Contains("country")) {
                    HomeLocation.Country = c.LongName;
                }
            }

            // Any failure in the request or its processing is written to the console. Results then
            // hold whatever was added so far, which is empty if the request itself failed. The
            // label and loading flag below are still reset.
            try {
                var point = new GeoPoint(selection.Geometry.Location.Latitude, selection.Geometry.Location.Longitude);
                var radiusMi = 25;
                // The invariant culture makes the decimal separator always a dot, e.g. 48.15
                // rather than 48,15 on a device with a comma-decimal locale.
                var qParams = new Dictionary<string, string>() {
                    { "latitude", point.Latitude.ToString(CultureInfo.InvariantCulture) },
                    { "longitude", point.Longitude.ToString(CultureInfo.InvariantCulture) },
                    { "radiusMi", radiusMi.ToString() },
                };

                var groups = await API.MakeRequest<List<Group>>(Environment.CloudFunctionDomain + "queryNearbyGroups", null, qParams);

                // Interpret data
                foreach (var r in groups) {
                    // Groups of any other Type are dropped from the results.
                    if (r.Type == "Parish") {
                        if (r.Location?.GeoPoint != null) {
                            // The distance is computed only when the group has a GeoPoint; sorting
                            // afterwards puts groups without one last.
                            r.Location.GeoPoint.CalcDistance = point.DistanceTo(r.Location.GeoPoint, UnitOfLength.Miles);
                        }
                        results.Add(r);
                    }
                }

                // sort results by distance
                results = results.OrderBy(g => g.Location?.GeoPoint?.CalcDistance ?? double.MaxValue).ToList();

                // add one that is empty so we can show a cell to create a new parish
                if (results.Count > 0)
                    results.Add(new Group());
            } catch (Exception e) {
                System.Console.WriteLine(e);
            }

            SetItemsLabel(i18n.ParishesFoundMessage);
            IsLoading = false;


            return results;
        }

        /// <summary>
        /// Items whose Id is null are ignored, so tapping them does nothing. Tapping a parish with
        /// an Id finishes the picker at once through DoneTapped.
        /// </summary>
        protected override void OnItemTapped(Group item) {
            if (item.Id != null) {
                SelectedParish = item;
                DoneTapped();
            }
        }

        /// <summary>
        /// Reached from the Done button and from OnItemTapped. With nothing selected, it builds a
        /// Group whose DioceseId is "unset" and whose address is the selected city. It stores that
        /// group in SelectedParish and raises HomeSelected with a null Diocese.
        /// </summary>
        private void DoneTapped() {
            if (SelectedParish != null) {
                HomeSelected?.Invoke(this, new HomeSelectedEventArgs() {
                    Location = HomeLocation,
                    Parish = SelectedParish,
                });
            } else {
                // No selected parish
                Diocese diocese = null;
                var newParish = new Group() {
                    DioceseId = "unset",
                    Location = new GroupLocation() {
                        Address = HomeLocation?.City
                    }
                };
                SelectedParish = newParish;
                HomeSelected?.Invoke(this, new HomeSelectedEventArgs() {
                    Location = HomeLocation,
                    Parish = SelectedParish,
                    Diocese = diocese
                });
            }
        }

        /// <summary>
        /// Opens ParishMissingPage as a popup. When the user submits it, HomeSelected is raised
        /// with a new Group named and addressed from the popup's text, and SelectedParish is left
        /// unchanged.
        /// </summary>
        private void ParishMissingTapped() {
            var page = new ParishMissingPage();
            page.ParishEntered += (sender, e) => {
                IsLoading = true;

                IsLoading = false;

                Diocese diocese = null;

                var newParish = new Group() {
                    Name = e.ParishName,
                    DioceseId = diocese?.Id,
                    Location = new GroupLocation() {
                        Address = e.ParishCity
                    },
                };

                HomeSelected?.Invoke(this, new HomeSelectedEventArgs() {
                    Location = HomeLocation,
                    Parish = newParish,
                    Diocese = diocese
                });
            };

            PopupNavigation.Instance.PushAsync(page, true);
        }
    }

    /// <summary>
    /// Carries the picker's result: the chosen or newly built parish, the HomeLocation of the last
    /// selection, and a Diocese that ParishPickerPage always leaves null.
    /// </summary>
    public class HomeSelectedEventArgs : EventArgs {
        public Group Parish { get; set; }
        public Diocese Diocese { get; set; }
        public HomeLocObject Location { get; set; }
    }
}
