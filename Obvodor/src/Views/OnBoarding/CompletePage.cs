/*
 * Confirmation page that shows an animated alert with the survey-submitted message. Its Amen
 * action sends the app to the home page, and the animation is replayed each time the page appears.
 */
using Obvodor.Framework;
using Obvodor.Models.Bible;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Obvodor.Views.OnBoarding
{
    public class CompletePage : ContentPage
    {
        AnimatedAlert CompleteView { get; set;}

        public CompletePage()
        {
            On<iOS>().SetUseSafeArea(true);

            CompleteView = new AnimatedAlert(i18n.SurveySubmitted, i18n.Amen, () => {
                App.Instance.GoToHomepage(true);
            }, "lot_checkbox.json", false) {
                Padding = 20
            };

            Content = CompleteView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Replays the animation on every appearance, not just the first.
            CompleteView.Play();
        }
    }
}
