/*
 * Builds a shareable invite link that carries the signed-in user's Id and lets the user copy or
 * share it. The constructor starts GenerateCode without awaiting it. When Firebase returns the
 * short link, GenerateCode fills the label, swaps the spinner for the link layout and wires the
 * copy and share buttons.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Framework;
using Obvodor.Framework.Google;

namespace Obvodor.Views.Invites
{
    public partial class AppInvitePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        string ShareUrl { get; set; }

        public AppInvitePage()
        {
            InitializeComponent();
            Title = i18n.ShareLink;
            Analytics.TrackEvent("invite_app_code_generated");
            GenerateCode();
        }

        async void GenerateCode()
        {
            ShareUrl = await Firebase.DynamicLinkCreate("https://app.example/invite/app/" + App.State.AuthUser.Id, true, false);
            ShareLink.Text = ShareUrl;
            LinkLayout.IsVisible = true;
            LoadingSpinner.IsVisible = false;
            CopyButton.Command = new Command(() => Clipboard.SetTextAsync(ShareUrl));
            // Share is wired only here, so tapping Share before the link exists does nothing.
            ShareButton.Clicked += ShareButton_Clicked;
        }

        async void ShareButton_Clicked(object sender, System.EventArgs e)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = i18n.InviteAppLinkShareDesc + " " + ShareUrl
            });
        }
    }
}
