/*
 * Shows a popup holding an animated alert that plays when the popup appears; the alert's action
 * closes every open popup with animation.
 */
using Rg.Plugins.Popup.Services;

using Obvodor.Views.Controls;
using Obvodor.Views.Components;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Challenges
{
    public class SuccessPopup : PopupPage
    {
        public AnimatedAlert Alert { get; set; }

        public SuccessPopup(string alertTitle = null, string alertActionText = null, string lottie = null, bool repeat = false) : base(true)
        {
            // A missing title or action text falls back to a localized default; without a lottie
            // file the checkbox animation plays once, whatever repeat is.
            alertTitle = alertTitle ?? Framework.i18n.GreatJob;
            alertActionText = alertActionText ?? Framework.i18n.Amen;

            if (lottie != null)
                Alert = new AnimatedAlert(alertTitle, alertActionText, () => PopupNavigation.Instance.PopAllAsync(true), lottie, repeat);
            else
                Alert = new AnimatedAlert(alertTitle, alertActionText, () => PopupNavigation.Instance.PopAllAsync(true), "lot_checkbox.json", false);

            Content = Alert;
            Padding = 30;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Alert.Play();
        }
    }
}
