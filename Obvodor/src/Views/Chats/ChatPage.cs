/*
 * Shows one Firestore chat on top of the generic chat page. Given a non-null id, Prepare builds
 * the menu, starts a live listener on the chat document and hands the base page a paged view of
 * the chat's Message subcollection. A null id skips Prepare until the first send, which gives a
 * new chat an id, saves it and then calls Prepare. Each send adds the message to the list at once,
 * saves it, and takes it out again if the save throws. Chat document updates refresh ThisChat, the
 * title, the menu and the banner, and leaving the page records the read count.
 */
using System;
using Obvodor.Framework;
using Obvodor.Models.Chats;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Invites;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using MenuItem = Obvodor.Views.Components.MenuPopup.MenuItem;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
  public class ChatPage : GenericChatPage<Message>
  {
    #region Constructors

    /// <summary>
    /// The chained constructor runs first, so with a non-null id the listeners already exist when
    /// ThisChat is set here; later document updates replace this object.
    /// </summary>
    public ChatPage(Chat chat) : this(chat.Id)
    {
      ThisChat = chat;
      Title = ThisChat.Name;
    }

    public ChatPage(string chatId)
    {
      Analytics.TrackEvent("chat_viewed");
      // With a null id, Init is never called, so the base page's start-listening loop keeps
      // waiting until the page is hidden or a send calls Prepare.
      if (chatId != null)
      {
        ChatId = chatId;
        Prepare(chatId);
      }

      // ThisChat must be set before the first send; a send before then is ignored.
      SendClicked += async (sender, e) =>
      {
        if (ThisChat == null)
        {
          return;
        }

        Message msg = null;
        try
        {
          IsLoading = true;
          if (ThisChat.IsNew)
          {
            // The id is set before the save so the upsert writes to a fresh document. Prepare then
            // points the listeners and the message list at that id.
            ThisChat.SetId<Chat>(Framework.Google.Firebase.Firestore.GenerateUid());
            await ThisChat.UpsertAsync();
            Prepare(ThisChat.Id);
          }

          msg = new Message(App.State.AuthUser)
          {
            Content = e.Message,
            Type = "Text",
            Tags = PostEditor.Editor.AllTags,
          };
          // The message is placed under this chat's Message subcollection, which is the same path
          // the collection view model built in Prepare listens to.
          msg.SetId<Message>(Framework.Google.Firebase.Firestore.GenerateUid(), ThisChat.GetSubcollectionRef<Message>().GetPath());

          // The message is added before it is saved, so it shows at once; the catch block removes
          // it again if the save fails.
          ViewModel.Items.Add(msg);
          Device.BeginInvokeOnMainThread(() => ScrollToBottom());
          Analytics.TrackEvent("chat_message_sent");
          await msg.UpsertAsync();
          // Reset in the catch if the save throws.
          IsLoading = false;

          // Raised only after the save returns without throwing.
          MessageSent?.Invoke(this, new MessageSentArgs { Chat = ThisChat, Message = msg });
        }
        catch (Exception ex)
        {
          // Only permission failures leave the page; any other error is logged and the
          // optimistic message is taken out of the list.
          IsLoading = false;
          Console.WriteLine(ex);
          if (msg != null)
          {
            ViewModel.Items.Remove(msg);
          }
          // Case-sensitive substring test on the exception text.
          if (ex.Message.Contains("permission"))
          {
            await Navigation.PopAsync();
          }
        }
      };
      // The popup gets ThisChat as it stands, which is still null before the first document update
      // or send.
      AddContentClicked += (sender, e) => PopupNavigation.Instance.PushAsync(new AddContentPopup(ThisChat), true);

      ChatBanner = new ChatBannerView();
      // Index 0 puts the banner above the list, the new-messages label and the input row that the
      // base constructor added.
      MainLayout.Children.Insert(0, ChatBanner);
    }

    #endregion

    #region Methods

    private void Prepare(string chatId)
    {

      // Members and Invite start hidden; ParentViewModel_Updated sets their visibility once the
      // chat document arrives.
      MembersItem = new MenuItem(Framework.i18n.Members, async () =>
      {
        await Navigation.PushAsync(new MembersPage(ThisChat));
      }, FontAwesome.Users)
      {
        IsVisible = false,
      };

      InviteItem = new MenuItem(Framework.i18n.Invite, async () => await PopupNavigation.Instance.PushAsync(new InvitePage(ThisChat), true), FontAwesome.Envelope)
      {
        IsVisible = false,
      };

      var settings = new MenuItem(Framework.i18n.Settings, SettingsPage, FontAwesome.Gear);

      var ellipsisItem = new ToolbarItem(Framework.i18n.Settings, "ic_ellipsis_v", () => {
        PopupNavigation.Instance.PushAsync(new MenuPopup(MembersItem, InviteItem, settings), true);
      });

      ToolbarItems.Add(ellipsisItem);

      ParentViewModel = new DocumentViewModel<Chat>(Framework.Google.Firebase.Firestore, chatId);
      ParentViewModel.Updated += ParentViewModel_Updated;
      ParentViewModel.StartListening();

      // Messages are queried by CreatedAt descending with ReverseListOrder set. The base page
      // scrolls to the last item as the bottom and loads another page when one of the first two
      // items appears.
      Init(new CollectionViewModel<Message>(Framework.Google.Firebase.Firestore)
      {
        ExplicitPath = Framework.Google.Firebase.Firestore.GetCollection<Chat>().GetDocument(chatId).GetCollection<Message>().GetPath(),
        OrderBy = nameof(Message.CreatedAt),
        OrderByDescending = true,
        ReverseListOrder = true
      });

      ActionGrid.BindingContext = ParentViewModel;
      // The input row is shown only while the chat model's CanWrite is true, because the path
      // resolves against ParentViewModel.
      ActionGrid.SetBinding(IsVisibleProperty, "Model.CanWrite");
    }

    private void SettingsPage()
    {
      if (ThisChat == null)
      {
        return;
      }

      Navigation.PushAsync(new ChatEditor(ThisChat));
    }

    /// <summary>
    /// A null model is ignored, so the last known chat, title and menu state stay in place.
    /// </summary>
    private void ParentViewModel_Updated(object sender, DocumentViewModel<Chat>.ModelUpdatedArgs e)
    {
      var chat = e.Model;

      if (chat == null)
      {
        return;
      }

      ThisChat = chat;

      Title = chat.Name;

      // Admins always see Invite. Anyone else sees it only in a chat that is not a direct message
      // and does not limit invites to admins, so a non-admin in a direct message never sees it.
      InviteItem.IsVisible = Models.User.HasAccess(chat.Id, "Admin") || (!chat.IsDirectMessage && !chat.OnlyAdminsCanInvite);
      // Direct messages hide the members list.
      MembersItem.IsVisible = !chat.IsDirectMessage;


      ChatBanner.BindingContext = ThisChat.ActiveJourney;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      ParentViewModel?.StartListening();
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Any exception while recording the read count is only logged, so leaving the page never
      // fails on it.
      ParentViewModel?.StopListening();

      try
      {
        // A chat with no entry leaves count at 0. For example, MessageCount 5 against a stored 3
        // saves the new count and refreshes the chat list item, while MessageCount 0 with no entry
        // changes nothing.
        App.State.AuthUser.ChatReadCounts.TryGetValue(ThisChat.Id, out int count);

        if (ThisChat.MessageCount != count)
        {
          App.State.AuthUser.SetChatReadCount(ThisChat);
          App.Instance.AuthManager.ChatsViewModel.UpdateItem(ThisChat);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex);
      }

    }

    #endregion

    #region Fields, Properties, Events, and Delegates

    private DocumentViewModel<Chat> ParentViewModel
    {
      get;
      set;
    }

    public string ChatId
    {
      get;
      private set;
    }

    public Chat ThisChat
    {
      get;
      set;
    }

    private MenuItem InviteItem
    {
      get;
      set;
    }

    private MenuItem MembersItem
    {
      get;
      set;
    }

    private ChatBannerView ChatBanner
    {
      get;
      set;
    }

    /// <summary>
    /// Lets callers react after a message has been saved, with the chat it was sent to.
    /// </summary>
    public event EventHandler<MessageSentArgs> MessageSent;

    public class MessageSentArgs : EventArgs
    {
      public Chat Chat
      {
        get;
        set;
      }

      public Message Message
      {
        get;
        set;
      }
    }

    #endregion
  }
}
