/*
 * Shows one challenge with its message thread below it and a comment bar for posting new messages.
 * Two Firestore view models are built before any content: one for the challenge document, whose
 * updates set the title and pin the challenge at the top of the message list, and one for the
 * newest 100 messages ordered by CreatedAt descending. Init then needs the group, either passed in
 * or fetched first, to build the admin menu, the list and the entry bar. Listening runs only while
 * the page is visible. A sent message is shown in the list before its write finishes and is taken
 * out again if the write fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views;
using Obvodor.Views.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Obvodor.Extensions;
using Xamarin.Essentials;

namespace Obvodor.Views.Groups
{
	public class ChallengeViewer : AutocompletePage
	{
		DocumentViewModel<Challenge> ViewModel { get; set; }
		/// <summary>
		/// Reads through to the document view model, so it reflects whatever challenge that model
		/// has loaded at the time of the call.
		/// </summary>
		Challenge ThisChallenge { get { return ViewModel.Model; } }
		public string ChallengeId { get; set; }
		KeyboardAwareListView DataList { get; set; }
		StackLayout MainLayout { get; set; }
		CollectionViewModel<Message> MessagesViewModel { get; set; }
		protected Grid ActionGrid { get; set; }
		protected Frame EntryFrame { get; set; }
		protected Label AddContentIcon { get; set; }
		protected KeyboardAwareListView CommentsListView { get; set; }
		protected Components.HintEditor CommentEditor { get; set; }
		public Group ThisGroup { get; set; }

		public ChallengeViewer(Group group, Challenge challenge) : this(group, challenge.Id)
		{

		}

		/// <summary>
		/// InitViewModels must run before Init, because Init binds the list to
		/// MessagesViewModel.Items and the comment bar reads ThisChallenge through ViewModel.
		/// </summary>
		public ChallengeViewer(Group group, string challengeId) : base(false)
		{
			ChallengeId = challengeId;
			InitViewModels(group.GetSubcollectionRef<Challenge>(), challengeId);
			Init(group, challengeId);
		}

		/// <summary>
		/// The view models are built at once, so OnAppearing can start listening. Init waits for
		/// the group fetch, so the toolbar, list and entry bar appear only once FetchGroup
		/// completes.
		/// </summary>
		public ChallengeViewer(string collectionName, string groupId, string challengeId) : base(false)
		{
			ChallengeId = challengeId;
			InitViewModels(Framework.Google.Firebase.Firestore.GetCollection<Group>(collectionName).GetDocument(groupId).GetCollection<Challenge>(), challengeId);

			FetchGroup(collectionName, groupId, challengeId);
		}

		/// <summary>
		/// Reads the group document once and turns it into a Group with ModelFromData before
		/// handing it to Init.
		/// </summary>
		public async void FetchGroup(string collectionName, string groupId, string challengeId)
		{
			var doc = await Framework.Google.Firebase.Firestore.GetCollection<Group>(collectionName).GetDocument(groupId).GetAsync();
			Init(doc.ModelFromData(), challengeId);
		}

		void InitViewModels(ICollectionReference<Challenge> challengeColRef, string challengeId)
		{
			// Message view Model
			var msgColRef = challengeColRef.GetDocument(challengeId).GetCollection<Message>();
			// The messages path is the challenge document under the group's challenge collection,
			// then its Message subcollection. The query keeps the 100 newest by CreatedAt.
			MessagesViewModel = new CollectionViewModel<Message>(Framework.Google.Firebase.Firestore)
			{
				ExplicitPath = msgColRef.GetPath(),
				OrderBy = "CreatedAt",
				OrderByDescending = true,
				Limit = 100
			};
			MessagesViewModel.DocumentChanged += MessagesViewModel_DocumentChanged;

			// Challenge view Model
			ViewModel = new DocumentViewModel<Challenge>(Framework.Google.Firebase.Firestore, challengeId, challengeColRef.GetPath());
			// OnChallengeInit removes itself after its first run. The pinning handler below stays
			// subscribed, so each later challenge update re-pins the latest model.
			ViewModel.Updated += OnChallengeInit;
			ViewModel.Updated += (sender, e) =>
			{
				MessagesViewModel.SetPinnedItem(e.Model);
			};

			BindingContext = ViewModel;
		}

		void Init(Group group, string challengeId)
        {
			ShouldSlideForKeyboard = true;
			ThisGroup = group;

			// The edit and delete menu is added only for users with Admin access to this group.
			if (User.HasAccess(ThisGroup.Id, "Admin"))
			{
				var editChallenge = new MenuPopup.MenuItem(Framework.i18n.EditPost, EditChallenge, FontAwesome.Edit);
				var deleteChallenge = new MenuPopup.MenuItem(Framework.i18n.DeletePost, DeleteChallenge, FontAwesome.Trash);
				var settingsItem = new ToolbarItem(Framework.i18n.Settings, "ic_ellipsis_v", () =>
				{
					PopupNavigation.Instance.PushAsync(new MenuPopup(new[] { editChallenge, deleteChallenge }));
				});
				ToolbarItems.Add(settingsItem);
			}

			var challengeList = new KeyboardAwareListView(ListViewCachingStrategy.RetainElement)
			{
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None
			};
			challengeList.ItemTemplate = new PostTemplateSelector();
			challengeList.ItemsSource = MessagesViewModel.Items;

			DataList = challengeList;

			MainLayout = new StackLayout();

			MainLayout.Children.Add(DataList);

			InitCommentEntry();

			Content = MainLayout;
		}

		void EditChallenge()
		{
			Navigation.PushAsync(new ObvodorPostEditor(ThisGroup, ThisChallenge));
		}

        /// <summary>
        /// The nearest TabViewer is found by walking the navigation stack from the top down, and
        /// the challenge is removed from its posts list before the server calls. Only the first
        /// TabViewer found is changed.
        /// </summary>
        async void DeleteChallenge()
        {
            for (var i = Navigation.NavigationStack.Reverse().GetEnumerator(); i.MoveNext();)
            {
                var page = i.Current as TabViewer;
                if (page != null)
                {
					page.PostsViewModel.RemoveItem(ThisChallenge);
					break;
				}
            }

            var docRefPath = ThisChallenge.DocRefPath;
			try
			{
				// A custom link keyed by this challenge's document path is removed and the whole
				// map is written back to the group before the challenge document itself is
				// deleted.
				if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
				{
					ThisGroup.CustomLinks.Remove(docRefPath);
					await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<string, object> { { "customLinks", ThisGroup.CustomLinks } });
				}

				await ThisGroup.GetSubcollectionRef<Challenge>().GetDocument(ThisChallenge.Id).DeleteAsync();
			}
			catch (Exception ex)
			{
				// The challenge stays; the feed shows it again when it next loads.
				await DisplayAlert(Framework.i18n.Error, ex.Message, Framework.i18n.Ok);
				return;
			}

			IsLoading = false;
			// On success the page returns to the tab feed if one is on the stack, otherwise to the
			// group profile page.
			if (Navigation.NavigationStack.Any((p) => p is TabViewer))
			{
				await Navigation.PopToAsync(typeof(TabViewer));
			} else
			{
				await Navigation.PopToAsync(typeof(GroupProfilePage<Group>));
			}
		}

		/// <summary>
		/// Removed changes are skipped. While FetchGroup is still running ThisGroup is null, so
		/// messages that arrive in that window get null links.
		/// </summary>
		void MessagesViewModel_DocumentChanged(object sender, CollectionViewModel<Message>.DocumentChangedArgs e)
		{
			if (e.ChangeType != DocumentChangeType.Removed)
			{
				// make sure that when a message is created or modified, custom tags are included
				e.Model.CustomLinks = ThisGroup?.CustomLinks;
			}
		}

		/// <summary>
		/// Runs on the first challenge update only. It sets the page title and records a Viewer
		/// entry for the signed-in user.
		/// </summary>
		async void OnChallengeInit(object sender, DocumentViewModel<Challenge>.ModelUpdatedArgs e)
		{
			Title = ThisChallenge.DisplayTitle;

			// Unsubscribe from event since we don't want to mark post as viewed every time its changed
			ViewModel.Updated -= OnChallengeInit;

			// Mark the post has having been viewed by us
			var viewer = new Viewer(App.State.AuthUser, e.Model);
			await viewer.UpsertAsync();
		}

		void InitCommentEntry()
		{
			// Needs ThisGroup and MainLayout to exist already, since it reads the group's custom
			// links and appends the bar to MainLayout. This is why Init calls it after building
			// the layout.
			CommentEditor = new Components.HintEditor(this, ThisGroup.CustomLinks);
			CommentEditor.Editor.Placeholder = Framework.i18n.ChatMessagePlaceholder;
			CommentEditor.Editor.FontSize = 14;
			CommentEditor.Editor.ShowAutocompleteResultsAbove = true;

			var send = new Label
			{
				FontFamily = FontAwesome.FontLight,
				Text = FontAwesome.Send,
				Margin = 2,
				FontSize = 20,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			send.SetDynamicResource(Label.TextColorProperty, "BlueWhite");


			var sendTapRecog = new TapGestureRecognizer();
			sendTapRecog.Tapped += SendTap_Tapped;
			send.GestureRecognizers.Add(sendTapRecog);

			AddContentIcon = new Label
			{
				FontFamily = FontAwesome.FontLight,
				Text = FontAwesome.Plus,
				Margin = 2,
				FontSize = 24,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			AddContentIcon.SetDynamicResource(Label.TextColorProperty, "BlueWhite");

			var tap = new TapGestureRecognizer();
			tap.Tapped += (sender, e) =>
			{
				PopupNavigation.Instance.PushAsync(new AddContentPopup(ThisChallenge));
			};

			AddContentIcon.GestureRecognizers.Add(tap);

			// The editor takes the star column and the send icon sits in a fixed 45-unit column to
			// its right.
			var entryGrid = new Grid
			{
				ColumnSpacing = 0
			};
			entryGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) });

			entryGrid.Children.Add(CommentEditor, 0, 0);
			entryGrid.Children.Add(send, 1, 0);

			var entryFrame = new Frame
			{
				Content = entryGrid,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasShadow = false,
				Padding = 8,
				Margin = new Thickness(5, 0, 5, 5),
				CornerRadius = 20
			};
			EntryFrame = entryFrame;
			EntryFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryBackgroundColor");
			EntryFrame.SetDynamicResource(Frame.BorderColorProperty, "TertiaryColor");

			// The add-content icon takes a fixed 45-unit column on the left and the rounded entry
			// frame fills the rest. This grid follows the list in MainLayout, so it sits below the
			// messages.
			var actionGrid = new Grid
			{
				Padding = new Thickness(0, 10, 0, 0),
				ColumnSpacing = 0
			};
			ActionGrid = actionGrid;

			ActionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) });
			ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			ActionGrid.Children.Add(AddContentIcon, 0, 0);
			ActionGrid.Children.Add(EntryFrame, 1, 0);
			ActionGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryBackgroundColor");

			MainLayout.Children.Add(ActionGrid);
		}

		/// <summary>
		/// The editor is told the send finished only after the write succeeds, so on failure its
		/// text stays in place.
		/// </summary>
		async void SendTap_Tapped(object sender, EventArgs e)
		{
			Message msg = null;
			try
			{
				IsLoading = true;
				msg = new Message(App.State.AuthUser)
				{
					Content = CommentEditor.Editor.Text,
					Type = "Text",
					Tags = CommentEditor.Editor.AllTags
				};
				// The id is set on the client so the message can be shown in the list before the
				// write finishes, under the pinned challenge and above the older messages.
				msg.SetId<Message>(Framework.Google.Firebase.Firestore.GenerateUid(), ThisChallenge.GetSubcollectionRef<Message>().GetPath());
				// Index 1 keeps the pinned challenge at index 0, and because the list is newest
				// first, the new message comes before all older ones.
				MessagesViewModel.Items.Insert(1, msg);

				Framework.Analytics.TrackEvent("challenge_message_sent");
				await msg.UpsertAsync();
				CommentEditor.Editor.SendClicked();
				IsLoading = false;
			} catch (Exception err)
			{
				// On a permission failure the user leaves the page; other errors remove the unsent
				// message from the list and end the loading state, keeping the text in the editor.
				if (err.Message.Contains("permission"))
				{
					await Navigation.PopAsync();
				}
				else
				{
					MessagesViewModel.Items.Remove(msg);
					IsLoading = false;
				}
			}
		}

		/// <summary>
		/// Both listeners are tied to visibility: they start here and stop in OnDisappearing, so no
		/// updates arrive while the page is hidden.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			ViewModel.StartListening();
			MessagesViewModel.StartListening();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel.StopListening();
			MessagesViewModel.StopListening();
		}
	}
}
