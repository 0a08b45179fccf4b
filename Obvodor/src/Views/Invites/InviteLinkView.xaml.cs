/*
 * Builds and shows a shareable invite link for a chat, group or journey, or shows a link that
 * already exists. The chat and group constructors store their target and call GenerateCode, which
 * saves an invite, turns its URL into a dynamic link and assigns ShareUrl. The ShareUrl setter
 * swaps the spinner for the link text. LinkGenerated is raised once the link is set, and the share
 * and copy buttons do nothing until ShareUrl holds text.
 */
using System;
using System.ComponentModel;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Views.Controls;

namespace Obvodor.Views.Invites
{
	[DesignTimeVisible(true)]
	public partial class InviteLinkView : ContentView
	{
		public class LinkArgs
		{
			public string Url { get; set; }
		}

		public event EventHandler<LinkArgs> LinkGenerated;

		Models.Chats.Chat ThisChat { get; set; }
		Models.Groups.Group ThisGroup { get; set; }
		Models.Groups.Journey ThisJourney { get; set; }
		string SmallGroupChatId { get; set; }
		string ChatJourneyId { get; set; }
		string shareUrl;
		string ShareUrl
		{
			get { return shareUrl; }
			set
			{
				shareUrl = value;
				ShareLink.Text = value;

				ShareLink.IsVisible = true;
				LoadingSpinner.IsVisible = false;
			}
		}

		public InviteLinkView()
		{
			InitializeComponent();

			// Hours are turned into whole days with Math.Round, which rounds halves to even: 72
			// hours shows 3, and 60 hours (2.5) shows 2.
			ExpirationLabel.Text = Framework.i18n.InviteLinkInstructions.Replace("$days", Math.Round(App.State.Globals.ChatInvites.LinkExpirationHours / 24.0).ToString());

			ShareButton.Clicked += ShareButton_Clicked;
			CopyButton.Clicked += CopyButton_Clicked;
		}

		public InviteLinkView(Models.Chats.Chat chat) : this()
		{
			ThisChat = chat;
			ChatJourneyId = chat.ActiveJourney?.Id;
			GenerateCode();
		}

		public InviteLinkView(Models.Groups.Group group, string smallGroupChatId) : this()
		{
			ThisGroup = group;
			// The Journey check is by runtime type, so a Journey passed in as a group gets a
			// journey invite in GenerateCode.
			ThisJourney = group as Models.Groups.Journey;
			SmallGroupChatId = smallGroupChatId;
			GenerateCode();
		}

		public InviteLinkView(string existingLink) : this()
		{
			ShareUrl = existingLink;
		}

		private async void GenerateCode()
		{
			Models.Invites.Invite invite;
			string collection;
			// The chat case wins over the others, and a group that is not a Journey falls to the
			// last branch; the collection word picked here goes into both the analytics event name
			// and the URL path, as in invite/journey/{inviteId}/{userId}.
			if (ThisChat != null)
			{
				invite = new Models.Invites.ChatInvite
				{
					Type = Models.Invites.InviteType.Link,
					UserId = App.State.AuthUser.Id,
					UserName = App.State.AuthUser.FullName,
					DocumentId = ThisChat.Id,
					DocumentName = ThisChat.Name,
					JourneyId = ChatJourneyId
				};
				collection = "chat";
			}
			else if (ThisJourney != null)
			{
				invite = new Models.Invites.JourneyInvite
				{
					Type = Models.Invites.InviteType.Link,
					UserId = App.State.AuthUser.Id,
					UserName = App.State.AuthUser.FullName,
					DocumentId = ThisJourney.Id,
					DocumentName = ThisJourney.Name,
					SmallGroupChatId = SmallGroupChatId
				};
				collection = "journey";
			}
			else
			{
				invite = new Models.Invites.GroupInvite
				{
					Type = Models.Invites.InviteType.Link,
					UserId = App.State.AuthUser.Id,
					UserName = App.State.AuthUser.FullName,
					DocumentId = ThisGroup.Id,
					DocumentName = ThisGroup.Name,
					SmallGroupChatId = SmallGroupChatId
				};
				collection = "group";
			}

			await invite.UpsertAsync(false);

			Analytics.TrackEvent("invite_link_" + collection + "_generated");

			ShareUrl = await Firebase.DynamicLinkCreate("https://app.example/invite/" + collection + "/" + invite.Id + "/" + App.State.AuthUser.Id, true, false,
				socialMeta: new SocialMetaTagParameters
				{
					Title = invite.DocumentName
				});

			// Raised only after ShareUrl is set, so handlers see the link already shown in the
			// view.
			LinkGenerated?.Invoke(this, new LinkArgs { Url = ShareUrl });
		}

		private void ShareButton_Clicked(object sender, EventArgs e)
		{
			if (ShareUrl?.Length > 0) Share.RequestAsync(new ShareTextRequest { Text = Framework.i18n.InviteLinkShareDesc + " " + ShareUrl });
		}

		private void CopyButton_Clicked(object sender, EventArgs e)
		{
			if (ShareUrl?.Length > 0) Clipboard.SetTextAsync(ShareUrl);
		}
	}
}
