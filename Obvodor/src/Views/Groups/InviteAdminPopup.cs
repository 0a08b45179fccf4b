/*
 * Shows a popup that takes an email address, checks it, and sends an admin invitation for the
 * given group to a cloud function. On success it builds a second layout with a share link and
 * swaps it in. The email layout is built in the constructor. The invite layout is built only after
 * the request succeeds, and the content swap waits for both steps. One loader instance sits in
 * both layouts, so the spinner started before the request is the one stopped after the swap.
 * Background dismissal is turned off for the whole submission and turned back on at every exit.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Obvodor.Views.Behaviors;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    public class InviteAdminPopup : PopupPage
    {
        /// <summary>
        /// Placed in both emailLayout and inviteLayout so one loading state covers the change from
        /// one layout to the other.
        /// </summary>
        private LoadingLine loader;

        private Entry emailInput;
        private StackLayout emailLayout;

        private StackLayout inviteLayout;

        public Models.Groups.Group Group { get; set; }
  
        public bool HasSubmitted { get; set; }

        /// <summary>
        /// Stays null until InitInviteLayout assigns the generated link. The copy command and the
        /// share handler read it at click time.
        /// </summary>
        public string ShareUrl { get; set; }

        /// <summary>
        /// Group must be set before InitEmailLayout runs, because the description reads
        /// Group.Type.ToLower(). A null Group or Type throws here.
        /// </summary>
        public InviteAdminPopup(Models.Groups.Group group) : base(true)
        {
            this.Group = group;

            loader = new LoadingLine();

            this.InitEmailLayout();

            this.Content = emailLayout;
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

            // Focus is requested only after the appearing animation finishes, when the entry is
            // already on screen.
            this.emailInput.Focus();
        }

        void InitEmailLayout()
        {
            this.emailInput = new Entry()
            {
                Keyboard = Keyboard.Email,
                Placeholder = i18n.Email,
                Margin = new Thickness(0, 10)
            };
            this.emailInput.Behaviors.Add(new EmailValidator());

            var submitButton = new PrimaryButton()
            {
                Text = i18n.Invite,
                Command = new Command(() => HandleSave())
            };

            var description = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = string.Format(i18n.InviteAdminDesc, Group.Type.ToLower())
            };

            this.Animation = new Rg.Plugins.Popup.Animations.MoveAnimation(Rg.Plugins.Popup.Enums.MoveAnimationOptions.Top, Rg.Plugins.Popup.Enums.MoveAnimationOptions.Top)
            {
                DurationIn = 400,
                DurationOut = 200
            };

            this.emailLayout = new StackLayout()
            {
                Children =
                {
                    loader,
                    description,
                    emailInput,
                    submitButton,
                }
            };
        }

        /// <summary>
        /// Creates the share link before building any views. If link creation throws, inviteLayout
        /// stays unassigned and HandleSave's catch path keeps the email layout shown.
        /// </summary>
        async Task InitInviteLayout()
        {
            // The link is built from the signed-in user's id alone, not from the group or the
            // invited email.
            ShareUrl = await Firebase.DynamicLinkCreate("https://obvodor.example/invite/app/" + App.State.AuthUser.Id, true, false, null);

            var descriptionLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = i18n.HeresYourAdminsInviteLink
            };

            var inviteLabel = new Label()
            {
                Text = ShareUrl,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var copyButton = new Button()
            {
                FontFamily = Obvodor.Resources.FontAwesome.FontLight,
                FontSize = 20,
                Text = Obvodor.Resources.FontAwesome.Copy,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                Command = new Command(() =>
                {
                    // Reads ShareUrl when the button is pressed, so it copies whatever link is
                    // current at that moment.
                    Clipboard.SetTextAsync(ShareUrl);
                })
            };
            copyButton.SetDynamicResource(Button.TextColorProperty, "BlueWhite");

            var linkLayout = new StackLayout()
            {
                Margin = new Thickness(0,10),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    inviteLabel,
                    copyButton
                },
                HorizontalOptions = LayoutOptions.Center
            };

            var linkDescLabel = new Label()
            {
                Text = i18n.InviteAppLinkDesc,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var shareButton = new PrimaryButton()
            {
                Text = i18n.Share
            };
            shareButton.Pressed += this.HandleShareButtonPressed;

            this.inviteLayout = new StackLayout()
            {
                Children =
                {
                    loader,
                    descriptionLabel,
                    linkLayout,
                    linkDescLabel,
                    shareButton,
                }
            };
        }

        async void HandleSave()
        {
            this.CloseWhenBackgroundIsClicked = false;

            bool isEmailMatch = Regex.IsMatch(
                     emailInput.Text ?? "",
                     @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                     @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                     System.Text.RegularExpressions.RegexOptions.IgnoreCase,
                     TimeSpan.FromMilliseconds(250));

            if (!isEmailMatch)
            {
                // Background closing is restored only after the alert has been dismissed.
                await this.DisplayAlert(i18n.EmailInvalid, i18n.EmailInvalidDesc, i18n.Ok);
                this.CloseWhenBackgroundIsClicked = true;
                return;
            }

            this.loader.IsLoading = true;

            // Logged before the request, so it is recorded even when the request later fails.
            Analytics.TrackEvent("invite_admin_app_code_generated");

            // If this request or the link creation throws, the loader is turned off and background
            // closing is turned back on.
            try
            {
                // Sends the group, the invited email, and the requesting user's id, name and email
                // as form fields.
                await API.MakeRequest(Environment.CloudFunctionDomain + "handleGroupAdminInvite", System.Net.Http.HttpMethod.Post, new Dictionary<string, string>
                {
                    { "groupId", Group.Id },
                    { "groupName", Group.Name },
                    { "groupType", Group.Type },
                    { "email", this.emailInput.Text },
                    { "requestorId", App.State.AuthUser.Id },
                    { "requestorName", App.State.AuthUser.FullName },
                    { "requestorEmail", App.State.AuthUser.Email }
                });

                // Built only after the request returns, so a failed request never creates a share
                // link.
                await this.InitInviteLayout();
            }
            catch (Exception)
            {
                this.loader.IsLoading = false;
                this.CloseWhenBackgroundIsClicked = true;
                return;
            }

            // Reached only when both the request and the link creation succeeded.
            this.Content = this.inviteLayout;

            this.loader.IsLoading = false;

            this.CloseWhenBackgroundIsClicked = true;
        }

        async void HandleShareButtonPressed(object sender, EventArgs e)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = $"{i18n.InviteAppLinkShareDesc} {ShareUrl}",
            });
        }
    }
}
