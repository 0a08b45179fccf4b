/*
 * Page for creating a chat or editing an existing one. The constructor builds the form with its
 * inputs disabled and then calls Init, which enables editing and a Save toolbar item or adds a
 * delete button, depending on the user's access. For existing chats, a mute switch is filled
 * asynchronously by FetchMember and written back in OnDisappearing only if it changed. OnSaveChat
 * copies the form into the chat, uploads a newly picked picture, upserts the chat and raises
 * ChatSaved. For a new chat it also slides a ChatPage in beneath this page before popping.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Mivitor.Xampfire.Firestore.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
    public class ChatEditor : ObvodorPage
    {
        /// <summary>
        /// Payload of ChatSaved. It is raised only after the chat's UpsertAsync has completed, and
        /// it carries the same Chat instance the page edited.
        /// </summary>
        public class ChatSavedArgs
        {
            public Chat Chat { get; set; }
        }

        public event EventHandler<ChatSavedArgs> ChatSaved;

        StackLayout MainLayout { get; set; }
        Chat ThisChat { get; set; }
        Entry NameEntry { get; set; }
        Editor DescEditor { get; set; }
        ImageCircle ImagePreview { get; set; }
        SlimButton ReplaceImageButton { get; set; }
        Button LeaveButton { get; set; }
        /// <summary>
        /// Stays null until the user picks a picture. OnSaveChat uploads only when it is set, so
        /// until then the chat's existing image URLs are kept.
        /// </summary>
        string NewImagePath { get; set; }
        bool IsNew { get; set; }
        bool IsAdmin { get; set; }
        Xamarin.Forms.Switch MuteToggle { get; set; }
        /// <summary>
        /// The current user's member record for this chat, loaded by FetchMember. It stays null for
        /// new chats and until the fetch finishes, and while it is null OnDisappearing saves no
        /// mute change.
        /// </summary>
        Member ThisMember { get; set; }

        public ChatEditor(Chat chat) : base(false)
        {
            ThisChat = chat;
            IsNew = ThisChat.IsNew;

            Title = IsNew ? i18n.NewConvo : i18n.EditConvo;

            var nameLabel = new StatusLabel(i18n.Name);
            var descLabel = new StatusLabel(i18n.Description);

            // Both inputs start disabled; Init enables them only when the user is allowed to edit.
            NameEntry = new Entry
            {
                IsEnabled = false,
                Placeholder = i18n.ChatNamePlaceholder,
                Text = ThisChat.Name,
                Keyboard = Keyboard.Create(KeyboardFlags.Suggestions | KeyboardFlags.CapitalizeWord)
            };

            DescEditor = new Editor
            {
                IsEnabled = false,
                HeightRequest = 100,
                Placeholder = i18n.ChatDescPlaceholder,
                Text = ThisChat.Description
            };

            // A chat without a thumbnail shows a fixed placeholder camera image instead.
            var imageUrl = string.IsNullOrWhiteSpace(ThisChat.ThumbUrl) ?
                "https://app.example/assets/images/icon-camera.png" :
                ThisChat.ThumbUrl;

            ImagePreview = new ImageCircle(120)
            {
                Margin = 10,
                HorizontalOptions = LayoutOptions.Center,
                Source = imageUrl
            };

            ReplaceImageButton = new SlimButton(i18n.ReplaceImage)
            {
                HorizontalOptions = LayoutOptions.Center
            };

            // Direct messages hide the picture controls here and the name and description fields
            // further down, leaving only the mute switch and the leave button.
            if (ThisChat.IsDirectMessage)
            {
                ImagePreview.IsVisible = false;
                ReplaceImageButton.IsVisible = false;
            }

            // Tapping the preview and pressing the button both run ReplaceImage.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ReplaceImage;

            ReplaceImageButton.Pressed += ReplaceImage;

            ImagePreview.GestureRecognizers.Add(tapGestureRecognizer);

            MainLayout = new StackLayout
            {
                Margin = 10,
                Children =
                {
                    ImagePreview,
                    ReplaceImageButton,
                    nameLabel,
                    NameEntry,
                    descLabel,
                    DescEditor,
                },
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // The mute row exists only for saved chats. FetchMember is started without being
            // awaited, so the switch reads off until the member record arrives.
            if (!IsNew)
            {
                MuteToggle = new Xamarin.Forms.Switch { };
                var muteText = new StatusLabel(i18n.SilenceNotifications)
                {
                    VerticalTextAlignment = TextAlignment.Center
                };

                MainLayout.Children.Add(new StackLayout
                {
                    Margin = new Thickness(0, 15),
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        MuteToggle, muteText
                    }
                });

                FetchMember();
            }

            LeaveButton = new Button
            {
                Text = i18n.Leave,
                TextColor = Constants.Colors.Red,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // LeaveButton is added for every chat, and Init hides it afterwards when it does not
            // apply.
            LeaveButton.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.InboundChatBubbleColor));

            MainLayout.Children.Add(LeaveButton);
            LeaveButton.Clicked += LeaveButton_Clicked;

            if (chat.IsDirectMessage)
            {
                nameLabel.IsVisible = false;
                NameEntry.IsVisible = false;
                descLabel.IsVisible = false;
                DescEditor.IsVisible = false;
            }

            Content = new ScrollView { Content = MainLayout };

            // Init must run last because it reads and changes LeaveButton, NameEntry, DescEditor
            // and MainLayout, which are all created above.
            Init();
        }

        void Init()
        {
            IsAdmin = User.HasAccess(ThisChat.Id, "Admin");

            // Leaving is hidden for a chat that is not yet saved, and for a direct message whose
            // DirectMembers include Environment.ObvodorUid.
            if (IsNew || (ThisChat.IsDirectMessage && ThisChat.DirectMembers.ContainsKey(Environment.ObvodorUid)))
                LeaveButton.IsVisible = false;

            // Editing is allowed for admins, or for anyone when the chat is open to invites, not
            // read-only and not a direct message. Only then is Save offered.
            if (IsAdmin || (!ThisChat.OnlyAdminsCanInvite && !ThisChat.IsReadOnly && !ThisChat.IsDirectMessage))
            {
                NameEntry.IsEnabled = true;
                DescEditor.IsEnabled = true;
                ToolbarItems.Add(new ToolbarItem(i18n.Save, null, OnSaveChat));
            }

            // Only admins of saved chats can delete. The button is appended after LeaveButton, so
            // it sits at the bottom.
            if (IsAdmin && !IsNew)
            {
                var deleteBtn = new Button
                {
                    Text = i18n.Delete,
                    Command = new Command(DeleteChat),
                    BackgroundColor = Constants.Colors.Red,
                    TextColor = Constants.Colors.White
                };

                MainLayout.Children.Add(deleteBtn);
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the chat, then pops two pages: this editor and the page
        /// below it. Any exception from the alert, the delete or the navigation is caught and
        /// ignored, so the page simply stays where it is.
        /// </summary>
        async void DeleteChat()
        {
            try
            {
                var delete = await DisplayAlert(i18n.Warning, i18n.DeleteChatMessage, i18n.Delete, i18n.Cancel);

                if (delete)
                {
                    await ThisChat.DeleteAsync();

                    await Navigation.PopCountAsync(2);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The loading indicator covers the picker. A cancelled pick, which returns a blank path,
        /// keeps the previous choice. Only the local preview changes here; the upload waits for
        /// OnSaveChat.
        /// </summary>
        async void ReplaceImage(object sender, EventArgs e)
        {
            IsLoading = true;

            var imagePath = await Controls.MediaFilePicker.PickAndCropAsync();

            IsLoading = false;

            if (string.IsNullOrWhiteSpace(imagePath))
                return;

            NewImagePath = imagePath;

            ImagePreview.Source = ImageSource.FromFile(imagePath);
        }

        async void FetchMember()
        {
            ThisMember = await Models.Chats.Member.GetForChat(ThisChat.Id);

            // A missing member record counts as not muted.
            MuteToggle.IsToggled = ThisMember?.IsMuted ?? false;
        }

        /// <summary>
        /// An admin may not leave while there are one or fewer admin documents, for example only
        /// themself, and is told to appoint others first. Everyone else only has to confirm.
        /// </summary>
        async void LeaveButton_Clicked(object sender, EventArgs e)
        {
            if(IsAdmin)
            {
                var admins = await ThisChat.GetSubcollectionRef<Admin>().QueryAsync();

                if (admins.Documents.Length <= 1)
                {
                    await DisplayAlert(i18n.Warning, i18n.FindAdminsMessage, i18n.Ok);

                    return;
                }
            }

            var leave = await DisplayAlert(i18n.Warning, i18n.LeaveChatWarning, i18n.Leave, i18n.Cancel);

            if(leave)
            {
                // Leaving deletes the signed-in user's Member document from the chat's Member
                // subcollection. The chat document itself is kept.
                await Obvodor.Framework.Google.Firebase.Firestore

                    .GetCollection<Chat>()
                    .GetDocument(ThisChat.Id)

                    .GetCollection<Member>()
                    .GetDocument(App.State.AuthUser.Id)

                    .DeleteAsync();

                // Pops this editor and the page beneath it, as DeleteChat does.
                await Navigation.PopCountAsync(2);
            }
        }

        /// <summary>
        /// Writes the mute setting only when it differs from the stored value. The upsert is
        /// started on Task.Run and not awaited, so the page can close without waiting for it.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if(MuteToggle != null && ThisMember != null)
            {
                if(ThisMember.IsMuted != MuteToggle.IsToggled)
                {
                    ThisMember.IsMuted = MuteToggle.IsToggled;

                    Task.Run(async () => await ThisMember.UpsertAsync());
                }
            }
        }

        /// <summary>
        /// A blank or whitespace-only name stops the save before anything on the chat is changed.
        /// </summary>
        async void OnSaveChat()
        {
            if (string.IsNullOrWhiteSpace(NameEntry.Text))
            {
                await DisplayAlert(i18n.NameInvalid, i18n.ChatNameRequired, i18n.Ok);

                return;
            }

            IsLoading = true;

            ThisChat.Name = NameEntry.Text;
            ThisChat.Description = DescEditor.Text;
            // Only a new chat takes its owner from the user who saves it.
            if (IsNew)
                ThisChat.UserId = App.State.AuthUser.Id;
            // DioceseId is overwritten with the saving user's diocese on every save, edits
            // included.
            ThisChat.DioceseId = App.State.AuthUser.DioceseId;
            // The whole member index is replaced with just the owner's id, and this happens on
            // edits too, not only on creation.
            ThisChat.MemberIndex = new Dictionary<string, bool>
            {
                { ThisChat.UserId, true }
            };

            // Starts from the chat's current URLs, using the thumbnail when there is no full
            // image. Without a new picture, these values are written back as they are.
            var imageReference = new StorageHelper.ImageReference
            {
                ImageUrl = ThisChat.ImageUrl ?? ThisChat.ThumbUrl,
                ThumbUrl = ThisChat.ThumbUrl,
            };

            // A new chat gets its id first, so its pictures are stored under it.
            if (ThisChat.IsNew)
                ThisChat.SetId<Chat>(Firebase.Firestore.GenerateUid());

            // The upload path is "chats/" plus the chat id, which is why a new chat must get its
            // id just above.
            if (NewImagePath != null)
                imageReference = await StorageHelper.StoreImageAsync(NewImagePath, "chats/" + ThisChat.Id);

            ThisChat.ImageUrl = imageReference.ImageUrl;
            ThisChat.ThumbUrl = imageReference.ThumbUrl;

            await ThisChat.UpsertAsync();

            IsLoading = false;

            // Subscribers get the chat after it has been stored, before any navigation happens.
            ChatSaved?.Invoke(this, new ChatSavedArgs { Chat = ThisChat });

            // For a new chat, a ChatPage is inserted beneath the editor so that the final pop
            // lands in the new conversation. The current group follower, if any, is also pointed
            // at the new chat through both ChatId and LastChatId.
            if (IsNew)
            {
                Navigation.InsertPageBefore(new ChatPage(ThisChat), this);

                Framework.Analytics.TrackEvent("chat_created", null);

                if (App.State.CurrentGroupFollower != null)
                {
                    App.State.CurrentGroupFollower.ChatId = ThisChat.Id;
                    App.State.CurrentGroupFollower.LastChatId = ThisChat.Id;
                    await App.State.CurrentGroupFollower.UpsertAsync();
                }
            }
            
            // Every successful save ends by closing the editor.
            await Navigation.PopAsync();
        }
    }
}
