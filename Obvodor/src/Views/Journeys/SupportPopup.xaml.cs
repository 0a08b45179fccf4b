/*
 * Donation prompt popup. It runs a looping heartbeat animation and a one-second countdown from
 * DismissWaitSecs; Dismiss only works once the count reaches zero. The give button opens a web
 * donation form and listens for user updates. When HasDonated turns true, the popup switches to a
 * thank-you state and the button then closes all popups. OnAppearing and OnDisappearing
 * re-subscribe and unsubscribe and log whether a started donation was completed.
 */
using System;
using Obvodor.Framework;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Journeys
{ 
    public partial class SupportPopup : PopupPage
    {
        int Countdown { get; set; }
        int EasterEggCount { get; set; }
        bool ConsideringDonation { get; set; }
        bool ListeningForUser;
        double ProgressBarWidth;
        readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1);

        public SupportPopup()
        {
            InitializeComponent();
            BindingContext = App.State;
            Countdown = App.State.Globals.DonorAsk.DismissWaitSecs;

            var animation = new Animation();
            animation.Add(0, 0.5, new Animation(v => GiveHeartLabel.Scale = v, 1, 1.5, Easing.SinIn));
            animation.Add(0.5, 1, new Animation(v => GiveHeartLabel.Scale = v, 1.5, 1, Easing.SinOut));
            // Rate 16 ms and length 1750 ms, and the repeat callback always returns true, so the
            // heartbeat cycle repeats.
            animation.Commit(this, "HeartbeatAnimation", 16, 1750, null, null, () => true);

            Device.StartTimer(OneSecond, () =>
            {
                // With DismissWaitSecs 3 the label reads Dismiss (2), Dismiss (1), then plain
                // Dismiss, and returning false stops the timer.
                Countdown--;
                Device.BeginInvokeOnMainThread(() =>
                {
                    DismissLabel.Text = string.Format("{0} ({1})", i18n.Dismiss, Countdown);
                });
                if (Countdown <= 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DismissLabel.Text = i18n.Dismiss;
                    });
                    return false;
                }
                return true;
            });
        }

        void Dismiss_Clicked(object sender, EventArgs e)
        {
            if (Countdown <= 0)
            {
                PopupNavigation.Instance.PopAllAsync();
            }
        }

        async void OpenButton_Clicked(object sender, EventArgs e)
        {
            if (GiveButtonLabel.Text == i18n.Amen)
            {
                await PopupNavigation.Instance.PopAllAsync();
            }
            else
            {
                LaunchGivePage();
            }
        }

        async void LaunchGivePage(bool forTesting = false)
        {
            Analytics.TrackEvent("journey_ask_considered");
            ConsideringDonation = true;
            // A nonce is created and saved only when blank, so later form URLs reuse it.
            if (string.IsNullOrWhiteSpace(App.State.AuthUser.Donation.Nonce))
            {
                App.State.AuthUser.Donation.Nonce = Guid.NewGuid().ToString();
                await App.State.AuthUser.UpsertAsync(false);
            }
            // Subscribes on launch; any earlier subscription is removed first so the handler is
            // added once.
            App.Instance.AuthManager.UserUpdated -= AuthManager_UserUpdated;
            App.Instance.AuthManager.UserUpdated += AuthManager_UserUpdated;
            ListeningForUser = true;
            var os = Device.RuntimePlatform == Device.iOS ? "ios" : "android";
            var formCode = App.State.Globals.DonorAsk.Campaign.Code;
            // forTesting adds fundraiseupLivemode=no to the same URL.
            var url = "https://app.example/give?form=" + formCode + "&userId=" + App.State.AuthUser.Id + "&nonce=" + App.State.AuthUser.Donation.Nonce + "&utm_source=app-" + os + "&language=" + App.CurrentLanguage;
            if (forTesting)
            {
                url += "&fundraiseupLivemode=no";
            }
            await Browser.OpenAsync(url);
        }

        void EasterEgg_Clicked(object sender, EventArgs e)
        {
            EasterEggCount++;
            // Every tap from the twentieth on opens the form with forTesting set.
            if (EasterEggCount >= 20)
            {
                LaunchGivePage(forTesting: true);
            }
        }

        void AuthManager_UserUpdated(object sender, UserArgs e)
        {
            if (e.User.HasDonated)
            {
                // Bindings are removed first so the bound texts cannot overwrite the thank-you
                // texts.
                TitleLabel.RemoveBinding(Label.TextProperty);
                DetailsLabel.RemoveBinding(Label.TextProperty);
                TitleLabel.Text = App.State.Globals.DonorAsk.ThanksTitle.Value;
                DetailsLabel.Text = App.State.Globals.DonorAsk.ThanksBody.Value;
                HandHeartAnim.IsVisible = true;
                CtaLabel.IsVisible = false;
                ProgressBar.IsVisible = false;
                DismissLabel.IsVisible = false;
                GiveHeartLabel.IsVisible = false;
                GiveButtonLabel.Text = i18n.Amen;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ListeningForUser)
            {
                App.Instance.AuthManager.UserUpdated -= AuthManager_UserUpdated;
                App.Instance.AuthManager.UserUpdated += AuthManager_UserUpdated;
            }
            if (ConsideringDonation)
            {
                // ConsideringDonation is set when the form was opened, so the next appearance logs
                // completed or abandoned once and then clears it.
                Analytics.TrackEvent(App.State.AuthUser.HasDonated ? "journey_ask_completed" : "journey_ask_abandoned");
                ConsideringDonation = false;
            }
            ProgressBar.Progress = App.State.Globals.DonorAsk.Campaign.ProgressPercent;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // While the popup is not showing no updates are handled; ListeningForUser lets
            // OnAppearing subscribe again.
            App.Instance.AuthManager.UserUpdated -= AuthManager_UserUpdated;
            ProgressBar.Progress = 0;
        }
    }
}
