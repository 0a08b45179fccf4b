/*
 * Shows a prepared array of prayers as a horizontal carousel of swipeable cards. The page title
 * follows the current prayer's subtitle, and each card that leaves view is scrolled back to its
 * top. A "stations_prayed" analytics event is recorded once per page built.
 */
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Components;
using Obvodor.Views.Prayers;
using System;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Stations
{
    public class StationsPage : ObvodorPage
    {
        protected override PrayResource CurrentResource => new PrayResource.Stations();
        public CarouselView Carousel { get; set; }
        public StationsPage(Prayer[] prayers) : base(false)
        {
            // Set by hand because the carousel starts on the first station before any position
            // change has fired.
            Title = i18n.Station1;
            
            Carousel = new CarouselView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsSource = prayers,
                ItemTemplate = new DataTemplate(() => new PrayerCardView(isSwipeVisible: true))
            };

            Content = Carousel;
            Carousel.PositionChanged += Carousel_PositionChanged;
            Carousel.VisibleViews.CollectionChanged += VisibleViews_CollectionChanged;

            Analytics.TrackEvent("stations_prayed");
        }

        private void VisibleViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Scrolling the leaving card back to 0,0 without animation makes it start at the top
            // when it is shown again.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count > 0)
            {
                ((PrayerCardView)e.OldItems[0]).StationsScroller.ScrollToAsync(0, 0, false);
            }
        }

        private void Carousel_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Subtitle holds the station title assigned by the landing page.
            var prayer = Carousel.CurrentItem as Prayer;
            Title = prayer.Subtitle;
        }
    }
}
