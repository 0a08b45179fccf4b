/*
 * Landing page for the Way of the Cross. It loads the stations data in the background and restores
 * the user's saved reflection set and image set. A popup lets the user pick a reflection set in
 * the current language. On Amen it pairs each of the fourteen images with the reflection at the
 * same index, adds credit text, saves both choices to the user's preferences and opens the
 * swipeable stations page.
 */
using Obvodor.Framework;
using Obvodor.Models;
using static Obvodor.Models.Stations;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.Prayers;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Stations
{
    public partial class StationsLandingPage : ObvodorPage
    {
        #region Properties

        protected override PrayResource CurrentResource => new PrayResource.Stations();

        private Models.Stations Stations { get; set; }
        private ReflectionSet selectedReflectionSet;
        /// <summary>
        /// The setter keeps the on-screen label in step with the selection; null shows the "select
        /// your reflection" prompt instead of a title.
        /// </summary>
        private ReflectionSet SelectedReflectionSet
        {
            get => selectedReflectionSet;
            set
            {
                selectedReflectionSet = value;
                ReflectionLabel.Text = value?.Title ?? i18n.SelectYourReflection;
            }
        }

        /// <summary>
        /// Indexed 0 to 13 by station position in Amen_Clicked, where each entry becomes a prayer's
        /// subtitle.
        /// </summary>
        private readonly string[] StationTitles = new[]
        {
            i18n.Station1, i18n.Station2, i18n.Station3, i18n.Station4, i18n.Station5, i18n.Station6, i18n.Station7,
            i18n.Station8, i18n.Station9, i18n.Station10, i18n.Station11, i18n.Station12, i18n.Station13, i18n.Station14
        };

        #endregion

        public StationsLandingPage() : base(false)
        {
            InitializeComponent();
            Init();
            Title = i18n.WayOfTheCross;
        }

        /// <summary>
        /// This is async void and is not awaited by the constructor, so Stations stays null until
        /// loading finishes; ReflectionPicker_Clicked checks for that.
        /// </summary>
        private async void Init()
        {
            Stations = await Models.Stations.GetAsync();
            BindingContext = Stations;
            // The language filter runs before the saved id is matched, so a saved set in another
            // language leaves nothing selected and the prompt is shown.
            SelectedReflectionSet = Stations.ReflectionSets.Where(r => r.Language == App.CurrentLanguage).FirstOrDefault(r => r.Id == App.State.AuthUser.Preferences.Stations.ReflectionSetId);
            // Image sets are not filtered by language; if the saved id is not found, the carousel
            // keeps its default position.
            var selectedImageSet = Stations.ImageSets.FirstOrDefault(r => r.Id == App.State.AuthUser.Preferences.Stations.ImageSetId);
            if (selectedImageSet != null)
            {
                ImageSetCarousel.Position = Stations.ImageSets.IndexOf(selectedImageSet);
            }
        }

        private async void Amen_Clicked(object sender, EventArgs e)
        {
            if (SelectedReflectionSet == null)
            {
                await DisplayAlert(i18n.Warning, i18n.SelectYourReflectionWarning, i18n.Ok);
                return;
            }

            // The carousel position is used directly as an index into ImageSets.
            var imageset = Stations.ImageSets[ImageSetCarousel.Position];
            var prayers = new List<Prayer>();
            // Reads index i of both the image set and the reflection set, so each must hold at
            // least fourteen entries.
            for (int i = 0; i < 14; i++)
            {
                var image = imageset.Images[i];
                var reflection = SelectedReflectionSet.Reflections[i];

                string credits = "";
                // Builds link-style credits. For example, with no reflection owner, a set owner A
                // and an image owner B, the body gets three newlines, then TextBy [A](A's link),
                // ", ", then ImageBy [B](B's link).
                if (reflection.Owner != null || SelectedReflectionSet.Owner != null || image.Owner != null)
                {
                    credits += "\n\n\n";
                    if (SelectedReflectionSet.Owner != null || reflection.Owner != null)
                    {
                        // An owner on the single reflection takes precedence over the owner of the
                        // whole set.
                        var text_owner_name = reflection.Owner?.Name ?? SelectedReflectionSet.Owner?.Name;
                        var text_owner_link = reflection.Owner?.Link ?? SelectedReflectionSet.Owner?.Link;
                        credits += i18n.TextBy + " [" + text_owner_name + "](" + text_owner_link + ")";
                    }
                    if (image.Owner != null)
                    {
                        // The separator is added only when a text credit was written just before.
                        if (reflection.Owner != null || SelectedReflectionSet.Owner != null)
                            credits += ", ";
                        credits += i18n.ImageBy + " [" + image.Owner.Name + "](" + image.Owner.Link + ")";
                    }
                }

                prayers.Add(new Prayer
                {
                    Title = reflection.Title,
                    Subtitle = StationTitles[i],
                    TextOwner = reflection.Owner ?? SelectedReflectionSet.Owner,
                    ImageOwner = image.Owner,
                    Body = reflection.Body + credits,
                    ImageUrl = image.ImageUrl
                });
            }

            // Saving here lets the next Init restore the same image set and reflection set.
            App.State.AuthUser.Preferences.Stations.ImageSetId = imageset.Id;
            App.State.AuthUser.Preferences.Stations.ReflectionSetId = SelectedReflectionSet.Id;

            await Navigation.PushAsync(new StationsPage(prayers.ToArray()));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void ReflectionPicker_Clicked(object sender, EventArgs e)
        {
            if (Stations == null)
                return;
            // Lists only sets in the current language; choosing one assigns SelectedReflectionSet,
            // which also refreshes the label.
            var menuItems = Stations.ReflectionSets
                .Where(r => r.Language == App.CurrentLanguage)
                .Select(r => new MenuPopup.MenuItem(r.Title, () => SelectedReflectionSet = r));

            PopupNavigation.Instance.PushAsync(new MenuPopup(menuItems.ToArray()));
        }
    }
}
