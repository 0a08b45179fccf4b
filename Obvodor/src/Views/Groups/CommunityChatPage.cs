/*
 * Shows a group's community chat on top of a generic chat page bound to the group's Message
 * subcollection, ordered by CreatedAt descending and reversed for display. The page starts either
 * from a group or from an id; with an id, the group is fetched first and Init runs only if that
 * fetch succeeds. A sent message is added to the list with a client-made id, then written, and
 * then MessageSent is raised. Messages added after the page appeared raise the group's message
 * count. On leaving, that count is compared with the user's stored read count.
 */
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Mivitor.Xampfire.Firestore.ViewModels;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Obvodor.Extensions;
using System;
using Obvodor.Views.Components;
using System.Linq;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Views.Groups
{
	public class CommunityChatPage : Chats.GenericChatPage<Message>
	{
		public Group ThisGroup { get; set; }
		DateTime PageAppearedAt { get; set; }
		MenuPopup.MenuItem MembersItem { get; set; }
		public event EventHandler<MessageSentArgs> MessageSent;
		public class MessageSentArgs : EventArgs
        {
			public Group Group { get; set; }
			public Message Message { get; set; }
        }

		/// <summary>
		/// If the fetch throws, the error is only written to the console and the page keeps just
		/// what the base constructor built.
		/// </summary>
		public CommunityChatPage(string groupId)
		{
			FetchAndInit(groupId);
		}

		public CommunityChatPage(Group group)
		{
			Init(group);
		}

		async void FetchAndInit(string groupId)
		{
			try
			{
				var fetchedGroup = await Group.GetAsync(groupId);
				Init(fetchedGroup);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		void Init(Group group)
		{
			Title = Framework.i18n.Community;
			// A null group leaves the page with only its title set: no menu, list or handlers.
			if (group == null) return;

			ThisGroup = group;

			Framework.Analytics.TrackEvent("group_community_viewed");

			MembersItem = new MenuPopup.MenuItem(Framework.i18n.Members, async () =>
			{
				await Navigation.PushAsync(new GroupFollowersPage(ThisGroup));
			}, FontAwesome.Users);

			var settingsItem = new ToolbarItem(Framework.i18n.Settings, "ic_ellipsis_v", () =>
			{
				PopupNavigation.Instance.PushAsync(new MenuPopup(new[] { MembersItem }));
			});
			ToolbarItems.Add(settingsItem);

			Init(new CollectionViewModel<Message>(Framework.Google.Firebase.Firestore)
			{
				ExplicitPath = group.GetSubcollectionRef<Message>().GetPath(),
				OrderBy = "CreatedAt",
				OrderByDescending = true,
				ReverseListOrder = true
			});

			SendClicked += async (sender, e) =>
			{
				var msg = new Message(App.State.AuthUser)
				{
					Content = e.Message,
					Type = "Text",
					Tags = PostEditor.Editor.AllTags
				};
				msg.SetId<Message>(Framework.Google.Firebase.Firestore.GenerateUid(), ThisGroup.GetSubcollectionRef<Message>().GetPath());
				// Added at the end of the list and scrolled to, since the list is shown in
				// reversed order with the newest message last.
				ViewModel.Items.Add(msg);

				Device.BeginInvokeOnMainThread(() => ScrollToBottom(true));

				try
				{
					Framework.Analytics.TrackEvent("chat_message_sent");
					await msg.UpsertAsync();
				}
				catch (Exception err)
				{
					if (err.Message.Contains("permission"))
					{
						await Navigation.PopAsync();
					}
					else
					{
						ViewModel.Items.Remove(msg);
						Console.WriteLine(err);
						return;
					}
				}

				// Raised even when the write failed for want of permission and the page was popped.
				MessageSent?.Invoke(this, new MessageSentArgs
				{
					Group = ThisGroup,
					Message = msg
				});
			};

			AddContentClicked += (sender, e) =>
			{
				PopupNavigation.Instance.PushAsync(new Chats.AddContentPopup(ThisGroup));
			};

			ViewModel.DocumentChanged += ViewModel_DocumentChanged;
		}

        void ViewModel_DocumentChanged(object sender, CollectionViewModel<Message>.DocumentChangedArgs e)
        {
			// Only messages created after the page appeared are counted, so existing messages
			// delivered by the first load do not raise MessageCount.
			if (e.ChangeType == DocumentChangeType.Added && e.Model.CreatedAt > PageAppearedAt)
			{
				ThisGroup.MessageCount++;
			}
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            try
			{
				// Update the group's message read count
				App.State.AuthUser.GroupMessageReadCounts.TryGetValue(ThisGroup.Id, out var count);
				if (ThisGroup.MessageCount != count)
				{
					App.State.AuthUser.SetGroupMessageReadCount(ThisGroup);
					App.Instance.AuthManager.ChatsViewModel.UpdateItem(ThisGroup);
				}
			} catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

			// Sets the cutoff that ViewModel_DocumentChanged uses to tell new messages from ones
			// that were already there.
			PageAppearedAt = DateTime.Now;
		}
    }
}
