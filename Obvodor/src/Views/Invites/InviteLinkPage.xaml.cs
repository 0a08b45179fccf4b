/*
 * Page that hosts an InviteLinkView for either a chat or a group; the parameterless constructor
 * sets the padding and title for both.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Invites
{
	public class InviteLinkPage : ContentPage
	{
		public InviteLinkPage()
		{
			Padding = 20;
			Title = Framework.i18n.ShareLink;
		}

		public InviteLinkPage(Models.Chats.Chat chat) : this()
		{
			Content = new InviteLinkView(chat);
		}

		public InviteLinkPage(Models.Groups.Group group, string smallGroupChatId) : this()
		{
			Content = new InviteLinkView(group, smallGroupChatId);
		}
	}
}
