/*
 * Popup that claims a chat invite code and then opens that chat. SubmitCode runs from both the
 * entry's return key and the submit button and passes the code to Invite.ClaimAsync. On success it
 * stores the invite's DocumentId as the user's PendingChatId, saves the user, and waits for either
 * a user update that clears PendingChatId or an 11-second timeout. Both paths end in
 * InviteFinished, which unsubscribes, closes all popups and pushes the chat page unless it is
 * already showing.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Models.Invites;
using Obvodor.Views.Chats;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Mivitor.Xampfire.Firestore.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Invites
{
    public partial class ClaimCodePopup : PopupPage
    {
        Invite ClaimedInvite { get; set; }

        public ClaimCodePopup()
        {
            InitializeComponent();
            CodeEntry.ReturnCommand = new Command(SubmitCode);
            SubmitButton.Command = new Command(SubmitCode);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CodeEntry.Focus();
        }

        async void SubmitCode()
        {
            LoadingLine.IsLoading = true;
            ClaimedInvite = await Invite.ClaimAsync(CodeEntry.Text, BaseModel.GetCollectionName<ChatInvite>());
            if (ClaimedInvite != null)
            {
                Analytics.TrackEvent("chat_code_claimed");
                App.State.AuthUser.PendingChatId = ClaimedInvite.DocumentId;
                await App.State.AuthUser.UpsertAsync(false);
                // Whichever comes first, the cleared PendingChatId or the 11-second wait, calls
                // InviteFinished; the wait only when the claim is still pending.
                App.Instance.AuthManager.UserUpdated += AuthUser_Updated;
                await Task.Delay(11000);
                if (App.State.AuthUser.PendingChatId != null)
                    InviteFinished();
            }
            else
            {
                // A null invite means the claim failed, so the entry is cleared and refocused
                // after the alert for a new attempt.
                CodeEntry.Text = string.Empty;
                Analytics.TrackEvent("chat_code_claim_failed");
                await DisplayAlert(i18n.InviteCodeInvalid, i18n.InviteCodeInvalidDesc, i18n.Ok);
                CodeEntry.Focus();
            }
        }

        void AuthUser_Updated(object sender, UserArgs e)
        {
            if (e.User != null && e.User.PendingChatId == null)
            {
                InviteFinished();
            }
        }

        async void InviteFinished()
        {
            App.Instance.AuthManager.UserUpdated -= AuthUser_Updated;
            // A still-pending claim here means the timeout path won, so the same DocumentId is
            // written and saved again before navigating.
            if (App.State.AuthUser.PendingChatId != null)
            {
                App.State.AuthUser.PendingChatId = ClaimedInvite.DocumentId;
                await App.State.AuthUser.UpsertAsync(false);
            }
            await PopupNavigation.Instance.PopAllAsync();
            var page = App.CurrentPage as ChatPage;
            // If the current page is already the claimed chat, no second copy is pushed.
            if (page != null && page.ChatId == ClaimedInvite.DocumentId)
            {
                return;// Just bail
            }
            await App.CurrentPage.Navigation.PushAsync(new ChatPage(ClaimedInvite.DocumentId));
        }
    }
}
