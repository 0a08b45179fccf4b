/*
 * Shows one group member's profile: photo, username and the group's profile fields with that
 * member's answers, plus an options menu and a direct-message button. The constructor builds the
 * page shell. Init then loads the member's Follower record asynchronously and builds the rest once
 * it arrives. What the menu offers depends on whether viewers are looking at their own profile and
 * whether they are a group admin. The menu actions change admin status, remove a member or leave,
 * or open a direct chat; admin changes are announced through FollowerChanged.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
  public class ViewProfile : ObvodorPage
  {
    const double Spacing = 10;
    readonly Thickness InputSpacing = new Thickness(0, 0, 0, Spacing);

    public Group ThisGroup { get; set; }
    public ImageCircle ImagePreview { get; set; }
    Label NameLabel { get; set; }

    Follower OurFollower { get; set; }
    string UserId { get; set; }

    ScrollView ThisScrollView { get; set; }
    StackLayout FieldsLayout { get; set; }
    RelativeLayout BigLayout { get; set; }
    bool IsAdmin { get; set; }

    public event EventHandler<FollowerChangedEventArgs> FollowerChanged;

    public ViewProfile(Group group, string userId) : base(false)
    {
      ThisGroup = group;
      UserId = userId;

      BindingContext = ThisGroup;
      FieldsLayout = new StackLayout { Padding = 15 };
      BigLayout = new RelativeLayout();
      ThisScrollView = new ScrollView();

      Title = i18n.ViewProfile;

      IsAdmin = User.HasAccess(ThisGroup.Id, "Admin");

      Content = BigLayout;

      BigLayout.Children.Add(ThisScrollView,
        Constraint.RelativeToParent((RelativeLayout p) => p.X),
        Constraint.RelativeToParent((RelativeLayout p) => p.Y),
        Constraint.RelativeToParent((RelativeLayout p) => p.Width),
        Constraint.RelativeToParent((RelativeLayout p) => p.Height));

      ThisScrollView.Content = FieldsLayout;

      Init();
    }

    /// <summary>
    /// Runs as async void from the constructor, so everything after the first await, including the
    /// toolbar, appears only once the follower has loaded.
    /// </summary>
    async void Init()
    {
      IsLoading = true;
      OurFollower = await Follower.GetForGroup(ThisGroup, UserId);
      IsLoading = false;

      var message = new MenuPopup.MenuItem(i18n.Message, DirectMessage, FontAwesome.Envelope);
      var adminAction = new MenuPopup.MenuItem(i18n.MakeAdmin, AdminUser, FontAwesome.Crown);
      var removeMember = new MenuPopup.MenuItem(i18n.RemoveMember, RemoveUser, FontAwesome.UserSlash);

      // The popup array is rebuilt on each tap from the same three item objects, so the title and
      // visibility changes made below still apply.
      var toolbar_item = new ToolbarItem(

        i18n.Settings,
        "ic_ellipsis_v",
        () =>
        {
          PopupNavigation.Instance.PushAsync(new MenuPopup(new MenuPopup.MenuItem[]
          {
            message,
            adminAction,
            removeMember
          }));
        }
      );

      if (OurFollower.IsAdmin)
      {
        adminAction.Title = i18n.RemoveAdmin;
      }

      if (!IsAdmin)
      {
        adminAction.IsVisible = false;
      }

      // On one's own profile, the remove item becomes leaving the group and messaging is hidden.
      // When a non-admin views another member, removal is hidden, and the menu, holding only
      // messaging, appears only in private groups. An admin viewing another member gets all three
      // items.
      if (OurFollower.Id == App.State.AuthUser.Id)
      {
        removeMember.Title = i18n.LeaveGroup;
        removeMember.Icon = FontAwesome.SignOut;
        message.IsVisible = false;

        ToolbarItems.Add(toolbar_item);
      }
      else if (!IsAdmin)
      {
        removeMember.IsVisible = false;
        if (ThisGroup.IsPrivate)
        {
          ToolbarItems.Add(toolbar_item);
        }
      }
      else
      {
        ToolbarItems.Add(toolbar_item);
      }

      var dmButton = new CircleButton(FontAwesome.Envelope, 50)
      {
        Command = new Command(DirectMessage)
      };

      ImagePreview = new ImageCircle(80)
      {
        Margin = Spacing,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };

      // Members without a thumbnail get the shared default avatar image.
      ImagePreview.Source = !String.IsNullOrEmpty(OurFollower.Thumbnail) ? OurFollower.Thumbnail : "https://parish-app.example/user.png";

      NameLabel = new Label
      {
        Margin = InputSpacing,
        Text = OurFollower.Username,
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 24
      };

      FieldsLayout.Children.Add(ImagePreview);
      FieldsLayout.Children.Add(NameLabel);

      foreach (var field in ThisGroup.ProfileFields)
      {
        string answer;
        // TryGetValue leaves answer null for an unanswered field. Only answered or required fields
        // are listed, and a required unanswered one shows a blank answer.
        OurFollower.ProfileFields.TryGetValue(field.Id, out answer);
        if (answer != null || field.IsRequired)
        {
          FieldsLayout.Children.Add(new ProfileFieldInfo(field, answer));
        }
      }

      if (ThisGroup.IsPrivate || IsAdmin)
      {
        // The button is placed 80 units in from the right and 100 from the bottom, from Width -
        // (60 + 2 * 10) and Height - (80 + 2 * 10).
        BigLayout.Children.Add(dmButton,
        Constraint.RelativeToParent((RelativeLayout p) => p.Width - (60 + 2 * Spacing)),
        Constraint.RelativeToParent((RelativeLayout p) => p.Height - (80 + 2 * Spacing)),
        Constraint.Constant(50), Constraint.Constant(50));
        if (UserId == App.State.AuthUser.Id)
        {
          dmButton.IsVisible = false;
        }
      }

    }

    /// <summary>
    /// Removes another member, or leaves the group from one's own profile, after a confirm dialog
    /// worded for that case.
    /// </summary>
    async void RemoveUser()
    {
      var title = OurFollower.Id == App.State.AuthUser.Id ? i18n.LeaveGroup : i18n.RemoveMember;
      var message = OurFollower.Id == App.State.AuthUser.Id ? i18n.LeaveGroupWarning : i18n.RemoveMemberPrompt;
      var confirmed = await DisplayAlert(title, message, i18n.Yes, i18n.Cancel);

      if (confirmed)
      {
        // An admin being removed is first demoted. When the Admin subcollection has one document
        // or fewer, the action stops with a warning, so the group cannot lose its last admin this
        // way.
        if (OurFollower.IsAdmin)
        {
          var adminCountResult = await ThisGroup.GetSubcollectionRef<Admin>().QueryAsync();
          if (adminCountResult.Documents.Length <= 1)
          {
            await DisplayAlert(i18n.Warning, i18n.FindAdminsMessage, i18n.Ok);
            return;
          }
          await Admin.SetAdminAsync(OurFollower, ThisGroup, false);
        }
        // Leaving one's own group does the whole leave, as the group's menu does.
        if (OurFollower.Id == App.State.AuthUser.Id)
          await App.State.AuthUser.UnfollowAsync(ThisGroup.Id);
        else
          await ThisGroup.GetSubcollectionRef<Follower>().GetDocument(OurFollower.Id).DeleteAsync();
        // Someone who leaves returns to the inbox. After removing another member, the app pops
        // back to the group profile page.
        if (OurFollower.Id == App.State.AuthUser.Id)
        {
          await App.CurrentPage.Navigation.PopToAsync(typeof(InboxPage));
        }
        else
        {
          await App.CurrentPage.Navigation.PopToAsync(typeof(GroupProfilePage<Group>));
        }
      }
    }

    /// <summary>
    /// Toggles the member's admin status, setting the local flag before the write. FollowerChanged
    /// then tells subscribers about the change. Admins who demote themselves lose IsAdmin on this
    /// page before it closes.
    /// </summary>
    async void AdminUser()
    {
      var setAdmin = !OurFollower.IsAdmin;

      OurFollower.IsAdmin = setAdmin;
      await Admin.SetAdminAsync(OurFollower, ThisGroup, setAdmin);

      FollowerChanged?.Invoke(this, new FollowerChangedEventArgs { ThisFollower = OurFollower });

      if (OurFollower.Id == App.State.AuthUser.Id && !setAdmin)
      {
        IsAdmin = false;
      }

      await Navigation.PopAsync();
    }

    /// <summary>
    /// Finds or creates the direct chat with this member and pushes its page. Navigation is read
    /// before the await and reused after it.
    /// </summary>
    async void DirectMessage()
    {
      var nav = Navigation;
      var chat = await Chat.GetOrCreateDmAsync(OurFollower);
      await nav.PushAsync(new ChatPage(chat));
    }

    /// <summary>
    /// Carries the Follower whose admin flag AdminUser has just changed.
    /// </summary>
    public class FollowerChangedEventArgs : EventArgs
    {
      public Follower ThisFollower { get; set; }
    }

  }
}
