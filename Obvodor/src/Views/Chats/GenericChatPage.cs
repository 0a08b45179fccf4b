/*
 * Lays out a chat screen over any model type: a message list over an empty-state label, a tappable
 * new-messages label, and an input row with an add-content icon, editor and send button. A
 * subclass supplies data by calling Init with a collection view model. The first update binds the
 * list, scrolls to the bottom and then subscribes to document changes. One second later it also
 * subscribes to item visibility, which drives top-edge paging and tracking whether the user is at
 * the bottom. Sending only raises SendClicked with the editor text, leaving saving to subclasses,
 * and listening follows page appearance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using AndroidApplication = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;


namespace Obvodor.Views.Chats
{
  public class GenericChatPage<T> : AutocompletePage
    where T : BaseModel
  {
    #region Constructors

    public GenericChatPage() : base(false)
    {
      // Android resizes the window for the soft keyboard instead of panning it, so the input row
      // stays above the keyboard.
      AndroidApplication.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

      MainLayout = new StackLayout { Spacing = 0, };

      ShouldSlideForKeyboard = true;
      Content = MainLayout;

      // ListView
      PostListView = new KeyboardAwareListView(Device.RuntimePlatform == Device.iOS ? ListViewCachingStrategy.RetainElement : ListViewCachingStrategy.RecycleElement)
      {
        SeparatorVisibility = SeparatorVisibility.None,
        HasUnevenRows = true,
        VerticalOptions = LayoutOptions.FillAndExpand,
      };

      PostListView.ItemTemplate = new DataTemplate(typeof(MessageCell));

      EmptyLabel = new EmptyListLabel(Framework.i18n.ChatEmptyMessage) { IsVisible = false };

      var absLayout = new AbsoluteLayout();
      // The label and the list fill the same full-size area; the IsEmpty bindings made on the
      // first update decide which one shows.
      absLayout.Children.Add(EmptyLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
      absLayout.Children.Add(PostListView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
      // Clearing the selection after each tap leaves no highlighted row; any exception from doing
      // so is ignored.
      PostListView.ItemTapped += (sender, e) =>
      {
        try
        {
          PostListView.SelectedItem = null;
        }
        catch { }
      };

      PostEditor = new HintEditor(this)
      {
        Editor =
        {
          Placeholder = Framework.i18n.ChatMessagePlaceholder,
          FontSize = 14,
          ShowAutocompleteResultsAbove = true,
        },
      };

      var btnSend = new Label
      {
        FontFamily = FontAwesome.FontLight,
        Text = FontAwesome.Send,
        Margin = 2,
        FontSize = 20,
        HorizontalTextAlignment = TextAlignment.Center,
        VerticalTextAlignment = TextAlignment.Center,
      };
      btnSend.SetDynamicResource(Label.TextColorProperty, "BlueWhite");
      var sendTapped = new TapGestureRecognizer();
      sendTapped.Tapped += SendButton_Tapped;
      btnSend.GestureRecognizers.Add(sendTapped);

      AddContentIcon = new Label
      {
        FontFamily = FontAwesome.FontLight,
        Text = FontAwesome.Plus,
        Margin = 2,
        FontSize = 24,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalTextAlignment = TextAlignment.Center,
        VerticalTextAlignment = TextAlignment.Center,
      };
      AddContentIcon.SetDynamicResource(Label.TextColorProperty, "BlueWhite");
      var addContentTapped = new TapGestureRecognizer();
      // Subclasses receive null event arguments here.
      addContentTapped.Tapped += (sender, e) => AddContentClicked?.Invoke(this, null);
      AddContentIcon.GestureRecognizers.Add(addContentTapped);

      var grid = new Grid { ColumnSpacing = 0 };
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
      grid.Children.Add(PostEditor, 0, 0);
      grid.Children.Add(btnSend, 1, 0);
      EntryFrame = new Frame
      {
        Content = grid,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        HasShadow = false,
        Padding = 8,
        Margin = new Thickness(5, 0, 5, 5),
        CornerRadius = 24,
      };
      EntryFrame.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");
      EntryFrame.SetDynamicResource(Frame.BorderColorProperty, "TertiaryColor");


      ActionGrid = new Grid { ColumnSpacing = 0, Padding = new Thickness(0, 10, 0, 0) };
      ActionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
      ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
      ActionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      ActionGrid.Children.Add(AddContentIcon, 0, 0);
      ActionGrid.Children.Add(EntryFrame, 1, 0);
      ActionGrid.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

      ShowNewestLabel = new Label
      {
        Text = Framework.i18n.NewMessagesAlert,
        HorizontalTextAlignment = TextAlignment.Center,
        VerticalTextAlignment = TextAlignment.Center,
        HeightRequest = 30,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        IsVisible = false,
      };
      ShowNewestLabel.SetDynamicResource(BackgroundColorProperty, "HighlightColor");
      ShowNewestLabel.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");
      var newestTapped = new TapGestureRecognizer();
      newestTapped.Tapped += (sender, e) =>
      {
        ScrollToBottom();
        ShowNewestLabel.IsVisible = false;
      };

      ShowNewestLabel.GestureRecognizers.Add(newestTapped);

      MainLayout.Children.Add(absLayout);
      MainLayout.Children.Add(ShowNewestLabel);
      MainLayout.Children.Add(ActionGrid);
    }

    protected void Init(CollectionViewModel<T> viewModel)
    {
      ViewModel = viewModel;
      // Starts at the bottom, so documents that arrive before any scrolling keep the view pinned
      // to the newest item.
      IsScrolledToBottom = true;

      // After AddPage loads older items, this jumps back to the bookmarked item without animation.
      // The bookmark is kept for one more second, and while it is set ItemAppearing requests no
      // further page.
      ViewModel.Updated += async (sender, e) =>
      {
        if (LoadMoreBookmark != null)
        {
          PostListView.ScrollTo(LoadMoreBookmark, ScrollToPosition.Start, false);
          await Task.Delay(1000);
          LoadMoreBookmark = null;
        }
      };

      // A one-shot handler: it removes itself on its first call.
      ViewModel.Updated += ViewModel_ItemsInit;
      BindingContext = ViewModel;
      // IsLoading follows the view model's IsFetchingPage through the BindingContext just set.
      this.SetBinding(IsLoadingProperty, nameof(ViewModel.IsFetchingPage));
    }

    #endregion

    #region Methods

    private async void ViewModel_ItemsInit(object sender, CollectionViewModel<T>.QueryUpdatedArgs e)
    {
      // The list is shown exactly when IsEmpty is false, the inverse of the empty label.
      PostListView.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEmpty), converter: new MutateConverter<bool, bool>(b => !b));
      EmptyLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEmpty));
      PostListView.ItemsSource = ViewModel.Items;
      ScrollToBottom(false);
      ViewModel.Updated -= ViewModel_ItemsInit;
      ViewModel.DocumentChanged += ViewModel_DocumentChanged;

      // The visibility handlers are attached only after this delay, so items shown while the first
      // page is laid out and scrolled do not start paging or change the bottom flag.
      await Task.Delay(1000);
      PostListView.ItemAppearing += PostListView_ItemAppearing;
      PostListView.ItemDisappearing += PostListView_ItemDisappearing;
    }

    private void PostListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
    {
      // Paging starts when item 0 or 1 appears and no load is pending. The bookmark is the next
      // item, clamped to the last index: with 20 items and index 1 it is item 2; with one item,
      // Min(0, 1) gives item 0.
      if (e.ItemIndex < 2 && LoadMoreBookmark == null)
      {
        LoadMoreBookmark = ViewModel.Items[Math.Min(ViewModel.Items.Count - 1, e.ItemIndex + 1)];
        ViewModel.AddPage();
      }

      // The last item being visible means the user is at the bottom, so the new-messages label is
      // no longer needed.
      if (e.ItemIndex == ViewModel.Items.Count - 1)
      {
        IsScrolledToBottom = true;
        ShowNewestLabel.IsVisible = false;
      }
    }

    private void PostListView_ItemDisappearing(object sender, ItemVisibilityEventArgs e)
    {
      // Scrolling the last item out of view clears the flag, so new arrivals show the label
      // instead of moving the view.
      if (e.ItemIndex == ViewModel.Items.Count - 1)
      {
        IsScrolledToBottom = false;
      }
    }

    /// <summary>
    /// Only additions matter. At the bottom, or right after the user's own send, the view follows
    /// the new item. Otherwise the label is shown, unless a page load is pending.
    /// </summary>
    private void ViewModel_DocumentChanged(object sender, CollectionViewModel<T>.DocumentChangedArgs e)
    {
      if (e.ChangeType == Mivitor.Xampfire.Firestore.Models.DocumentChangeType.Added)
      {
        Device.BeginInvokeOnMainThread(() =>
        {
          if (IsScrolledToBottom || DidJustPost)
          {
            ScrollToBottom();
            return;
          }
          if (!ShowNewestLabel.IsVisible)
          {
            ShowNewestLabel.IsVisible = LoadMoreBookmark == null;
          }
        });
      }
    }

    /// <summary>
    /// This is async void, so callers do not wait. After 200 ms it scrolls on the main thread.
    /// DidJustPost is cleared only when there is an item to scroll to, but ScrolledToBottom is
    /// raised even for an empty list.
    /// </summary>
    protected async void ScrollToBottom(bool animated = true)
    {
      await Task.Delay(200);

      Device.BeginInvokeOnMainThread(() =>
      {
        var lastItem = ViewModel.Items.LastOrDefault();
        if (lastItem != null)
        {
          PostListView.ScrollTo(lastItem, ScrollToPosition.Start, animated);
          DidJustPost = false;
        }

        ScrolledToBottom?.Invoke(this, null);
      });
    }

    private void SendButton_Tapped(object sender, EventArgs e)
    {
      // Empty or whitespace-only text sends nothing and leaves the flag untouched.
      if (string.IsNullOrWhiteSpace(PostEditor.Editor.Text))
      {
        return;
      }

      // Set before raising the event, so the Added change for the user's own message scrolls into
      // view even when the user is not at the bottom.
      DidJustPost = true;

      try
      {
        SendClicked?.Invoke(this, new SendClickedEventArgs { Message = PostEditor.Editor.Text });
        PostEditor.Editor.SendClicked();
      }
      catch
      {
        DidJustPost = false;
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      PageVisible = true;
      // ViewModel may still be null when the page appears, so the wait runs off the UI thread.
      Task.Run(StartListeningAsync);
    }

    private async Task StartListeningAsync()
    {
      // Polls every 25 ms until Init has set ViewModel, and gives up as soon as the page is
      // hidden.
      while (ViewModel == null && PageVisible)
      {
        await Task.Delay(25);
      }
      ViewModel?.StartListening();
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      PageVisible = false;
      ViewModel?.StopListening();
    }

    #endregion

    #region Fields, Properties, Events, and Delegates

    protected StackLayout MainLayout
    {
      get;
      set;
    }

    protected Grid ActionGrid
    {
      get;
      set;
    }

    protected Frame EntryFrame
    {
      get;
      set;
    }

    protected Label AddContentIcon
    {
      get;
      set;
    }

    protected KeyboardAwareListView PostListView
    {
      get;
      set;
    }

    protected HintEditor PostEditor
    {
      get;
      set;
    }

    /// <summary>
    /// The item to return to after a page load. Non-null means a load is in progress and blocks
    /// both further paging and the new-messages label.
    /// </summary>
    private object LoadMoreBookmark
    {
      get;
      set;
    }

    public CollectionViewModel<T> ViewModel
    {
      get;
      set;
    }

    private EmptyListLabel EmptyLabel
    {
      get;
      set;
    }

    private Label ShowNewestLabel
    {
      get;
      set;
    }

    private bool IsScrolledToBottom
    {
      get;
      set;
    }

    /// <summary>
    /// True from a send tap until a scroll reaches an existing last item.
    /// </summary>
    private bool DidJustPost
    {
      get;
      set;
    }

    private bool PageVisible
    {
      get;
      set;
    }

    /// <summary>
    /// Raised with the editor text when the send button is tapped with non-blank text.
    /// </summary>
    protected event EventHandler<SendClickedEventArgs> SendClicked;

    protected event EventHandler AddContentClicked;

    protected event EventHandler ScrolledToBottom;

    protected class SendClickedEventArgs : EventArgs
    {
      public string Message
      {
        get;
        set;
      }
    }

    #endregion
  }
}
