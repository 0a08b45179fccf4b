/*
 * Shows a bottom sheet of tappable menu rows that slides up from the bottom of the screen. Each
 * row closes every open popup when tapped, then runs its own action and raises Clicked. The popup
 * listens to that event to move the checkmark, which happens only when IsSelectable is set. Rows
 * can be added in the constructor, appended or inserted at a position later. All of them live in
 * one stack inside a scroll view, so long menus scroll.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Extensions;
using Obvodor.ViewModels;
using Obvodor.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Represents a popup list component that shows a bunch of menu items
    /// </summary>
    public class MenuPopup : PopupPage
    {
        /// <summary>
        /// MainLayout must exist before AddMenuItem runs, because every row is added to it.
        /// </summary>
        public MenuPopup(params MenuItem[] items)
        {
            MainLayout = new StackLayout();

            foreach (var item in items)
            {
                AddMenuItem(item);
            }

            var cancelButtonHeight = 30;
            var safeAreaHeight = (Device.RuntimePlatform == "iOS" ? 30 : 0);
            // The negative bottom padding pushes the page's content 31 units below the bottom
            // edge. The frame's bottom padding of 30 (60 on iOS) then keeps the last row visible
            // above that edge and above the iOS bottom inset.
            Padding = new Thickness(0, 0, 0, -cancelButtonHeight - 1);
            Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom)
            {
                DurationIn = 300,
                DurationOut = 100
            };
            Content = new Frame
            {
                Content = new ScrollView
                {
                    Content = MainLayout
                },
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = new Thickness(10, 10, 10, cancelButtonHeight + safeAreaHeight),
                CornerRadius = 15
            }.DynamicResource(BackgroundColorProperty, "MenuPopupBackgroundColor");
        }

        /// <summary>
        /// When false, taps still run each row's action, but the checkmarks are left as they are.
        /// </summary>
        public bool IsSelectable { get; set; }

        StackLayout MainLayout { get; set; }
        public void AddMenuItem(MenuItem item)
        {
            // Removing the handler before adding it means a row passed in more than once is still
            // wired only once.
            item.Clicked -= MenuItem_Clicked;
            item.Clicked += MenuItem_Clicked;
            MainLayout.Children.Add(item);
        }

        void MenuItem_Clicked(object sender, EventArgs e)
        {
            // The sender is always the tapped MenuItem, which raises Clicked with itself as
            // sender.
            SetSelectedItem(sender as MenuItem);
        }

        public void SetSelectedItem(MenuItem item)
        {
            if (IsSelectable == false)
                return;

            // The cast to MenuItem holds only while every child was added through AddMenuItem or
            // InsertMenuItem. Passing null clears every checkmark.
            foreach (MenuItem menuItem in MainLayout.Children)
            {
                menuItem.IsSelected = (menuItem == item);
            }
        }

        public void InsertMenuItem(MenuItem item, int index)
        {
            item.Clicked -= MenuItem_Clicked;
            item.Clicked += MenuItem_Clicked;
            // The index follows the usual list insert rules: 0 places the row first, and an index
            // larger than the current count throws.
            MainLayout.Children.Insert(index, item);
        }

        /// <summary>
        /// A menu item in the menu popup
        /// </summary>
        public class MenuItem : StackLayout
        {
            /// <summary>
            /// The checkmark label's height request, which sets the minimum height of each row.
            /// </summary>
            const double MenuItemHeight = 45;

            Label TitleLabel { get; set; }
            Label SubtitleLabel { get; set; }
            Label IconLabel { get; set; }
            Label CheckmarkLabel { get; set; }

            public event EventHandler Clicked;

            public string Title
            {
                get
                {
                    return TitleLabel.Text;
                }
                set
                {
                    // Null or whitespace text hides the label, so its space collapses and the
                    // remaining text centres vertically.
                    TitleLabel.IsVisible = !string.IsNullOrWhiteSpace(value);
                    TitleLabel.Text = value;
                }
            }

            public string Subtitle
            {
                get
                {
                    return SubtitleLabel.Text;
                }
                set
                {
                    SubtitleLabel.IsVisible = !string.IsNullOrWhiteSpace(value);
                    SubtitleLabel.Text = value;
                }
            }

            public string Icon
            {
                get
                {
                    return IconLabel.Text;
                }
                set
                {
                    IconLabel.IsVisible = !string.IsNullOrWhiteSpace(value);
                    IconLabel.Text = value;
                }
            }

            public bool IsSelected
            {
                get
                {
                    // Selection is not stored separately; it is read back from whether the
                    // checkmark glyph is currently shown.
                    return (CheckmarkLabel.Text == FontAwesome.Check);
                }
                set
                {
                    if (value == true)
                    {
                        CheckmarkLabel.Text = FontAwesome.Check;
                        CheckmarkLabel.WidthRequest = 30;
                        CheckmarkLabel.MinimumWidthRequest = 30;
                    }
                    else
                    {
                        CheckmarkLabel.Text = string.Empty;
                        // Setting the width to zero collapses the column, so unselected rows give
                        // that space to the title.
                        CheckmarkLabel.WidthRequest = 0;
                        CheckmarkLabel.MinimumWidthRequest = 0;
                    }
                }
            }

            public MenuItem(string title, Action action, string icon = null, string subtitle = null, bool selected = false, string fontFamily = null)
            {
                var mainStackLayout = new StackLayout()
                {
                    Spacing = 8,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                IconLabel = new Label()
                {
                    FontFamily = fontFamily ?? FontAwesome.FontLight,
                    FontSize = 24,
                    WidthRequest = 30, //spacing because by default labels have no width
                    MinimumWidthRequest = 30,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }.DynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                Icon = icon;
                mainStackLayout.Children.Add(IconLabel);

                TitleLabel = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                }.DynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                Title = title;

                SubtitleLabel = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                }.DynamicResource(Label.TextColorProperty, "FadedTextColor");
                Subtitle = subtitle;

                mainStackLayout.Children.Add(new StackLayout()
                {
                    Children = {
                        TitleLabel,
                        SubtitleLabel
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                CheckmarkLabel = new Label()
                {
                    HeightRequest = MenuItemHeight,
                    FontFamily = FontAwesome.FontLight,
                    Text = FontAwesome.Check,
                    FontSize = 20,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }.DynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                // The label starts with the check glyph, but this assignment replaces it, so only
                // the selected argument decides what shows.
                IsSelected = selected;
                mainStackLayout.Children.Add(CheckmarkLabel);

                Children.Add(mainStackLayout);
                Children.Add(new LineSeparator());

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The popup is closed before the action runs, so any page or popup the action
                // opens is not dismissed by this pop. Clicked fires last, after the popup has
                // already closed.
                tapGestureRecognizer.Tapped += async (sender, e) =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    action?.Invoke();
                    Clicked?.Invoke(this, null);
                };
                GestureRecognizers.Add(tapGestureRecognizer);
            }
        }
    }
}
