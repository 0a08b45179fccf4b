using System;
using System.Runtime.CompilerServices;
using Obvodor.Models;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Base of the app's pages. Whatever is set as Content is placed full size inside RootLayout,
    /// so overlays (autocomplete results, badges, the loading line) can be added above it.
    /// </summary>
    public class ObvodorPage : ContentPage
    {
        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(ObvodorPage), false,
                propertyChanged: (b, o, n) => ((ObvodorPage)b).Loader.IsLoading = (bool)n);

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public AbsoluteLayout RootLayout { get; }

        LoadingLine Loader { get; }

        View PageContent { get; set; }

        UsersHereView HereView { get; set; }

        /// <summary>
        /// Read by the platform renderer, which moves the page up while the keyboard is open.
        /// </summary>
        public bool ShouldSlideForKeyboard { get; set; }

        /// <summary>
        /// Shows the "N here now" badge at the top right while the page is visible.
        /// </summary>
        public bool ShowHereView
        {
            get => HereView != null;
            set
            {
                if (value && HereView == null)
                {
                    HereView = new UsersHereView(this);
                    RootLayout.Children.Add(HereView, new Rectangle(1, 0, -1, -1), AbsoluteLayoutFlags.PositionProportional);
                }
            }
        }

        /// <summary>
        /// Starting opens the pray-now session on the first intention.
        /// </summary>
        public bool IsPraying
        {
            get => App.State.Intentions.IsPraying;
            set
            {
                App.State.Intentions.IsPraying = value;
                if (value)
                {
                    App.State.Intentions.PrayForNext(onlyIfNull: true);
                    Navigation.PushModalAsync(new PrayNowPage());
                }
            }
        }

        public event EventHandler DeviceSizeChanged;

        /// <summary>
        /// Stored as the signed-in user's current activity while the page is shown.
        /// </summary>
        protected virtual string AppActivity => null;

        /// <summary>
        /// Added to the user's recent resources each time the page appears.
        /// </summary>
        protected virtual PrayResource CurrentResource => null;

        /// <summary>
        /// deepLinkable is true for the tab roots.
        /// </summary>
        public ObvodorPage(bool deepLinkable = false)
        {
            Loader = new LoadingLine();
            RootLayout = new AbsoluteLayout();
            RootLayout.Children.Add(Loader, new Rectangle(0, 0, 1, 8), AbsoluteLayoutFlags.WidthProportional);
            Content = RootLayout;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Content set by a subclass or its XAML gives way to RootLayout, and joins RootLayout,
            // under the overlays, once the page has let go of it (OnChildRemoved).
            if (propertyName == ContentProperty.PropertyName && RootLayout != null && Content != RootLayout)
            {
                if (PageContent != null)
                {
                    RootLayout.Children.Remove(PageContent);
                }
                PageContent = Content;
                Content = RootLayout;
            }
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child == PageContent)
            {
                AbsoluteLayout.SetLayoutBounds(PageContent, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(PageContent, AbsoluteLayoutFlags.All);
                RootLayout.Children.Insert(0, PageContent);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            HereView?.OnParentAppearing?.Invoke(this, EventArgs.Empty);
            if (AppActivity != null)
            {
                App.State.AuthUser?.SetCurrentActivity(AppActivity);
            }
            App.State.AuthUser?.AddRecentResource(CurrentResource);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            HereView?.OnParentDisappearing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            DeviceSizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
