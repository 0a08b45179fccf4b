/*
 * Builds the Discover tab root page, a vertical stack of three tiles of equal height. Two tiles
 * push further pages onto the navigation stack. The third opens the donation address in the
 * browser and records an analytics event.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;

using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Framework;
using Obvodor.Resources;

namespace Obvodor.Views.Discover
{
    public class DiscoverPage : TabRootPage
    {
        /// <summary>
        /// Applied to every tile so the three stack at one fixed height.
        /// </summary>
        const double ButtonHeight = 120;

        View navBarView;
        public override View NavBarView => navBarView;

        public DiscoverPage()
        {
            navBarView = new RootNavBar(null);
            Title = i18n.Discover;
            IconImageSource = "ic_action_search";

            var stackLayout = new StackLayout { Margin = 8 };

            stackLayout.Children.Add(new Tile(i18n.FindMassTimes, ObvodorFont.MassMarker, () => Navigation.PushAsync(new MassTimesFinderPage())) { HeightRequest = ButtonHeight });
            stackLayout.Children.Add(new Tile(i18n.PopeTweets, ObvodorFont.Pope, () => Navigation.PushAsync(new PopeTweetsPage())) { HeightRequest = ButtonHeight });
            stackLayout.Children.Add(new Tile(i18n.SupportObvodor, ObvodorFont.HandsHeart, SupportClicked) { HeightRequest = ButtonHeight });

            Content = stackLayout;
        }

        void SupportClicked() {
            // OpenAsync is not awaited, so the event is tracked at once; new Uri throws before
            // tracking if DonateUrl is null or malformed.
            Browser.OpenAsync(new Uri(App.State.Globals.DonateUrl));
            Analytics.TrackEvent("support_viewed");
        }

    }
}
