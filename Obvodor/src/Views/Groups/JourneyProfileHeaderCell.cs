/*
 * Builds a list header cell for a journey: a round image, a participant count, a description, an
 * invite button and a daily reminder picker. The layout is fixed in the constructor and its
 * bindings resolve against the cell's binding context. The first time that context becomes a
 * Journey, the cell stores it and appends a row of tabs. The row holds a small-group chat button,
 * a community button and one button per journey tab. The tab handlers use the stored journey and
 * shared App.State values, such as the current chat and the current group follower.
 */
using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Views.Controls;
using Obvodor.Models.Groups;
using Obvodor.Views.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Journeys;

namespace Obvodor.Views.Groups
{
    public class JourneyProfileHeaderCell : ViewCell
    {
        /// <summary>
        /// Set once, from the first Journey binding context, and never replaced. Later context
        /// changes do not rebuild the tabs.
        /// </summary>
        Journey ThisJourney { get; set; }

        TabScroller Tabs { get; set; }

        StackLayout MainLayout { get; set; }
        DailyReminderPicker ReminderPicker { get; set; }

        public JourneyProfileHeaderCell()
        {
            var image = new ImageCircle(120)
            {
                Margin = 10,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };
            image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Profile.ThumbnailUrl");

            var descriptionLabel = new Label
            {
                Margin = new Thickness(8, 8, 8, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            var followerCountLabel = new Label
            {
                Margin = new Thickness(8, 0, 8, 8),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            // For example, a FollowerCount of 12 shows as "12 " followed by the localized
            // participants text.
            followerCountLabel.SetBinding(Label.TextProperty, "FollowerCount", stringFormat: "{0} " + i18n.Participants);

            // Created empty here. It is initialised with the journey only in
            // OnBindingContextChanged.
            ReminderPicker = new DailyReminderPicker();

            var inviteButton = new PrimaryButton()
            {
                Text = i18n.Invite,
                Command = new Command(this.InviteClicked),
                HeightRequest = 40,
            };

            var imageLayout = new StackLayout()
            {
                Children =
                {
                    image,
                    followerCountLabel
                }
            };

            var descInviteLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    descriptionLabel,
                    inviteButton,
                    ReminderPicker
                }
            };

            var topLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    imageLayout,
                    descInviteLayout,
                },
                Margin = new Thickness(8, 8, 8, 0),
            };

            var middleLayout = new StackLayout
            {
                Spacing = 10,
                Children =
                {
                    topLayout,
                }
            };

            this.MainLayout = middleLayout;
            this.View = this.MainLayout;
        }

        void InviteClicked()
        {
            // ThisJourney is null until a Journey binding context has arrived.
            App.CurrentPage.Navigation.PushAsync(new JourneyInvitePage(ThisJourney, App.State.CurrentGroupFollower));
        }

        /// <summary>
        /// Goes to the current chat when one with a real id exists. Otherwise it falls back to the
        /// invite page.
        /// </summary>
        void SmallGroupClicked()
        {
            // A null id makes the length comparison false, and an id of "placeholder" is rejected,
            // so both cases go to the invite page.
            if (App.State.CurrentChat?.Id?.Length > 0 && App.State.CurrentChat?.Id != "placeholder")
            {
                INavigation navigation = App.CurrentPage.Navigation;
                // This is the page under the current one; with only one page on the stack the
                // index is -1 and the chat is pushed.
                int lastPage = navigation.NavigationStack.Count - 2;
                // For example, with the stack [ChatPage for X, this page] and current chat X, the
                // count is 2, so index 0 is checked. It matches, so the page pops back instead of
                // pushing a second copy of the same chat.
                if (lastPage >= 0 && navigation.NavigationStack[lastPage] is ChatPage chatPage && chatPage.ChatId == App.State.CurrentChat.Id)
                {
                    navigation.PopAsync();
                }
                else
                {
                    navigation.PushAsync(new ChatPage(App.State.CurrentChat));
                }
            }
            else
            {
                this.InviteClicked();
            }
            
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ThisJourney == null)
            {
                // A context that is not a Journey leaves the field null, so nothing is built and
                // the next change tries again.
                this.ThisJourney = this.BindingContext as Journey;
                if (this.ThisJourney != null)
                {
                    // Its own context is App.State, so the badge follows the current chat's unread
                    // count.
                    TabButton smallButton = new TabButton(i18n.SmallGroup, SmallGroupClicked)
                    {
                        BindingContext = App.State
                    };
                    smallButton.Badge.SetBinding(Badge.TextProperty, "CurrentChat.UnreadCount");

                    TabButton communityButton = new TabButton(i18n.Community, () =>
                    {
                        App.CurrentPage.Navigation.PushAsync(new CommunityChatPage(ThisJourney));
                    });
                    // No context is set explicitly here, so this badge path resolves against the
                    // context the button inherits once it is in the cell.
                    communityButton.Badge.SetBinding(Badge.TextProperty, "MessageUnreadCount");

                    this.Tabs = new TabScroller(new TabButton[]
                    {
                        smallButton,
                        communityButton
                    });

                    // The button is still created and stays in the row, only hidden.
                    if (ThisJourney.HideCommunity || ThisJourney.Id == "obvodor")
                    {
                        communityButton.IsVisible = false;
                    }

                    foreach (GroupTab tab in this.ThisJourney.Tabs)
                    {
                        // Each foreach iteration has its own tab variable, so each button opens
                        // its own tab.
                        this.Tabs.Add(new TabButton(tab.Name, () =>
                        {
                            App.CurrentPage.Navigation.PushAsync(new TabViewer(ThisJourney, tab));
                        }));
                    }

                    this.ReminderPicker.Init(ThisJourney);

                    // Added after the constructor's content, so the tabs appear below the top
                    // section.
                    this.MainLayout.Children.Add(this.Tabs);
                }
            }
        }
    }
}
