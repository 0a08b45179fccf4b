/*
 * Page built in code that lists the device contacts, loading them once at construction and again
 * whenever the sync button is pressed. An entry for typing a contact sits above the list. GetLink
 * builds a link-type chat invite for ChatId.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.ContactService;
using Obvodor.Framework.Google;
using Obvodor.Views.Controls;
using Obvodor.Views.Chats;

namespace Obvodor.Views.Invites
{
	public class InviteContactsPage : ContentPage
	{
		public InviteContactsPage(string chatId)
		{
			Title = Framework.i18n.Invite;
			ChatId = chatId;

			ContactEntry = new Entry
			{
				Placeholder = "TEMP: Enter a name, email, or cell phone number"
			};

			BindingContext = App.State;

			SyncContactsButton = new PrimaryButton
			{
				Text = "TEMP: Sync Contacts",
				Command = new Command(LoadContacts)
			};

			ContactsList = new ListView
			{
				ItemTemplate = new DataTemplate(typeof(ContactCell))
			};

			// SyncContactsInfoLayout holds SyncContactsButton and is placed in this layout.
			SyncContactsInfoLayout = new StackLayout
			{
				Children = { SyncContactsButton }
			};

			Content = new StackLayout
			{
				Children =
				{
					ContactEntry,
					SyncContactsInfoLayout,
					ContactsList
				}
			};

			ContactEntry.TextChanged += ContactEntry_TextChanged;

			// LoadContacts starts on a pool thread and sets ItemsSource on the main thread.
			Task.Run(LoadContacts);
		}

		private void ContactEntry_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		/// <summary>
		/// Each call replaces ItemsSource with the full list from the contact service, so syncing
		/// again refreshes the list rather than appending to it.
		/// </summary>
		private async void LoadContacts()
		{
			var contacts = await CrossContactService.Current.GetContactListAsync();
			Device.BeginInvokeOnMainThread(() => ContactsList.ItemsSource = contacts);
		}

		private async void GetLink()
		{
			var invite = new Models.Invites.ChatInvite
			{
				Type = Models.Invites.InviteType.Link,
				UserId = App.State.AuthUser.Id,
				DocumentId = ChatId
			};
			// The invite is saved first; the dynamic link URL is then built from invite.Id.
			await invite.UpsertAsync(false);

			await Firebase.DynamicLinkCreate("https://app.example/invite/chat/" + invite.Id, true, false);
		}

		Entry ContactEntry { get; set; }
		StackLayout SyncContactsInfoLayout { get; set; }
		PrimaryButton SyncContactsButton { get; set; }
		ListView ContactsList { get; set; }
		string ChatId { get; set; }
	}
}
