/*
 * Shows a popup where the user searches the groups of their diocese and picks one for a given
 * track. The constructor builds a Firestore-backed collection filtered by the signed-in user's
 * diocese id and, when the track names one, its org type. The view model listens only while the
 * popup is visible. Each keystroke filters the already-loaded items in memory and slides the
 * results list open or shut. A tapped row is stored and the popup closed, and OnDisappearing then
 * reports the track id with that choice to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Extensions;
using Obvodor.Models.Groups;
using Obvodor.Models.Pathways;
using Obvodor.Resources;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class PathwaysTrackOrgPicker : Components.PopupPage
    {
        const double SearchResultsHeight = 200;
        Track ThisTrack { get; set; }
        Group SelectedOrg { get; set; }
        /// <summary>
        /// Receives the track id and the chosen group once the popup goes away; the group is null
        /// if no row was tapped.
        /// </summary>
        Action<string, Group> OnOrgSelected { get; set; }
        Entry InputEntry { get; set; }

        CollectionViewModel<Group> ViewModel { get; set; }

        public PathwaysTrackOrgPicker(Track track, Action<string, Group> onOrgSelected)
            : base(true)
        {
            ThisTrack = track;
            OnOrgSelected = onOrgSelected;

            var queryParams = new List<WhereClause>()
            {
                new WhereClause("dioceseId", "==", App.State.AuthUser.Pathways?.DioceseId)
            };

            // A blank OrgType leaves the type filter off, so every group in the diocese is
            // offered.
            if (!String.IsNullOrWhiteSpace(ThisTrack.OrgType))
            {
                queryParams.Add(new WhereClause("type", "==", ThisTrack.OrgType));
            }

            ViewModel = new CollectionViewModel<Group>(Framework.Google.Firebase.Firestore, queryParams.ToArray())
            {
                ReportEachChange = false
            };

            var resultTemplate = new DataTemplate(typeof(TextCell));
            resultTemplate.SetBinding(TextCell.TextProperty, "Name");
            resultTemplate.SetBinding(TextCell.DetailProperty, "Location.Address");
            // The list starts at zero height and is revealed only by the animation in the
            // TextChanged handler.
            var ListResults = new ListView()
            {
                ItemTemplate = resultTemplate,
                HeightRequest = 0
            };

            ListResults.ItemTapped += (sender, e) =>
            {
                SelectedOrg = (Group)e.Item;
                PopupNavigation.Instance.PopAsync();
            };

            InputEntry = new Entry()
            {
                Placeholder = Obvodor.Framework.i18n.PathwayTrackOrgPickerPlaceholder
            };

            InputEntry.TextChanged += (sender, e) =>
            {
                Animation anim = null;

                // The list opens only from fully closed and closes only from fully open, so
                // keystrokes during an animation start nothing new. For example, typing "a" into
                // an empty entry grows the height from 0 to 200 over 300 ms.
                if (InputEntry.Text?.Length > 0 && ListResults.HeightRequest <= 0)
                {
                    anim = new Animation(d =>
                    {
                        ListResults.HeightRequest = d;
                    },
                    0,
                    SearchResultsHeight,
                    Easing.SinIn);
                }
                else if (InputEntry.Text?.Length == 0 && ListResults.HeightRequest >= SearchResultsHeight)
                {
                    anim = new Animation(d =>
                    {
                        ListResults.HeightRequest = d;
                    },
                    SearchResultsHeight,
                    0,
                    Easing.SinOut);
                }

                // Nothing is committed when neither branch matched; otherwise the height is
                // updated about every 16 ms.
                anim?.Commit(ListResults, "ToggleResults", 16, 300);

                // No query runs per keystroke; the loaded items are filtered locally, and both
                // sides are lower-cased so matching ignores case.
                ListResults.ItemsSource =
                    ViewModel.Items.Where(item =>
                    {
                        // A group with no name or no address gives null here, which the == true
                        // test counts as no match.
                        if ((item as Group)?.Name?.ToLower()?.FuzzyMatch(InputEntry.Text.ToLower()) == true ||
                            (item as Group)?.Location?.Address?.ToLower()?.FuzzyMatch(InputEntry.Text.ToLower()) == true)
                        {
                            {
                                return true;
                            }
                        }
                        return false;
                    }).ToList();
            };
            SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryBackgroundColor");

            Content = new StackLayout()
            {
                Children =
                {
                    new IconButton(FontAwesome.Close, () =>
                    {
                        PopupNavigation.Instance.PopAsync();
                    })
                    {
                        HorizontalOptions = LayoutOptions.End
                    },
                    new StatusLabel(Obvodor.Framework.i18n.ChoosePathwayTrackOrg),
                    InputEntry,
                    ListResults
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            InputEntry.Focus();
            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
            // This runs on every close, including the close button, so the callback fires with a
            // null group when the user leaves without tapping a row.
            OnOrgSelected?.Invoke(ThisTrack.Id, SelectedOrg);
        }
    }
}
