/*
 * Email-and-password sign-in popup. The constructor builds a scrollable stack with a title, a
 * loading line, two entries, a Login button, and a Forgot password button that opens
 * ForgotPasswordPage as another popup. Both the Login button and the Go key on the password entry
 * run OnLoginClicked. That method signs in through the Firebase auth wrapper and raises Complete
 * on success for the caller to act on. The email entry takes focus whenever the page appears.
 */
using System;
using Obvodor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Framework;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Models.Bible;
using Rg.Plugins.Popup.Services;

namespace Obvodor.Views.OnBoarding
{
    public class LoginEmailPopupPage : PopupPage
    {
        public EventHandler Complete;

        LoadingLine Loader { get; set;}

        Entry EmailEntry { get; set; }

        Entry PasswordEntry { get; set; }

        PrimaryButton LoginButton { get; set; }

        public LoginEmailPopupPage() : base(true)
        {
            Loader = new LoadingLine();

            EmailEntry = new Entry {
                Keyboard = Keyboard.Email,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.Email
            };

            // A dynamic resource, so the placeholder color follows later changes to the
            // SecondaryTextColor resource.
            EmailEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");

            // The lambda reads PasswordEntry when the key is pressed, so assigning it a few lines
            // below is in time.
            EmailEntry.Completed += (sender, e) => {
                PasswordEntry.Focus();
            };

            PasswordEntry = new Entry {
                IsPassword = true,
                ReturnType = ReturnType.Go,
                Placeholder = i18n.Password,
            };

            PasswordEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");

            PasswordEntry.Completed += (sender, e) => {
                OnLoginClicked();
            };

            var wrapper = new StackLayout {
                Spacing = 10,

                Children = {
                    new Label {
                        Text = i18n.LoginEmail,
                         FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label))
                    },
                    Loader,
                    EmailEntry,
                    PasswordEntry,

                    (LoginButton = new PrimaryButton {
                        Text = i18n.Login,
                        HeightRequest = 50,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Command = new Command(OnLoginClicked)
                    }),

                    new PrimaryButton (true) {
                        Text = i18n.ForgotPasswordTitle,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        BorderColor = Color.Transparent,
                        HeightRequest = 50,
                        Command = new Command(()=>{
                            PopupNavigation.Instance.PushAsync(new ForgotPasswordPage());
                        })
                    }
                }
            };

            Content = new ScrollView {
                Content = wrapper
            };
        }

        async void OnLoginClicked ()
        {
            Loader.IsLoading = true;

            try {
                // A null result counts as failure without an exception and gets the generic
                // SomethingWrong alert. Only a non-null result raises Complete, and the null check
                // lets it run with no subscriber.
                if (await Framework.Google.Firebase.Auth.SignIn(EmailEntry.Text, PasswordEntry.Text) != null) {
                    Complete?.Invoke(this, new EventArgs());
                }
                else {
                    await this.DisplayAlert(i18n.Error, i18n.SomethingWrong, i18n.Ok);
                }

            }
            catch (Exception e){
                // Exceptions show their own message in an alert on this popup, unlike
                // ForgotPasswordPage, which uses the main page.
                await this.DisplayAlert(i18n.Error, e.Message, i18n.Ok);
            }

            Loader.IsLoading = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Puts the cursor in the email field each time the popup is shown.
            EmailEntry.Focus();
        }
    }
}
