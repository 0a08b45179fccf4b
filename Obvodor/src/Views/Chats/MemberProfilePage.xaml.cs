/*
 * Shows a popup card for one person, with their name, picture and parish, and buttons for direct
 * message, admin change and remove or leave. One constructor takes a chat Member and the other a
 * group Follower. Each sets ParentModel plus one of Member or Follower, works out IsMe and
 * IsAdmin, sets which buttons are visible, and then calls Init. Init loads the stored profile and
 * replaces the name and picture when it has them. The handlers branch on whether ParentModel is a
 * Chat or a Group, and the admin handler raises MemberChanged so the opener can refresh.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Extensions;
using Obvodor.Models;
using Obvodor.Framework;
using static Obvodor.Framework.Google.Firebase;

namespace Obvodor.Views.Chats
{
	public partial class MemberProfilePage : PopupPage
	{
		/// <summary>
		/// The type of this value tells the handlers which of Member or Follower was set.
		/// </summary>
		BaseModel ParentModel { get; set; }
		Member Member { get; set; }
		Follower Follower { get; set; }
		/// <summary>
		/// Raised only after an admin change, carrying the Member with its updated IsAdmin flag.
		/// </summary>
		public event EventHandler<MemberChangedEventArgs> MemberChanged;
		public class MemberChangedEventArgs : EventArgs
		{
			public Member ThisMember { get; set; }
		}

		bool IsMe { get; set; }
		bool IsAdmin { get; set; }
		public MemberProfilePage()
		{
			InitializeComponent();
			Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom);
		}

		public MemberProfilePage(Chat chat, Member member, bool fromMembersList) : this()
		{
			NameLabel.Text = member.DisplayName;
			ThumbnailImage.Source = member.Thumbnail;
			ParentModel = chat;
			Member = member;
			IsMe = member.Id == App.State.AuthUser.Id;
			// Admin rights are checked against the chat's own Id.
			IsAdmin = User.HasAccess(ParentModel.Id, "Admin");

			if (chat.IsDirectMessage || IsMe)
				DmButton.IsVisible = false;
			DmButton.Text = Framework.i18n.DirectMessage;
			DmButton.Clicked += DmButton_Clicked;

			// Only admins who opened the card from the members list see this button. Both labels
			// attach the same handler, which flips the member's current state.
			if (IsAdmin && fromMembersList)
			{
				if (member.IsAdmin)
				{
					AdminButton.Text = Framework.i18n.RemoveAdmin;
					AdminButton.Clicked += AdminButton_Clicked;
				}
				else
				{
					AdminButton.Text = Framework.i18n.MakeAdmin;
					AdminButton.Clicked += AdminButton_Clicked;
				}
			}
			else
				AdminButton.IsVisible = false;

			RemoveButton.Text = member.Id == App.State.AuthUser.Id ? Framework.i18n.Leave : Framework.i18n.Remove;
			RemoveButton.Clicked += RemoveButton_Clicked;
			// Hidden unless the card was opened from the members list. From there it shows for
			// your own card, and for other members only when you are an admin.
			RemoveButton.IsVisible = (IsMe && fromMembersList) || (!IsMe && IsAdmin && fromMembersList);

			Init();
		}

		public MemberProfilePage(Group group, Follower follower) : this()
		{
			NameLabel.Text = follower.Username;
			ThumbnailImage.Source = follower.Thumbnail;
			ParentModel = group;
			Follower = follower;
			IsMe = follower.Id == App.State.AuthUser.Id;
			IsAdmin = User.HasAccess(ParentModel.Id, "Admin");

			// Others can be messaged when the group is private or when the viewer is a group
			// admin.
			DmButton.IsVisible = !IsMe && (group.IsPrivate || IsAdmin);
			DmButton.Text = Framework.i18n.DirectMessage;
			DmButton.Clicked += DmButton_Clicked;

			// Group cards offer only the direct message button.
			AdminButton.IsVisible = false;
			RemoveButton.IsVisible = false;

			Init();
		}

		async void DmButton_Clicked(object sender, EventArgs e)
		{
			// A Chat parent means the chat constructor set Member; otherwise Follower was set.
			if (ParentModel is Chat)
			{
				var chat = await Chat.GetOrCreateDmAsync(Member);
				await Navigation.PushAsync(new ChatPage(chat));
			}
			else
			{
				var chat = await Chat.GetOrCreateDmAsync(Follower);
				await Navigation.PushAsync(new ChatPage(chat));
			}

			// Clean up stack
			Navigation.RemoveTo(new Type[] { typeof(InboxPage) });

			await PopupNavigation.Instance.PopAllAsync();
		}

		async void AdminButton_Clicked(object sender, EventArgs e)
		{
			if (await DisplayAlert(Framework.i18n.Warning, Framework.i18n.ChangeAdminWarning, Framework.i18n.Yes, Framework.i18n.Cancel))
			{
				// Flips the current state: an admin is demoted and a non-admin is promoted.
				var makeAdmin = !Member.IsAdmin;

				// Keeps IsAdmin in step when viewers change their own rights, because the leave
				// check below reads it.
				if (IsMe)
					IsAdmin = makeAdmin;

				// The local model is updated before the write so MemberChanged handlers already
				// see the new value.
				Member.IsAdmin = makeAdmin;
				await Admin.SetAdminAsync(Member, ParentModel, makeAdmin);

				MemberChanged?.Invoke(this, new MemberChangedEventArgs { ThisMember = Member });

				await PopupNavigation.Instance.PopAllAsync();
			}
		}

		async void RemoveButton_Clicked(object sender, EventArgs e)
		{
			if (ParentModel is Group)
			{
				if (await DisplayAlert(Framework.i18n.RemoveMember, Framework.i18n.RemoveMemberPrompt, Framework.i18n.Remove, Framework.i18n.Cancel))
				{
					// Deletes the member's document from the group's follower subcollection.
					await Firestore.GetCollection<Group>()
						.GetDocument(ParentModel.Id)
						.GetCollection<Follower>()
						.GetDocument(Member.Id)
						.DeleteAsync();
				}
			}
			else
			{
				var chat = (Chat)ParentModel;
				if (IsMe)
				{
					// Blocks a sole admin from leaving. For example, if the viewer is an admin and
					// the query returns one admin document, a warning is shown and the popup stays
					// open.
					if (IsAdmin && (await chat.GetSubcollectionRef<Admin>().QueryAsync()).Documents.Length <= 1)
					{
						await DisplayAlert(Framework.i18n.Warning, Framework.i18n.FindAdminsMessage, Framework.i18n.Ok);
						return;
					}
					else
					{
						if (await DisplayAlert(Framework.i18n.Warning, Framework.i18n.LeaveChatWarning, Framework.i18n.Leave, Framework.i18n.Cancel))
						{
							await Firestore.GetCollection<Chat>()
								.GetDocument(chat.Id)
								.GetCollection<Member>()
								.GetDocument(App.State.AuthUser.Id)
								.DeleteAsync();
						}
						// Cancel stays on the card.
						else
							return;
					}
				}
				else
				{
					if (await DisplayAlert(Framework.i18n.RemoveMember, Framework.i18n.RemoveMemberPrompt, Framework.i18n.Remove, Framework.i18n.Cancel))
					{
						await Firestore.GetCollection<Chat>()
						.GetDocument(ParentModel.Id)
						.GetCollection<Member>()
						.GetDocument(Member.Id)
						.DeleteAsync();
					}
				}


			}
			// Runs after a removal, a leave and a Cancel of the removal, so the popup closes.
			await PopupNavigation.Instance.PopAllAsync();

			// After you leave your own chat, the app goes back to the inbox.
			if (IsMe)
				await App.CurrentPage.Navigation.PopToAsync(new Type[] { typeof(InboxPage) });
		}

		async void Init()
		{
			// Falls back to an empty profile when none is found, so the reads below never hit
			// null. The Follower Id is used for group parents and the Member Id otherwise.
			var profile = ParentModel is Group
				? await UserProfile.GetAsync(Follower.Id) ?? new UserProfile()
				: await UserProfile.GetAsync(Member.Id) ?? new UserProfile();

			// Keeps the member's name when the profile has none.
			if (!string.IsNullOrWhiteSpace(profile.DisplayName))
				NameLabel.Text = profile.DisplayName;
			// The parish is always overwritten, even when the profile has none.
			ParishLabel.Text = profile.HomeParishName;

			// The picture from the constructor is kept when the profile has no image.
			if (!string.IsNullOrWhiteSpace(profile.Image))
				ThumbnailImage.Source = profile.Image;
		}
	}
}
