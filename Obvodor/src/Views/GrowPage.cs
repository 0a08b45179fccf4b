/*
 * Builds the home tab: a coloured header with today's date and day title sits behind a scrolling
 * grid of feature tiles, with an optional spotlight button above the grid and an inbox onboarding
 * badge. The constructor assembles the layout and wires the parallax scroll handler. It subscribes
 * Redraw to globals updates and device size changes, then calls Redraw once and starts Init.
 * Redraw rebuilds the grid from the Tiles list and sizes tiles from the content width. Init loads
 * the day's readings and then runs InitInbox, so the badge and inbox setup only start after that
 * await finishes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Views.Bible;
using Obvodor.Views.Catechism;
using Obvodor.Views.Components;
using Obvodor.Views.Chats;
using Obvodor.Views.Controls;
using Obvodor.Views.Groups;
using Obvodor.Views.Lentfit;
using Obvodor.Views.Prayers;
using Obvodor.Views.Rosary;
using Obvodor.Views.Users;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views
{
    public class GrowPage : TabRootPage
    {
        #region Class Stuff

        /// <summary>
        /// Describes a tile: its title, its icon, and a factory for its page, in either a
        /// synchronous or an asynchronous form.
        /// </summary>
        public class TileInfo
        {
            public string Title { get; set; }
            public string Icon { get; set; }
            public Func<Page> GetPage { get; set; }
            public Func<System.Threading.Tasks.Task<Page>> GetPageAsync { get; set; }
        }

        /// <summary>
        /// Ordered source for the grid; Redraw adds these to Flex in list order, and seasonal tiles
        /// are inserted at index 0, so they appear first.
        /// </summary>
        List<Tile> Tiles { get; set; }
        ScrollView Scroller { get; set; }
        FlexLayout Flex { get; set; }
        Label DateTitle { get; set; }
        Label DayTitle { get; set; }
        StackLayout PopupLayout { get; set; }

        const double SpotlightButtonHeight = 40;
        const double SpotlightButtonBottomMargin = 20;
        ContrastButton SpotlightButton { get; set; }
        /// <summary>
        /// Assigned by Redraw only when spotlight data exists; until then it is null and a click on
        /// the button does nothing.
        /// </summary>
        Action SpotlightAction { get; set; }

        bool UpdateNoticeSeen = false;

        MassReading TodayInfo { get; set; }

        /// <summary>
        /// Fixed header height, also used as the scale for the scroll effects: scrolling down 50
        /// gives opacity 1 - 50/200*2 = 0.5, and 100 gives 0.
        /// </summary>
        const double HeaderHeight = 200;

        const double HighlightFrameHeight = 1;

        Tile lentFitTile;
        /// <summary>
        /// Created once and cached, so Redraw's Contains and Remove calls always compare against
        /// the same instance.
        /// </summary>
        Tile LentFitTile
        {
            get
            {
                if (lentFitTile is null)
                    lentFitTile = new Tile(
                        i18n.LentFit,
                        ObvodorFont.FistRaised,
                        () => Navigation.PushAsync(new LentfitPage())
                    );
                    
                return lentFitTile;
            }
        }

        Tile pentecostTile;
        /// <summary>
        /// Cached like LentFitTile so that repeated Redraw calls never add a second copy.
        /// </summary>
        Tile PentecostTile
        {
           get
           {
               if (pentecostTile is null)
                   pentecostTile = new Tile(
                       i18n.Pentecost,
                       ObvodorFont.VigilIcon,
                       () => Navigation.PushAsync(
                           new WebViewPage(App.State.Globals.PentecostAppUrl)
                           { Title = i18n.PentecostCompanion, BackgroundColor = Color.FromHex("4a4a4a") }
                       )
                   );

               return pentecostTile;
           }
        }

        const double TileSize = 150;
        const double MarginSize = 8;
        readonly Thickness TileMargin = new Thickness(0, 0, MarginSize, MarginSize);

        View navBarView;
        /// <summary>
        /// Returns the RootNavBar built in the constructor.
        /// </summary>
        public override View NavBarView => navBarView;

        #endregion

        public GrowPage()
        {
            #region Top Stuff

            var navBar = new RootNavBar()
            {
                RightButton = new NavBarItem(FontAwesome.UserCircle, () => Navigation.PushAsync(new ProfilePage())),
                LeftButton = new NavBarItem(FontAwesome.Inbox, InboxClicked)
            };
            // Binds the badge through the AuthUser.InboxHasUnread path on App.State, so the badge
            // follows changes to the unread flag.
            navBar.LeftButton.SetBadge(App.State, new Binding(nameof(App.State.AuthUser) + "." + nameof(Models.User.InboxHasUnread)));
            navBarView = navBar;

            // Title
            Title = i18n.Home;

            // Icon
            IconImageSource = "ic_obvodor";

            // Main Article
            Flex = new FlexLayout
            {
                Margin = 0,
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.SpaceAround,
                AlignItems = FlexAlignItems.Start
            };
            // A dynamic resource rather than a fixed colour, so the background follows the theme
            // when the resource changes.
            Flex.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            // The base tiles, always present; Redraw may place seasonal tiles ahead of them.
            Tiles = new List<Tile>
            {
                // Adoration
                new Tile(i18n.Adoration, ObvodorFont.Monstrance, () =>
                    Navigation.PushAsync(new AdorecastPage())
                ),

                // Rosary
                new Tile(i18n.Rosary, ObvodorFont.Rosary, () =>
                    Navigation.PushAsync(new RosaryHomePage())
                ),

                //Bible
                new Tile(i18n.Bible, ObvodorFont.Bible, () =>
                    Navigation.PushAsync(new Bible.TableOfContentsPage())
                ),

                // Catechism
                new Tile(i18n.Catechism, ObvodorFont.Book, () =>
                    Navigation.PushAsync(new Catechism.TableOfContentsPage())
                ),

                // Prayers
                new Tile(i18n.Prayers, ObvodorFont.Pray, () =>
                    Navigation.PushAsync(new PrayersPage(false))
                ),

                // Mass Readings
                new MassReadingsTile()
            };

            // Starts invisible; Redraw raises its opacity to 1 only when globals supply spotlight
            // data for the user's diocese.
            SpotlightButton = new ContrastButton(true)
            {
                Opacity = 0,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, SpotlightButtonBottomMargin),
                Padding = new Thickness(15, 5),
                HeightRequest = SpotlightButtonHeight
            };

            SpotlightButton.Clicked += (sender, e) =>
                SpotlightAction?.Invoke();

            // The 140 top margin leaves the upper part of the 200-high header in view; this stack
            // is transparent and the scroller is added after the header, so the tiles scroll over
            // it.
            var flexStack = new StackLayout
            {
                Margin = new Thickness(0, 140, 0, 0),
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                Children = { SpotlightButton, Flex }
            };

            Scroller = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Content = flexStack };

            #endregion

            #region Header

            // Day and month names come from the Multilingual culture, but the order "day, month
            // date, year" is fixed in the format string.
            var now = DateTime.Now;
            var culture = CrossMultilingual.Current.CurrentCultureInfo;
            var dayName = culture.DateTimeFormat.GetDayName(now.DayOfWeek);
            var monthName = culture.DateTimeFormat.GetMonthName(now.Month);

            DateTitle = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                Text = $"{dayName}, {monthName} {now.Day}, {now.Year}",
                HorizontalTextAlignment = TextAlignment.Center,
            };
            DateTitle.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            DayTitle = new Label
            {
                FontSize = 20,
                Margin = 15,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            DayTitle.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            var header = new AbsoluteLayout();

            var HeaderBg = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new Label
                {
                    FontFamily = ObvodorFont.Font,
                    Text = ObvodorFont.Pope,
                    FontSize = 200,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                }
            };
            HeaderBg.Content.SetDynamicResource(Label.TextColorProperty, "TertiaryColor");
            HeaderBg.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            var HeaderContent = new StackLayout
            {
                Children = { DateTitle, DayTitle },
                VerticalOptions = LayoutOptions.Center
            };

            header.Children.Add(HeaderBg, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            header.Children.Add(HeaderContent, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // Pulling down past the top gives a negative ScrollY that enlarges the background,
            // e.g. -50 gives scale 1.25; scrolling down moves it up at half speed for a parallax
            // effect. The titles fade and move up at half speed as well.
            Scroller.Scrolled += (sender, e) =>
            {
                if (e.ScrollY < 0)
                    HeaderBg.Scale = 1 + (-e.ScrollY / HeaderHeight);
                else
                    HeaderBg.TranslationY = -(e.ScrollY * 0.5);

                var opacity = 1 - (e.ScrollY / HeaderHeight * 2);
                DayTitle.Opacity = opacity;
                DateTitle.Opacity = opacity;
                HeaderContent.TranslationY = -(e.ScrollY * 0.5);
            };

            #endregion

            // Put everything together
            var absl = new AbsoluteLayout();
            // Width is proportional (full width) while the height is an absolute 200.
            absl.Children.Add(header, new Rectangle(0, 0, 1, HeaderHeight), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            absl.Children.Add(Scroller, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            Content = absl;

            // A globals update passes its new model in; a size change redraws from
            // App.State.Globals.
            App.Instance.AuthManager.GlobalsViewModel.Updated += (sender, e) => Redraw(e.Model);
            DeviceSizeChanged += (sender, e) => Redraw();
            Redraw();
            Init();
        }

        /// <summary>
        /// async void, so the constructor does not wait for it. If no readings come back, DayTitle
        /// stays empty; otherwise the full title plus subtitle is preferred, then the plain title.
        /// </summary>
        async void Init()
        {
            TodayInfo = await MassReading.ReadingsForDate(DateTime.Now);
            if (TodayInfo != null)
            {
                if (!string.IsNullOrWhiteSpace(TodayInfo.FullTitle))
                {
                    DayTitle.Text = TodayInfo.FullTitle + " " + TodayInfo.Subtitle;
                } else {
                    DayTitle.Text = TodayInfo.Title ?? "";
                }
            }

            InitInbox();
        }


        /// <summary>
        /// Rebuilds the grid each time it runs. With no globals passed or stored it returns before
        /// touching the grid, so no tiles are shown until globals arrive.
        /// </summary>
        async void Redraw(Globals globals = null)
        {
            globals = globals ?? App.State.Globals;
            if (globals is null)
                return;

            var showPentecost = globals.ShowPentecost;
            var showLentFit = globals.ShowLentFit;

            // The Contains check stops duplicates. Display order depends on the sequence of calls:
            // when both flags turn on together, LentFit is inserted last and ends up first, but a
            // tile switched on later goes ahead of any already present.
            if (showPentecost)
            {
                if (!Tiles.Contains(PentecostTile))
                    Tiles.Insert(0, PentecostTile);
            } else {
                Tiles.Remove(PentecostTile);
            }

            if (showLentFit)
            {
                if (!Tiles.Contains(LentFitTile))
                    Tiles.Insert(0, LentFitTile);
            } else {
                Tiles.Remove(LentFitTile);
            }

            // Clearing first removes both the old tiles and any filler views from an earlier pass
            // before everything is re-added.
            Flex.Children.Clear();

            #region Tile Sizing

            // Example: width 400 gives tileSize min(200, 300) = 200, margin 20 and 2 columns; each
            // tile becomes 160 wide, and 160 plus 20 on each side fills its 200 column. At width
            // 1000 the tile is capped at 300, giving 3 columns of 200-wide tiles.
            double tileSize = Math.Min(Content.Width / 2, 300);
            double tileMargin = Content.Width * 0.05;

            int colCount = (int)Math.Floor(Content.Width / tileSize);

            tileSize -= (tileMargin * 2);

            foreach (var tile in Tiles)
            {
                tile.WidthRequest = tileSize;
                tile.HeightRequest = tileSize;
                tile.Margin = new Thickness(tileMargin, tileMargin / 2);

                Flex.Children.Add(tile);
            }

            // Pads the last row with blank views so SpaceAround does not spread a partial row: 7
            // tiles in 2 columns leave 1 over, so 1 filler is added. When every tile fits in one
            // row, no filler is added.
            var spillover = Flex.Children.Count % colCount;
            if (spillover != 0 && colCount < Flex.Children.Count)
            {
                for (int i = 0; i < (colCount - spillover); i++)
                    Flex.Children.Add(new ContentView
                    {
                        WidthRequest = tileSize,
                        HeightRequest = tileSize,
                        Content = new BoxView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }
                    });
            }

            #endregion

            #region Spotlight button

            bool spotlightVisible = false;
            // A null diocese id is passed when there is no signed-in user; a null result leaves
            // the button hidden.
            var buttonData = globals.SpotlightButton?.DataForDiocese(App.State.AuthUser?.DioceseId);
            if (buttonData != null)
            {
                spotlightVisible = true;
                SpotlightButton.Text = buttonData.Title;

                // The lambda captures this pass's buttonData, so a click opens the group from the
                // most recent data found.
                SpotlightAction = () =>
                {
                    Navigation.PushAsync(new GroupProfilePage<Group>(buttonData.GroupId));
                };
            }

            SpotlightButton.Opacity = spotlightVisible ? 1 : 0;

            #endregion
        }

        /// <summary>
        /// Opens the inbox and removes the onboarding popup from RootLayout if InitInbox created
        /// one.
        /// </summary>
        void InboxClicked()
        {
            Navigation.PushAsync(new InboxPage());

            // Hide Onboarding badge
            if (PopupLayout != null)
                RootLayout.Children.Remove(PopupLayout);
        }

        /// <summary>
        /// Shows the onboarding badge only while the user has not seen the inbox. After that it
        /// calls the cloud function when the chats view model has no items or is null; the response
        /// is awaited but not used.
        /// </summary>
        async void InitInbox()
        {
            if (!App.State.AuthUser.Preferences.Onboarding.SeenInbox)
            {
                var infoBadge = new InfoBadge(FontAwesome.HandPointUp, i18n.MeetYourInbox)
                {
                    InputTransparent = true
                };

                PopupLayout = new StackLayout
                {
                    Children = { infoBadge }
                };

                // Placed at x = MarginSize across the full width, with a fixed height of 80.
                RootLayout.Children.Add(PopupLayout, new Rectangle(MarginSize, 0, 1, 80), AbsoluteLayoutFlags.WidthProportional);

                var bounceAnimation = new Animation();
                // One 1750 ms cycle moves the badge down 10 units in the first half and back in
                // the second, easing in and then out. It repeats for as long as SeenInbox stays
                // false.
                bounceAnimation.Add(0, 0.5, new Animation((v) => PopupLayout.TranslationY = v, 0, 10, Easing.SinIn));
                bounceAnimation.Add(0.5, 1, new Animation((v) => PopupLayout.TranslationY = v, 10, 0, Easing.SinOut));
                bounceAnimation.Commit(this, "BounceAnimation", 16, 1750, repeat: () => !App.State.AuthUser.Preferences.Onboarding.SeenInbox);
            }


            if ((App.Instance.AuthManager.ChatsViewModel?.Items?.Count ?? 0) <= 0)
            {
                await API.MakeRequest($"{Environment.CloudFunctionDomain}initInboxForExistingUser", null, reqParams: new Dictionary<string, string>
                {
                    { "id", App.State.AuthUser.Id }
                });
            }
        }


        /// <summary>
        /// Runs on every appearance. A blank first or last name produces an alert in place of the
        /// update check; the base call comes only after the awaited alert or check.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Check User Update
            if (string.IsNullOrWhiteSpace(App.State.AuthUser.FirstName) || string.IsNullOrWhiteSpace(App.State.AuthUser.LastName))
            {
                await DisplayAlert(i18n.NameInvalid, i18n.NameIssue, i18n.Ok);
            } else {
                await UpdateManager.CheckUpdatedAsync();
            }

            base.OnAppearing();
        }
    }
}
