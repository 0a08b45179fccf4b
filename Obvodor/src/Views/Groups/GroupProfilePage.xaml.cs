/*
 * Builds the header shown at the top of a group's profile: a thumbnail, tappable address, phone,
 * email and website lines, a follow button with a bell icon, the description and a row of tabs.
 * The static rows bind to the cell's Group binding context, while the follow button and bell bind
 * to a private view model that mirrors the current user's follow entry for the group. The first
 * time the context becomes a Group, the cell stores it, fills the view model, wires the follow
 * menu and appends the tabs. Menu choices call the user's follow, unfollow and admin methods and
 * then refresh the view model from the user's preferences.
 */
using Obvodor.Models;
using Obvodor.Views.Components;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Models.Groups;
using Obvodor.ViewModels;
using Rg.Plugins.Popup.Services;
using FFImageLoading.Forms;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using Obvodor.Framework;
using Obvodor.Extensions;
using static Obvodor.Models.User;
using Lottie.Forms;

namespace Obvodor.Views.Groups
{
    public class GroupProfileHeaderCell : ViewCell
    {
        /// <summary>
        /// Captured during construction through Reference and Invoke so that
        /// OnBindingContextChanged can attach its Clicked handler once the group is known.
        /// </summary>
        Button FollowButton { get; set; }

        /// <summary>
        /// Null until the first Group binding context arrives; once set it is never replaced, and
        /// that non-null value is what stops the setup in OnBindingContextChanged from running
        /// twice.
        /// </summary>
        Group ThisGroup { get; set; }

        TabScroller Tabs { get; set; }

        StackLayout MainLayout { get; set; }

        /// <summary>
        /// Used as its own BindingContext by the follow button and the bell label, so those two
        /// bind to FollowGroup while every other element binds to the Group.
        /// </summary>
        GroupFollowViewModel ViewModel { get; set; }

