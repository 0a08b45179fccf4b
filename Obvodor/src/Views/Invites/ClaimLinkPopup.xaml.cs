/*
 * Claims an invite from the given collection the first time the popup appears, then swaps the
 * loading spinner for a message saying whether the claim worked. Invite is the shared state:
 * ClaimCode fills it, OnAppearing checks it to avoid a second claim, and OpenButton_Clicked reads
 * its DocumentId to open the chat, group or journey. The open button is made visible only after a
 * successful claim.
 */
using System;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Views.Chats;
using Obvodor.Views.Groups;
using Mivitor.Xampfire.Firestore.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Invites
{
	public partial class ClaimLinkPopup : PopupPage
	{
		string InviteId { get; set; }
		Models.Invites.Invite Invite { get; set; }
		string InviteCollection { get; set; }

		public ClaimLinkPopup(string inviteId, string inviteCollection)
		{
			InviteId = inviteId;
			InviteCollection = inviteCollection;

			InitializeComponent();

			DismissButton.Command = new Command(() => PopupNavigation.Instance.PopAllAsync());
			OpenButton.Clicked += OpenButton_Clicked;
		}

		private async void ClaimCode(string inviteId)
		{
			// A null result takes the failure branch; the collection name then only decides which
			// wording the labels use.
			Invite = await Models.Invites.Invite.ClaimAsync(inviteId, InviteCollection);

			if (Invite == null)
			{
				TitleLabel.Text = Framework.i18n.InviteLinkInvalid;
				if (InviteCollection == BaseModel.GetCollectionName<Models.Invites.ChatInvite>()) DetailsLabel.Text = Framework.i18n.ChatInviteLinkInvalidDesc;
				else DetailsLabel.Text = Framework.i18n.GroupInviteLinkInvalidDesc;
				DismissButton.Text = Framework.i18n.Ok;
				Analytics.TrackEvent("invite_link_claim_failed");
			}
			else
			{
				if (InviteCollection == BaseModel.GetCollectionName<Models.Invites.ChatInvite>()) DetailsLabel.Text = string.Format(Framework.i18n.YouveBeenAddedToChat, Invite.UserName, Invite.DocumentName);
				else DetailsLabel.Text = string.Format(Framework.i18n.YouveBeenAddedToGroup, Invite.UserName, Invite.DocumentName);

				OpenButton.IsVisible = true;
				Analytics.TrackEvent("invite_link_claimed");
			}

			DetailsLabel.IsVisible = true;
			LoadingSpinner.IsVisible = false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// After a successful claim Invite is set, so the popup appearing again does not claim
			// twice; after a failure it stays null and the claim runs again.
			if (Invite == null) ClaimCode(InviteId);
		}

		private async void OpenButton_Clicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync();

			// InboxPage is pushed first and without animation, so going back from the chat or
			// group page lands on the inbox.
			if (!(App.CurrentPage is InboxPage)) await App.CurrentPage.Navigation.PushAsync(new InboxPage(), false);

			// Any collection that is neither the chat nor the group invite collection is opened as
			// a journey.
			if (InviteCollection == BaseModel.GetCollectionName<Models.Invites.ChatInvite>()) await App.CurrentPage.Navigation.PushAsync(new ChatPage(Invite.DocumentId));
			else if (InviteCollection == BaseModel.GetCollectionName<Models.Invites.GroupInvite>()) await App.CurrentPage.Navigation.PushAsync(new GroupProfilePage<Models.Groups.Group>(Invite.DocumentId));
			else await App.CurrentPage.Navigation.PushAsync(new GroupProfilePage<Models.Groups.Journey>(Invite.DocumentId));
		}
	}
}
