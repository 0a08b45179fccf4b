/*
 * Code-behind for the give page, with a looping heartbeat animation on a heart label and tap
 * handlers for giving, inviting, rating, testimony and feedback. Giving and testimony open web
 * pages keyed by the signed-in user's id, and invite and rate push popups. Feedback prefers an
 * in-app chat with the official account, falls back to the email composer, and then to an alert.
 */
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Invites;

using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GivePage : ObvodorPage
    {
        public GivePage() : base(false)
        {
            InitializeComponent();
            Title = i18n.Give;
            IconImageSource = "ic_give";

            var myAnimation = new Animation();
            // Scale rises from 1 to 1.5 over the first half and falls back to 1 over the second.
            // The repeat callback returns true, so the 1750 ms beat, stepped every 16 ms, repeats
            // without end.
            myAnimation.Add(0, 0.5, new Animation(v => GiveHeartLabel.Scale = v, 1.0, 1.5, Easing.SinIn));
            myAnimation.Add(0.5, 1, new Animation(v => GiveHeartLabel.Scale = v, 1.5, 1, Easing.SinOut));
            myAnimation.Commit(this, "HeartbeatAnimation", 16, 1750, null, null, () => true);
        }

        private async void Give_Tapped(object sender, EventArgs e)
        {
            IsLoading = true;
            // A nonce is created only once per user and saved with UpsertAsync before the browser
            // opens, so this tap and every later one send the stored value.
            if (string.IsNullOrWhiteSpace(App.State.AuthUser.Donation.Nonce))
            {
                App.State.AuthUser.Donation.Nonce = Guid.NewGuid().ToString();
                await App.State.AuthUser.UpsertAsync();
            }
            IsLoading = false;
            var platform = Device.RuntimePlatform == Device.iOS ? "ios" : "android";
            await Browser.OpenAsync($"https://obvodor.example/#give?userId={App.State.AuthUser.Id}&nonce={App.State.AuthUser.Donation.Nonce}&utm_source=obvodor-{platform}");
        }

        private void Invite_Tapped(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AppInvitePage(), true);
        }

        private void Rate_Tapped(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new GiveFollowPopup(), true);
        }

        private void Testimony_Tapped(object sender, EventArgs e)
        {
            Browser.OpenAsync($"https://obvodor.example/testimony?userId={App.State.AuthUser.Id}");
        }

        private async void Feedback_Tapped(object sender, EventArgs e)
        {
            // Matches a chat whose MemberIndex holds exactly two keys: the official account's uid
            // (dev or prod, per Environment) and the current user's id.
            var chat = App.Instance.AuthManager.ChatsViewModel.Items.FirstOrDefault(i => (i is Chat item) && item.MemberIndex.ContainsKey(Environment.ObvodorUid) && item.MemberIndex.ContainsKey(App.State.AuthUser.Id) && item.MemberIndex.Count == 2) as Chat;
            if (chat != null)
            {
                await Navigation.PushAsync(new ChatPage(chat));
            }
            else
            {
                // If composing throws for any reason, the address is shown in an alert instead.
                try
                {
                    await Email.ComposeAsync("Feedback", null, "team@obvodor.example");
                }
                catch
                {
                    await DisplayAlert("Send Feedback", "We'd love to hear how we can improve the app for you! Send your feedback to team@obvodor.example 😇", i18n.Ok);
                }
            }
        }


    }
}
