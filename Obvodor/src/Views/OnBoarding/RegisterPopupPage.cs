/*
 * Collects first name, last name, email and password in a scrolling popup and creates a Firebase
 * account from them. The Return key moves focus from first name to last name to email to password,
 * and Return on the password, like the Sign Up button, runs the same validation and sign-up. The
 * names are handed to AuthManager before the account is created, and Complete is raised only when
 * creation returns a user. Cancel pops the popup without raising anything.
 */
using System;
using Xamarin.Forms;

using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;

namespace Obvodor.Views.OnBoarding
{
	public class RegisterPopupPage : PopupPage
    {
        /// <summary>
        /// Raised only after CreateUser returns a non-null user.
        /// </summary>
        public EventHandler Complete;

        LoadingLine Loader { get; set; }
        Entry FirstName { get; set; }
        Entry LastName { get; set; }
        Entry EmailEntry { get; set; }
        Entry PasswordEntry { get; set; }
        PrimaryButton SignUpButton { get; set; }

        public RegisterPopupPage() : base(true)
        {
            Loader = new LoadingLine();

            FirstName = new Entry
            {
                Keyboard = Keyboard.Text,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.FirstName,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            FirstName.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");
            // The lambda reads LastName when the event fires, so it does not matter that LastName
            // is assigned further down.
            FirstName.Completed += (sender, e) => LastName.Focus();
            
            LastName = new Entry
            {
                Keyboard = Keyboard.Text,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.LastName,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            LastName.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");
            LastName.Completed += (sender, e) => EmailEntry.Focus();

            EmailEntry = new Entry
            {
                Keyboard = Keyboard.Email,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.Email,
            };
            EmailEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");
            EmailEntry.Completed += (sender, e) => PasswordEntry.Focus();

            // Starts as an empty string rather than unset, so the Text.Length check in
            // OnSignUpClicked has a value to read even if nothing was typed.
            PasswordEntry = new Entry()
            {
                Text = "",
                IsPassword = true,
                ReturnType = ReturnType.Go,
                Placeholder = i18n.Password
            };
            PasswordEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "SecondaryTextColor");
            // Pressing Go on the keyboard submits exactly as the Sign Up button does.
            PasswordEntry.Completed += (sender, e) => OnSignUpClicked();

            SignUpButton = new PrimaryButton
            {
                Text = i18n.SignUp,
                Command = new Command(() => OnSignUpClicked())
            };
            var cancelButton = new PrimaryButton(true)
            {
                Text = i18n.Cancel,
                BorderColor = Color.Transparent,
                Command = new Command(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync())
            };

            var nameGroup = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    FirstName,
                    LastName
                }
            };
            var title = new Label
            {
                Text = i18n.SignUp,
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label))
            };
            var stack = new StackLayout
            {
                Spacing = 7,
                Children = 
                {
                    title,
                    Loader,
                    nameGroup,
                    EmailEntry,
                    PasswordEntry,
                    SignUpButton,
                    cancelButton
                }
            };

            Content = new ScrollView
            {
                Content = stack
            };
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: a blank first name, then a password
        /// under 6 characters, so "abc12" is refused. Last name and email are not checked here;
        /// problems with them surface as the exception message from CreateUser.
        /// </summary>
        async void OnSignUpClicked()
        {
            if (string.IsNullOrWhiteSpace(FirstName.Text))
            {
                await App.Instance.MainPage.DisplayAlert(i18n.NameInvalid, i18n.NameCriteria, i18n.Ok);
                return;
            }
            else if (PasswordEntry.Text.Length < 6)
            {
                await App.Instance.MainPage.DisplayAlert(i18n.PasswordInvalid, i18n.PasswordCriteria, i18n.Ok);
                return;
            }

            Loader.IsLoading = true;
            try
            {
                // Runs before the account exists, so the names are passed on even when creation
                // later fails.
                App.Instance.AuthManager.SignupUserInfo(FirstName.Text, LastName.Text);
                var user = await Firebase.Auth.CreateUser(EmailEntry.Text, PasswordEntry.Text);
                // A null result without an exception gets a generic error and leaves the popup
                // open.
                if (user != null)
                {
                    Complete?.Invoke(this, new EventArgs());
                }
                else
                {
                    await App.Instance.MainPage.DisplayAlert(i18n.Error, i18n.SomethingWrong, i18n.Ok);
                }
            }
            catch (Exception ex)
            {
                await App.Instance.MainPage.DisplayAlert(i18n.Error, ex.Message, i18n.Ok);
            }
            // Reached after success, a null user or an exception, so the loader always stops.
            Loader.IsLoading = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (FirstName != null)
            {
                // Puts the cursor in the first field when the popup shows, so typing can start
                // right away.
                FirstName.Focus();
            }
            else
            {
                EmailEntry.Focus();
            }
        }
    }
}
