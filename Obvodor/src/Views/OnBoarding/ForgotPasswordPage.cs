/*
 * Popup that requests a password-reset email through the Firebase auth wrapper. The constructor
 * stacks a loading line, a title, an email entry, and Send and Cancel buttons. OnSendClicked sends
 * the reset and, on success, turns the popup into a confirmation whose single Ok button closes it.
 * Errors are shown in an alert on the app's main page and leave the form unchanged for another
 * try.
 */
using Obvodor.Framework;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.OnBoarding
{
    public class ForgotPasswordPage : PopupPage
    {
        LoadingLine Loader { get; set; }

        Label TitleLabel { get; set; }

        Entry EmailEntry { get; set; }

        PrimaryButton SubmitButton { get; set; }

        PrimaryButton CancelButton { get; set; }

        readonly Thickness InputSpacing = new Thickness(0, 10, 0, 0);


        public EventHandler Complete;

        public ForgotPasswordPage() : base(true)
        {
            Loader = new LoadingLine();
            TitleLabel = new StatusLabel(i18n.ForgotPassword);

            EmailEntry = new Entry {
                Margin = InputSpacing,
                Keyboard = Keyboard.Email,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.Email
            };

            SubmitButton = new PrimaryButton {
                Margin = InputSpacing,
                Text = i18n.Send,
                Command = new Command(OnSendClicked)
            };

            CancelButton = new PrimaryButton (true) {
                Margin = InputSpacing,
                Text = i18n.Cancel,
                BorderColor = Color.Transparent,
                Command = new Command(() =>
                {
                    // Closes this popup with animation without sending anything.
                    PopupNavigation.Instance.PopAsync(true);
                })
            };

            Content = new StackLayout
            {
                Children = {
                    Loader,
                    TitleLabel,
                    EmailEntry,
                    SubmitButton,
                    CancelButton
                }
            };
        }

        async void OnSendClicked ()
        {
            // After a successful send the title holds the confirmation text, so the same button
            // now acts as Ok and just closes the popup.
            if (TitleLabel.Text == i18n.ForgotPasswordConfirmation) {
                await PopupNavigation.Instance.PopAsync(true);
                return;
            }

            Loader.IsLoading = true;

            try {
                await Framework.Google.Firebase.Auth.SendPasswordResetEmail(EmailEntry.Text);

                TitleLabel.Text = i18n.ForgotPasswordConfirmation;
                SubmitButton.Text = i18n.Ok;

                // Hiding the entry and Cancel leaves only the confirmation text and the Ok button.
                EmailEntry.IsVisible = false;
                CancelButton.IsVisible = false;
            }
            catch (Exception e){
                await App.Instance.MainPage.DisplayAlert(i18n.Error, e.Message, i18n.Ok);
            }

            // Reached after both success and failure, so the loader stops in either case.
            Loader.IsLoading = false;
        }
    }
}
