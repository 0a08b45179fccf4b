/*
 * Shows one group tab either as a web page or as a list of posts. A tab with a non-blank UrlPath
 * gets only a WebView. Any other tab gets a Firestore-backed post list that loads more posts as
 * the user scrolls, plus a floating pencil button for group admins. PostsViewModel and DataList
 * exist only for list tabs, so the appearing and disappearing hooks check UrlPath before touching
 * them. Tapping a post opens it; for link posts it opens the URL or, for admins, an action sheet.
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
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
  public class TabViewer : ObvodorPage
  {
    ListView DataList { get; set; }
    CircleButton AddButton { get; set; }

    public CollectionViewModel<Post> PostsViewModel { get; set; }

    public Group ThisGroup { get; set; }

    GroupTab ThisTab { get; set; }
    NoPost NoPostPlaceholder { get; set; }
    ICollectionReference<Post> PostsCollectionRef { get; set; }
    bool IsAdmin { get; set; }
    WebView TabWebView { get; set; }

    public TabViewer(Group group, GroupTab tab) : base(false)
    {
      Title = tab.Name;

      ThisGroup = group;
      ThisTab = tab;

      // Exactly one of the two setups runs, and for web tabs PostsViewModel and DataList stay
      // null.
      if (!String.IsNullOrWhiteSpace(ThisTab.UrlPath)) { InitWebView(); }


      else { Init(); }

      App.Instance.AuthManager.RefreshPrimaryGroupListeners();
    }

    void Init()
    {
      IsAdmin = User.HasAccess(ThisGroup.Id, "Admin");

      // Get
      PostsCollectionRef = ThisGroup.GetSubcollectionRef<Post>();
      // Queries this group's posts whose tabId matches this tab, newest first by CreatedAt, 20 at
      // a time. The ItemAppearing handler calls AddPage to load each later batch.
      PostsViewModel = new CollectionViewModel<Post>(Framework.Google.Firebase.Firestore, new WhereClause("tabId", "==", ThisTab.Id))
      {
        ExplicitPath = PostsCollectionRef.GetPath(),
        OrderBy = "CreatedAt",
        OrderByDescending = true,
        Limit = 20
      };
      BindingContext = PostsViewModel;

      // Setup List
      DataTemplate template;
      // Feed tabs render posts with GroupPostCellWithUrls, and every other tab uses
      // PreviewPostCell.
      if (ThisTab.IsFeed) template = new DataTemplate(typeof(GroupPostCellWithUrls));
      else template = new DataTemplate(typeof(PreviewPostCell));

      DataList = new ListView(ListViewCachingStrategy.RetainElement)
      {
        HasUnevenRows = true,
        SeparatorVisibility = SeparatorVisibility.None,
        ItemTemplate = template,
        ItemsSource = PostsViewModel.Items
      };
      var content = new RelativeLayout();
      // The list fills the whole RelativeLayout so the admin button can float on top of it.
      content.Children.Add(DataList,
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.X;
        }),
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.Y;
        }),
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.Width;
        }),
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.Height;
        }));

      if (IsAdmin)
      {
        AddButton = new CircleButton(FontAwesome.Pencil, 50);

        AddButton.Clicked += (s, e) => Navigation.PushAsync(new PostEditor(ThisGroup, new Post(ThisGroup) { Type = "Text", TabId = ThisTab.Id }));
        // A 50x50 button placed at Width - 60 and Height - 60 leaves a 10-unit gap to the right
        // and bottom edges. On a 400x700 page it sits at (340, 640).
        content.Children.Add(AddButton,
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.Width - 60;
        }),
        Constraint.RelativeToParent((RelativeLayout p) =>
        {
          return p.Height - 60;
        }), Constraint.Constant(50), Constraint.Constant(50));
      }

      Content = content;

      // Setup Events

      DataList.ItemSelected += (sender, e) => DataList.SelectedItem = null;
      // When the row for the last loaded post appears and more posts remain, one more page is
      // requested. Rows are matched to the last item by Id, and items that are not a Post are
      // ignored.
      DataList.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
            {
              var post = e.Item as Post;
              if (post != null)
              {
                if (post.Id == PostsViewModel.Items.LastOrDefault()?.Id)
                {
                  if (!PostsViewModel.HasFetchedAll)
                  {
                    PostsViewModel.AddPage();
                  }
                }
              }
            };
      DataList.ItemTapped += DataList_ItemTapped;
    }

    /// <summary>
    /// Does nothing while a PostViewer is the current page, so a repeated tap does not push a
    /// second viewer.
    /// </summary>
    private async void DataList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
      var post = e.Item as Post;
      if (post != null && !(App.CurrentPage is PostViewer))
      {
        if (post.Type == "Link")
        {
          // on some links, admins can edit
          if (IsAdmin)
          {
            var editString = i18n.Edit;
            // Delete is passed as the destructive button. Choosing Cancel, or dismissing the
            // sheet, matches none of the branches below, so nothing happens.
            var action = await DisplayActionSheet(i18n.Actions, i18n.Cancel, i18n.Delete, i18n.Open, editString);

            if (action == i18n.Delete)
            {
              if (ThisGroup != null)
              {
                // A link post may also be stored in the group's customLinks map under its document
                // path. That entry is removed and the whole map is written back to the group
                // document before the post itself is deleted.
                var docRefPath = post.DocRefPath;
                if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
                {
                  ThisGroup.CustomLinks.Remove(docRefPath);
                  await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new System.Collections.Generic.Dictionary<string, object> { { "customLinks", ThisGroup.CustomLinks } });
                }
              }
              await post.DeleteAsync();
            }
            else if (action == i18n.Open)
            {
              // The post's Content is used as the URL, with surrounding whitespace trimmed.
              await Browser.OpenAsync(post.Content.Trim());
            }
            else if (action == editString)
            {
              await Navigation.PushAsync(new PostEditor(ThisGroup, post));
            }
          }
          else
          {
            await Browser.OpenAsync(post.Content.Trim());
          }
        }
        else
        {
          await Navigation.PushAsync(new PostViewer(ThisGroup, post));
        }
      }
    }


    /// <summary>
    /// Web tabs show only the page at UrlPath. Navigating is subscribed before Source is set, so
    /// the handler also sees the first load.
    /// </summary>
    void InitWebView()
    {
      TabWebView = new WebView
      {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand
      };
      TabWebView.Navigating += WebView_Navigating;

      Content = TabWebView;
      TabWebView.Source = new UrlWebViewSource { Url = ThisTab.UrlPath };
    }

    void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
    }

    void PostsViewModel_Updated(object sender, CollectionViewModel<Post>.QueryUpdatedArgs e)
    {
      UpdateNoPost();
    }

    void UpdateNoPost()
    {
      if (PostsViewModel.IsEmpty) PostsViewModel.SetPinnedItem(NoPostPlaceholder);
      else PostsViewModel.RemovePinnedItem(NoPostPlaceholder);
    }

    /// <summary>
    /// Points the list back at the loaded posts. This works only for list tabs, where DataList
    /// exists.
    /// </summary>
    public void FeedTabClicked()
    {
      DataList.ItemsSource = PostsViewModel.Items;
    }

    public void FollowerTabClicked()
    {
      Navigation.PushAsync(new GroupFollowersPage(ThisGroup));
    }
    /// <summary>
    /// The posts query listens only while the page is visible, and only for list tabs, because
    /// PostsViewModel is never created for web tabs.
    /// </summary>
    protected override void OnAppearing()
    {
      base.OnAppearing();
      if (String.IsNullOrWhiteSpace(ThisTab.UrlPath))
      {
        PostsViewModel.StartListening();
      }
    }

    /// <summary>
    /// Stops the listener started in OnAppearing, under the same UrlPath check.
    /// </summary>
    protected override void OnDisappearing()
    {
      base.OnDisappearing();

      if (String.IsNullOrWhiteSpace(ThisTab.UrlPath))
      {
        PostsViewModel.StopListening();
      }

    }
  }
}