        public GroupProfileHeaderCell()
        {
            ViewModel = new GroupFollowViewModel();

            // Holds the image-and-details row, then the description label; the TabScroller is
            // appended as a last child only after a Group has been bound.
            MainLayout = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(8, 8, 8, 0),
                        Children =
                        {
                            new ImageCircle(80)
                            {
                                Margin = 10,
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                            }.Bind(CachedImage.SourceProperty, nameof(Group.Profile) + "." + nameof(GroupProfile.ThumbnailUrl)),
                            new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Children =
                                {
                                    new Label
                                    {
                                        // Each detail label binds both its text and its IsVisible
                                        // to the same Group path, with StringToBoolean turning the
                                        // string into the visibility value.
                                        TextDecorations = TextDecorations.Underline,
                                    }.Bind(Label.TextProperty, nameof(Group.Location) + "." + nameof(GroupLocation.Address))
                                    .Bind(VisualElement.IsVisibleProperty, $"{nameof(Group.Location)}.{nameof(GroupLocation.Address)}", 
                                        converter:new StringToBoolean())
                                    .Invoke(label => label.GestureRecognizers.Add(new TapGestureRecognizer
                                    {
                                        Command = new Command(() =>
                                        {
                                            var provider = Device.RuntimePlatform == Device.iOS ? "apple" : "google";
                                            // The catch receives null Location or GeoPoint errors
                                            // and a UriFormatException from new Uri; because the
                                            // returned task is discarded with _, only exceptions
                                            // thrown before OpenAsync returns its task arrive
                                            // here.
                                            try
                                            {
                                                var lat = ThisGroup.Location.GeoPoint.Latitude;
                                                var lon = ThisGroup.Location.GeoPoint.Longitude;
                                                _ = Xamarin.Essentials.Browser.OpenAsync(new Uri(FormattableString.Invariant($"https://maps.{provider}.com/?daddr={lat},{lon}")));
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e);
                                            }
                                        })
                                    })),

                                    new Label()
                                    .Bind(Label.TextProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Pastor)}")
                                    .Bind(VisualElement.IsVisibleProperty,$"{nameof(Group.Profile)}.{nameof(GroupProfile.Pastor)}", 
                                        converter:new StringToBoolean()),
                                    new Label()
                                    .Bind(Label.TextProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Phone)}")
                                    .Bind(VisualElement.IsVisibleProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Phone)}", 
                                        converter:new StringToBoolean())
                                    .Invoke(label => label.GestureRecognizers.Add(new TapGestureRecognizer
                                    {
                                        Command = new Command(() =>
                                        {
                                            try
                                            {
                                                // The number is read from ThisGroup rather than from
                                                // the label text, but both come from Profile.Phone.
                                                var number = ThisGroup.Profile.Phone;
                                                PhoneDialer.Open(number);
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e);
                                            }
                                        })
                                    })),
                                    new Label
                                    {
                                    }.Bind(Label.TextProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Email)}")
                                    .Bind(VisualElement.IsVisibleProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Email)}", 
                                        converter:new StringToBoolean())
                                    .Invoke(label => label.GestureRecognizers.Add(new TapGestureRecognizer
                                    {
                                        Command = new Command(() =>
                                        {
                                            try
                                            {
                                                // Builds a message with a single recipient, the
                                                // group's profile email; no subject or body is set.
                                                var to = ThisGroup.Profile.Email;
                                                Xamarin.Essentials.Email.ComposeAsync(new EmailMessage { To = new List<string> { to } });
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e);
                                            }
                                        })
                                    })),
                                    new Label
                                    {
                                        TextDecorations = TextDecorations.Underline,
                                    }.Bind(Label.TextProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Website)}")
                                    .Bind(VisualElement.IsVisibleProperty, $"{nameof(Group.Profile)}.{nameof(GroupProfile.Website)}", 
                                        converter:new StringToBoolean())
                                    .Invoke(label => label.GestureRecognizers.Add(new TapGestureRecognizer
                                    {
                                        Command = new Command(() =>
                                        {
                                            var url = ThisGroup.Profile.Website;
                                            if (!url.StartsWith("http", StringComparison.InvariantCulture))
                                            {
                                                url = "http://" + url;
                                            }
                                            // new Uri throws for text that still is not a valid
                                            // absolute URI after prefixing, and that exception is
                                            // printed instead of escaping the tap command.
                                            try
                                            {
                                                _ = Xamarin.Essentials.Browser.OpenAsync(new Uri(url));
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e);
                                            }
                                        })
                                    })),

                                    new AbsoluteLayout
                                    {
                                        Margin = new Thickness(0, 10, 0, 0),
                                        Children =
                                        {
                                            {
                                                new Button
                                                {
                                                    // The button and the bell label share the
                                                    // AbsoluteLayout, each placed at Rectangle(0,0,1,1)
                                                    // with AbsoluteLayoutFlags.All so both fill the
                                                    // whole area; the label is InputTransparent so taps
                                                    // fall through to the button. The text reads
                                                    // Following when FollowGroup is non-null, Follow
                                                    // when it is null.
                                                    HeightRequest = 40,
                                                    BindingContext = ViewModel,
                                                }.Reference(out var button).DynamicResource(Button.TextColorProperty, "FadedTextColor")
                                                .DynamicResource(VisualElement.BackgroundColorProperty, "SecondaryBackgroundColor")
                                                .Bind(Button.TextProperty, nameof(GroupFollowViewModel.FollowGroup), 
                                                    converter:new MutateConverter<PreferencesObject.FollowGroupObject,string>(f => f != null ? i18n.Following : i18n.Follow))
                                                .Invoke(_ => FollowButton = button),
                                                new Rectangle(0, 0, 1, 1),
                                                AbsoluteLayoutFlags.All
                                            },
                                            {
                                                new Label
                                                {
                                                    // Glyph and weight both come from FollowGroup: null
                                                    // gives empty text, NotifyEnabled picks Bell or
                                                    // BellSlash, and NotifyChatEnabled true picks the
                                                    // solid font. So notify-all shows a solid bell,
                                                    // posts-only a light bell and muted a light
                                                    // bell-slash.
                                                    FontFamily = Resources.FontAwesome.Font,
                                                    Text = Resources.FontAwesome.Bell,
                                                    FontSize = 18,
                                                    HorizontalTextAlignment = TextAlignment.End,
                                                    VerticalTextAlignment = TextAlignment.Center,
                                                    InputTransparent = true,
                                                    Margin = 10,
                                                    BindingContext = ViewModel,
                                                }.DynamicResource(Label.TextColorProperty, "FadedTextColor")
                                                .Bind(Label.TextProperty, $"{nameof(GroupFollowViewModel.FollowGroup)}", 
                                                    converter:new MutateConverter<PreferencesObject.FollowGroupObject,string>(f =>
                                                    {
                                                        if (f == null) return "";

                                                        return f.NotifyEnabled ? Resources.FontAwesome.Bell : Resources.FontAwesome.BellSlash;
                                                    }))
                                                .Bind(Label.FontFamilyProperty, $"{nameof(GroupFollowViewModel.FollowGroup)}", 
                                                    converter:new MutateConverter<PreferencesObject.FollowGroupObject,string>(f => 
                                                        f?.NotifyChatEnabled == true? Resources.FontAwesome.FontSolid : Resources.FontAwesome.FontLight)),
                                                new Rectangle(0, 0, 1, 1),
                                                AbsoluteLayoutFlags.All
                                            },
                                        },
                                    }
                                }
                            }
                        }
                    },
                    new Label
                    {
                        Margin = new Thickness(8, 8, 8, 0)
                    }.Bind(Label.TextProperty, nameof(Group.Description)),
                }
            };

            // The whole tree is built once here; later group data reaches it only through bindings
            // and the tab row added in OnBindingContextChanged.
            View = MainLayout;
        }

        /// <summary>
        /// Runs on every binding context change, but setup happens only while ThisGroup is null. If
        /// the cell is later given another Group, the bound labels update while ThisGroup, the
        /// Clicked handler and the tabs stay those of the first group.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ThisGroup == null)
            {
                // A non-Group context leaves ThisGroup null, so a later Group can still trigger
                // the setup.
                ThisGroup = BindingContext as Group;

                if (ThisGroup != null)
                {
                    // Fills FollowGroup before anything is shown, so the button text and bell
                    // match the stored preference from the start.
                    UpdateViewModel();

                    // The handler is added once, but it builds a fresh menu on each click so the
                    // selected flags reflect FollowGroup at that moment.
                    FollowButton.Clicked += async (sender, e) =>
                    {
                        // Selected only when both NotifyChatEnabled and NotifyEnabled are true;
                        // the ?. guard makes it false when not following.
                        var notifyEverything = new MenuPopup.MenuItem(
                            i18n.ReceiveAllNotifications,
                            NotifyAllClicked,
                            Resources.FontAwesome.Bell,
                            i18n.NotifyAllDesc,
                            ViewModel.FollowGroup?.NotifyChatEnabled == true && ViewModel.FollowGroup.NotifyEnabled,
                            Resources.FontAwesome.FontSolid);

                        // Selected for posts-only: NotifyEnabled true and NotifyChatEnabled false.
                        var notifyPosts = new MenuPopup.MenuItem(
                            i18n.ReceiveNotifications,
                            NotifySomeClicked,
                            Resources.FontAwesome.Bell,
                            i18n.NotifySomeDesc,
                            ViewModel.FollowGroup?.NotifyEnabled == true && !ViewModel.FollowGroup.NotifyChatEnabled,
                            null);

                        // Selected for muted: NotifyEnabled false and NotifyChatEnabled false. A
                        // null FollowGroup makes the comparison false, so no item is selected when
                        // not following, and NotifyEnabled false with chat on also selects none.
                        var notifyNone = new MenuPopup.MenuItem(
                            i18n.MuteNotifications,
                            MuteClicked,
                            Resources.FontAwesome.BellSlash,
                            null,
                            ViewModel.FollowGroup?.NotifyEnabled == false && !ViewModel.FollowGroup.NotifyChatEnabled,
                            null);
                        // Items appear in the order all, posts, mute; IsSelectable lets the menu
                        // mark the item whose flag is true.
                        var menu = new MenuPopup(notifyEverything, notifyPosts, notifyNone)
                        {
                            IsSelectable = true
                        };

                        // Never shown as selected; choosing it runs LeaveGroup.
                        var leaveGroup = new MenuPopup.MenuItem(
                            i18n.LeaveGroup,
                            LeaveGroup,
                            Resources.FontAwesome.SignOut,
                            null,
                            false,
                            null);

                        // The "obvodor" group, the user's diocese group and the home parish
                        // cannot be left from this menu; for those the Leave item is never added.
                        if (ThisGroup.Id != "obvodor" && ThisGroup.Id != App.State.AuthUser.DioceseGroupId &&
                            ThisGroup.Id != App.State.AuthUser.Profile.HomeParishId)
                        {
                            menu.AddMenuItem(leaveGroup);
                        }

                        // Shows the popup; the chosen item's callback then drives
                        // FollowLevelChange or LeaveGroup.
                        await PopupNavigation.Instance.PushAsync(menu);
                    };

                    // Opens the group chat page on whatever page App.CurrentPage is at tap time.
                    var tab = new TabButton(i18n.Community, () =>
                    {
                        App.CurrentPage.Navigation.PushAsync(new CommunityChatPage(ThisGroup));
                    });

                    // Binds the badge by the name MessageUnreadCount against the badge's binding
                    // context.
                    tab.Badge.SetBinding(Badge.TextProperty, "MessageUnreadCount");

                    // Resulting order: Community first, then Members when added, then the group's
                    // own tabs in their listed order.
                    Tabs = new TabScroller(
                        tab);

                    // The Community tab is always created so its badge binding exists, and is only
                    // hidden for groups that hide chat and for the "obvodor" group.
                    if (ThisGroup.HideCommunity || ThisGroup.Id == "obvodor")
                    {
                        tab.IsVisible = false;
                    }

                    // The "obvodor" group has no member list tab.
                    if (ThisGroup.Id != "obvodor")
                    {
                        Tabs.Add(new TabButton(i18n.Members, () =>
                        {
                            App.CurrentPage.Navigation.PushAsync(new GroupFollowersPage(ThisGroup));
                        }));
                    }

                    // An empty Tabs list leaves only the fixed tabs. Each iteration captures its
                    // own h, so every button opens the tab it was created for.
                    foreach (var h in ThisGroup.Tabs)
                    {
                        // In the "obvodor" group a tab with Id "Challenges" opens the challenges
                        // page; every other custom tab opens the generic tab viewer.
                        if (ThisGroup.Id == "obvodor" && h.Id == "Challenges")
                        {
                            Tabs.Add(new TabButton(h.Name, () =>
                            {
                                App.CurrentPage.Navigation.PushAsync(new ChallengesPage(ThisGroup, h));
                            }));

                            // Skips the generic TabViewer button so the challenges tab is added
                            // only once.
                            continue;
                        }

                        Tabs.Add(new TabButton(h.Name, () =>
                        {
                            App.CurrentPage.Navigation.PushAsync(new TabViewer(ThisGroup, h));
                        }));
                    }

                    // Added after the description label, so the tabs sit at the bottom of the
                    // header.
                    MainLayout.Children.Add(Tabs);
                }
            }
        }

        /// <summary>
        /// The three menu callbacks map to (posts, messages) as all = (true, true), some = (true,
        /// false), mute = (false, false). Mute still calls FollowAsync, so the user keeps
        /// following: the button reads Following and the bell shows BellSlash.
        /// </summary>
        void NotifyAllClicked()
        {
            FollowLevelChange(true, true);
        }

        void NotifySomeClicked()
        {
            FollowLevelChange(true, false);
        }

        void MuteClicked()
        {
            FollowLevelChange(false, false);
        }

        /// <summary>
        /// async void is needed because it runs as a menu callback; FollowAsync logs its own
        /// failures, so IsLoading is always reset.
        /// </summary>
        async void FollowLevelChange(bool notifyPosts, bool notifyMessages)
        {
            // Only an ObvodorPage has IsLoading; on any other current page the loading indicator
            // is skipped but the follow change still runs.
            var page = App.CurrentPage as ObvodorPage;
            if (page != null)
            {
                page.IsLoading = true;
            }

            await App.State.AuthUser.FollowAsync(ThisGroup, notifyPosts, notifyMessages);
            // Re-reads the preferences after the await so the button text, bell glyph and menu
            // selection show the new level.
            UpdateViewModel();

            if (page != null)
            {
                page.IsLoading = false;
            }
        }

        void UpdateViewModel()
        {
            // Looks the group up by Id in the current user's Following map; a missing entry sets
            // FollowGroup to null, which the bindings show as Follow with no bell.
            var following = App.State.AuthUser.Preferences.Following;
            if (following.TryGetValue(ThisGroup.Id, out var obj))
            {
                ViewModel.FollowGroup = obj;
            }
            else
            {
                ViewModel.FollowGroup = null;
            }
        }

        /// <summary>
        /// An admin may leave only if the Admin subcollection holds at least two documents: with
        /// one, a warning is shown and nothing changes; with two, confirming first removes the
        /// user's admin status. Every confirmed path then unfollows the group and pops the current
        /// page.
        /// </summary>
        async void LeaveGroup()
        {
            bool confirmed;
            // Admin access is checked for this group's Id with the single role name "Admin".
            if (User.HasAccess(ThisGroup.Id, new[] { "Admin" }))
            {
                var admins = await ThisGroup.GetSubcollectionRef<Models.Chats.Admin>().QueryAsync();
                // Counts every document in the group's Admin subcollection, the current user
                // included, so a count of one or zero blocks leaving.
                if (admins.Documents.Length <= 1)
                {
                    await App.Instance.MainPage.DisplayAlert(i18n.Warning, i18n.FindAdminsMessage, i18n.Ok);
                    return;
                }

                confirmed = await App.Instance.MainPage.DisplayAlert(i18n.Warning, i18n.LeaveGroupWarning, i18n.Leave, i18n.Cancel);
                // Admin status is removed before unfollowing, so a cancel leaves both the admin
                // role and the follow unchanged.
                if (confirmed)
                    await Models.Chats.Admin.SetAdminAsync(App.State.AuthUser, ThisGroup, false);
            }
            else
            {
                confirmed = await App.CurrentPage.DisplayAlert(i18n.Warning, i18n.LeaveGroupWarning, i18n.Leave, i18n.Cancel);
            }

            if (confirmed)
            {
                // Unfollows by group Id, then pops the page that shows this header.
                await App.State.AuthUser.UnfollowAsync(ThisGroup.Id);
                await App.CurrentPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// FollowGroup is written through BaseViewModel.SetProperty; the button and the bell read
        /// it, with null meaning the user does not follow the group.
        /// </summary>
        class GroupFollowViewModel : BaseViewModel
        {
            PreferencesObject.FollowGroupObject followGroup;

            public PreferencesObject.FollowGroupObject FollowGroup
            {
                get => followGroup;
                set => SetProperty(ref followGroup, value);
            }
        }
    }
}
