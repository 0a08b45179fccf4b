/*
 * Builds a popup that makes the signed-in user prove their identity again, offering one way in
 * chosen from the Firebase provider ids on the account: a Google button, otherwise a Facebook
 * button, otherwise a password box with a send button. A successful sign-in through any of these
 * raises Complete, and the page does not pop itself in that case. The cancel button, which is
 * always present, raises Cancel and then pops the popup.
 */
using System;
using System.Linq;
using Mivitor.Xampfire.Injections.Firebase;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Framework;
using Obvodor.Framework.Google;

namespace Obvodor.Views.OnBoarding
{
	public class ReauthenticatePage : PopupPage
    {
        /// <summary>
        /// Public delegate fields rather than events; each is invoked with an empty EventArgs.
        /// </summary>
        public EventHandler Complete;
        public EventHandler Cancel;
		readonly Thickness InputSpacing = new Thickness(0, 10, 0, 0);
        LoadingLine Loader { get; set; }
        Label TitleLabel { get; set; }
        Entry PasswordEntry { get; set; }
        PrimaryButton SubmitButton { get; set; }
        PrimaryButton CancelButton { get; set; }
        GoogleSignInButton GoogleSignIn { get; set; }
        FacebookSignInButton FacebookSignIn { get; set; }
        public ReauthenticatePage() : base(true)
        {
            Loader = new LoadingLine();
            TitleLabel = new StatusLabel(i18n.PasswordRequired);
            CancelButton = new PrimaryButton(true)
            {
                Margin = InputSpacing,
                Text = i18n.Cancel,
                BorderColor = Color.Transparent,
                Command = new Command(() => OnCancelClicked())
            };

            var layout = new StackLayout()
            {
                Children = {
                    Loader,
                    TitleLabel
                }
            };

            // The order of the checks sets the priority: an account with both google.com and
            // password providers gets only the Google button.
            var authProviders = Firebase.Auth.AuthProviderIds;
            if (authProviders.Contains("google.com"))
            {
                GoogleSignIn = new GoogleSignInButton
                {
                    ForReauthentication = true
                };
                GoogleSignIn.OnSignIn += (sender, e) =>
                    {
                        Complete?.Invoke(this, new EventArgs());
                    };
                layout.Children.Add(GoogleSignIn);
            }
            else if (authProviders.Contains("facebook.com"))
            {
                FacebookSignIn = new FacebookSignInButton
                {
                    ForReauthentication = true
                };
                FacebookSignIn.OnSignIn += (sender, e) =>
                  {
                      Complete?.Invoke(this, new EventArgs());
                  };
                layout.Children.Add(FacebookSignIn);
            }
            else if (authProviders.Contains("password"))
            {
                // PasswordEntry and SubmitButton exist only in this branch; OnSendClicked is
                // reachable only through SubmitButton, so PasswordEntry is set whenever it runs.
                PasswordEntry = new Entry()
                {
                    Margin = InputSpacing,
                    IsPassword = true
                };
                SubmitButton = new PrimaryButton
                {
                    Margin = InputSpacing,
                    Text = i18n.Send,
                    Command = new Command(() => OnSendClicked())
                };
                layout.Children.Add(PasswordEntry);
                layout.Children.Add(SubmitButton);
            }
            // Cancel goes last whatever branch ran; if no provider id matches, only the loader,
            // title and cancel button are shown.
            layout.Children.Add(CancelButton);
            Content = layout;
        }

        async void OnSendClicked()
        {
            Loader.IsLoading = true;
            try
            {
                // Signs in again with the stored email of the current user and the typed password;
                // on failure the exception message is shown and the popup stays open for another
                // try.
                await Firebase.Auth.SignIn(App.State.AuthUser.Email, PasswordEntry.Text);
                Complete?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                await App.Instance.MainPage.DisplayAlert(i18n.Error, ex.Message, i18n.Ok);
            }
            // Reached on both success and failure, so the loader always stops.
            Loader.IsLoading = false;
        }

        async void OnCancelClicked()
        {
            // Cancel is raised before the pop starts.
            Cancel?.Invoke(this, new EventArgs());
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
