/*
 * Builds the sign-in screen with a logo, a loading line, sign-in buttons for Apple (iOS 13 or
 * later only), Google, Facebook and email, and a create-account button. Each provider button shows
 * the loading line when clicked. It then calls OnLogin with no argument on success, or with the
 * error description on failure. The email and registration popups call OnLogin when they complete.
 * OnLogin closes any open popups, then either starts the auth listener or shows the error and
 * hides the loading line.
 */
using System;
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Obvodor.Views.OnBoarding {
    public class LoginPage : ContentPage {
        public const double ButtonHeight = 50;

        public static readonly Thickness InputSpacing = new Thickness(0, 0, 0, 10);
        private Xamarin.Forms.Button RegisterButton { get; set; }
        private LoadingLine Loader { get; set; }

        public LoginPage() {
            // The Android soft-input mode is set to resize, so the window shrinks around the
            // on-screen keyboard. It is set on the application, so it also applies to pages shown
            // after this one.
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            NavigationPage.SetHasNavigationBar(this, false);

            Loader = new LoadingLine();

            // Stays null on other platforms and on older iOS versions, which keeps it out of the
            // stack below.
            AppleSignInButton appleSignBtn = null;
            if (Device.RuntimePlatform == Device.iOS && Environment.IsOSVersionAtLeast(13, 0)) {
                appleSignBtn = new AppleSignInButton {
                    HeightRequest = ButtonHeight
                };

                // The loading line is turned on at click time. Only OnLogin turns it off, and only
                // when sign-in fails.
                appleSignBtn.OnClicked += (sender, e) => {
                    Loader.IsLoading = true;
                };

                appleSignBtn.OnSignIn += (sender, e) => {
                    OnLogin();
                };

                appleSignBtn.OnSignInError += (sender, e) => {
                    OnLogin(e.Description);
                };
            }

            GoogleSignInButton googleBtn = new GoogleSignInButton() {
                Text = i18n.LoginGoogle,
                HeightRequest = ButtonHeight,
                CornerRadius = 25,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                BorderColor = Color.White
            };

            googleBtn.OnClicked += (sender, e) => {
                Loader.IsLoading = true;
            };

            googleBtn.OnSignIn += (sender, e) => {
                OnLogin();
            };

            googleBtn.OnSignInError += (sender, e) => {
                OnLogin(e.Description);
            };

            // Drawn over the Google button in the same AbsoluteLayout. InputTransparent lets taps
            // on the icon pass through to the button beneath.
            Label googleIcon = new Label() {
                FontFamily = FontAwesome.FontBrands,
                Text = FontAwesome.Google,
                TextColor = Color.White,
                InputTransparent = true,
                FontSize = 24,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0)
            };

            AbsoluteLayout googleLayout = new AbsoluteLayout();
            // Both children fill the whole layout (proportional 0,0,1,1). The icon appears at the
            // button's left edge only because of its 15-point left margin.
            googleLayout.Children.Add(googleBtn, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            googleLayout.Children.Add(googleIcon, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var fbBtn = new FacebookSignInButton() {
                Text = i18n.LoginFacebook,
                HeightRequest = ButtonHeight,
                CornerRadius = 25,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                BorderColor = Color.White
            };

            fbBtn.OnClicked += (sender, e) => {
                Loader.IsLoading = true;
            };

            fbBtn.OnSignIn += (sender, e) => {
                OnLogin();
            };

            fbBtn.OnSignInError += (sender, e) => {
                OnLogin(e.Description);
            };


            Label fbIcon = new Label() {
                FontFamily = FontAwesome.FontBrands,
                Text = FontAwesome.Facebook,
                TextColor = Color.White,
                InputTransparent = true,
                FontSize = 24,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0)
            };

            AbsoluteLayout fbLayout = new AbsoluteLayout();
            fbLayout.Children.Add(fbBtn, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            fbLayout.Children.Add(fbIcon, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // Both popups are created once with the page and reused each time their button is
            // tapped, so each Complete handler is subscribed only once.
            LoginEmailPopupPage loginPage = new LoginEmailPopupPage();
            loginPage.Complete += (s, e) => OnLogin();
            RegisterPopupPage regPage = new RegisterPopupPage();
            regPage.Complete += (sender, e) => {
                OnLogin();
            };

            var emailLoginBtn = new Xamarin.Forms.Button() {
                Text = i18n.LoginEmail,
                HeightRequest = ButtonHeight,
                CornerRadius = 25,
                BackgroundColor = Color.Transparent,
                BorderWidth = 2,
                BorderColor = Color.White,
                Command = new Command(() => {
                    // PushAsync is not awaited, so the command returns before the popup has
                    // finished appearing.
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(loginPage, true);
                })
            };

            Label emailIcon = new Label() {
                FontFamily = FontAwesome.FontSolid,
                Text = FontAwesome.Envelope,
                TextColor = Color.White,
                InputTransparent = true,
                FontSize = 24,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0)
            };

            AbsoluteLayout emailLoginLayout = new AbsoluteLayout();
            emailLoginLayout.Children.Add(emailLoginBtn, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            emailLoginLayout.Children.Add(emailIcon, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            RegisterButton = new Xamarin.Forms.Button {
                FontAttributes = FontAttributes.Bold,
                HeightRequest = ButtonHeight,
                CornerRadius = 25,
                Text = i18n.CreateAccount,
                Command = new Command(() => {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(regPage, true);
                })
            };

            // Dynamic resources follow the current theme. The register button reverses the two
            // tertiary colors used for the page background and text.
            RegisterButton.SetDynamicResource(BackgroundColorProperty, "TertiaryTextColor");
            RegisterButton.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "TertiaryColor");

            Label altText = new Label {
                Text = i18n.Or,
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                Margin = new Thickness(0, 15),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            altText.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

            Label obvodorLogo = new Label() {
                FontFamily = ObvodorFont.Font,
                Text = ObvodorFont.ObvodorLogo,
                Margin = new Thickness(0, 0, 0, 40),
                FontSize = 55,
                HorizontalTextAlignment = TextAlignment.Center
            };

            obvodorLogo.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

            StackLayout stack = new StackLayout {
                Margin = 30,
                Spacing = 10,
                WidthRequest = 400,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    obvodorLogo,
                    Loader,
                    googleLayout,
                    fbLayout,
                    emailLoginLayout,
                    altText,
                    RegisterButton
                }
            };

            if (appleSignBtn != null) {
                // Index 2 places the Apple button after the logo and the loading line, ahead of
                // the Google button.
                stack.Children.Insert(2, appleSignBtn);
            }

            ScrollView scroll = new ScrollView() {
                Content = stack
            };

            scroll.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "TertiaryColor");

            Content = scroll;
        }

        /// <summary>
        /// Pops all popups first, so an email or registration popup that has completed does not
        /// stay over the page. On success it hands off to the auth manager and leaves the loading
        /// line running. On error it shows an alert and stops the loading line so the user can try
        /// again.
        /// </summary>
        private void OnLogin(string errMsg = null) {
            if (PopupNavigation.Instance.PopupStack.Count > 0) {
                PopupNavigation.Instance.PopAllAsync();
            }

            if (errMsg == null) {
                App.Instance.AuthManager.StartAuthListener(true);
            } else {
                this.DisplayAlert(i18n.Error, errMsg, i18n.Ok);
                Loader.IsLoading = false;
            }
        }
    }
}
