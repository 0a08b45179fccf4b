/*
 * Page base class with two bindable flags, LandscapeEnabled and FullscreenEnabled. Both are set
 * true when the page appears and false when it disappears, so they are true only while the page is
 * shown.
 */
using Xamarin.Forms;

namespace Obvodor.Views
{
    public class LandscapePage : ContentPage
    {

        public static readonly BindableProperty LandscapeEnabledProperty = BindableProperty.Create("LandscapeEnabled", typeof(bool), typeof(LandscapePage), null);
        public bool LandscapeEnabled { get => (bool)GetValue(LandscapeEnabledProperty); set => SetValue(LandscapeEnabledProperty, value); }

        public static readonly BindableProperty FullscreenEnabledProperty = BindableProperty.Create("FullscreenEnabled", typeof(bool), typeof(LandscapePage), null);
        public bool FullscreenEnabled { get => (bool)GetValue(FullscreenEnabledProperty); set => SetValue(FullscreenEnabledProperty, value); }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flags change only here and in OnDisappearing, each time after the base handler
            // has run.
            LandscapeEnabled = true;
            FullscreenEnabled = true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            LandscapeEnabled = false;
            FullscreenEnabled = false;
        }
    }
}
