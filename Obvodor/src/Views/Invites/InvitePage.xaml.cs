/*
 * Bottom-sliding popup that lets the user choose between sharing a chat invite code and an invite
 * link, then closes itself and pushes the chosen page for the stored chat.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Invites
{
	public partial class InvitePage : PopupPage
	{
		Models.Chats.Chat ThisChat { get; set; }

		public InvitePage(Models.Chats.Chat chat)
		{
			InitializeComponent();

			Title = Framework.i18n.Invite;
			ThisChat = chat;
			Animation = new MoveAnimation(Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom, Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom);

			InviteCodeButton.Clicked += InviteCodeButton_Clicked;
			InviteLinkButton.Clicked += InviteLinkButton_Clicked;
		}

		private void InviteLinkButton_Clicked(object sender, EventArgs e)
		{
			// The page is pushed onto App.CurrentPage's navigation stack, not onto the popup being
			// dismissed.
			PopupNavigation.Instance.PopAsync();
			App.CurrentPage.Navigation.PushAsync(new InviteLinkPage(ThisChat));
		}

		private void InviteCodeButton_Clicked(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync();
			App.CurrentPage.Navigation.PushAsync(new InviteCodePage(ThisChat));
		}
	}
}
