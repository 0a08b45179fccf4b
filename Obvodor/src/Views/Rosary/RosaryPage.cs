/*
 * Runs a swipe-driven rosary screen. Init builds a 78-entry prayer list and a 62-glyph bead
 * column, and ties each prayer to a current, next and previous bead. A transparent overlay's pan
 * recognizer previews a step by sliding and fading the prayer text and nudging the bead scroll. On
 * release it moves PrayerIndex, assigns CurrentPrayer (which cross-fades the mystery image),
 * vibrates, and calls UpdateRosaryPosition to centre, enlarge and highlight the current bead. Init
 * needs Mysteries set first and must create MysteryImage before assigning CurrentPrayer. Leaving
 * the page stores the vibration choice, prayer index and mystery set in the user's preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Extensions;
using Obvodor.Framework;
using static Obvodor.Framework.Analytics;
using Obvodor.Models;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Rosary
{
    public class RosaryPage : ObvodorPage
    {
        /// <summary>
        /// Compared by equality in UpdateRosaryPosition to find beads that are still highlighted,
        /// so highlighting must always use this exact colour.
        /// </summary>
        static readonly Color HighlightedBeadColor = Color.FromHex("E1BF48");

        /// <summary>
        /// Backing field for CurrentPrayer; it is null until Init assigns the first prayer.
        /// </summary>
        RosaryPrayer currentPrayer = null;

        /// <summary>
        /// Mysteries and PrayerIndex are assigned here before Init runs, because Init reads
        /// Mysteries for the mystery titles and Prayers[PrayerIndex] for the first prayer.
        /// </summary>
        public RosaryPage(RosaryHomePage.RosaryOption rosaryOption) : base(false)
        {
            ShowHereView = true;

            ThisRosaryOption = rosaryOption;
            ThisMysterySet = rosaryOption.Mysteries;
            Title = RosaryHelpers.TitleForSet(ThisMysterySet);
            Mysteries = RosaryHelpers.MysteriesFromSet(rosaryOption.Mysteries);
            PrayerIndex = rosaryOption.StartingPrayerIndex;

            // Records one analytics event per page opened, tagged with the mystery set's enum
            // name.
            TrackEvent("rosary_prayed", new Dictionary<string, object> {
                { "mystery", ThisMysterySet.ToString() }
            });

            Init();
        }

        protected override string AppActivity => "rosary";
        protected override PrayResource CurrentResource => new PrayResource.Rosary();

        #region World vars

        RosaryHelpers.MysterySet ThisMysterySet { get; set; }
        /// <summary>
        /// Last TotalY seen while the pan is running; the completion branch decides the step
        /// direction from it, and it is zeroed afterwards.
        /// </summary>
        double ScrollOffset { get; set; } = 0;
        /// <summary>
        /// Index into Prayers. It decreases as the user drags down, and the pan handler keeps it in
        /// 0..77.
        /// </summary>
        int PrayerIndex { get; set; }
        /// <summary>
        /// PrayerIndex before the latest gesture; UpdateRosaryPosition highlights the bead only
        /// when the two differ.
        /// </summary>
        int LastPrayerIndex { get; set; }
        /// <summary>
        /// Mystery shown in the background image, or -1 for none; the CurrentPrayer setter uses it
        /// to skip image changes within the same mystery.
        /// </summary>
        int MysteryIndex { get; set; }

        StackLayout BeadStack { get; set; }
        CachedImage MysteryImage { get; set; }
        RosaryHelpers.PrayerStackLayout PrayerLayout { get; set; }

        /// <summary>
        /// Besides storing the prayer, this swaps the background image when the prayer belongs to a
        /// different mystery than before.
        /// </summary>
        RosaryPrayer CurrentPrayer {
            get => currentPrayer;
            set {
                currentPrayer = value;

                // Prayers in the same decade share a MysteryIndex, so stepping within a decade
                // leaves the image untouched.
                if (value.MysteryIndex == MysteryIndex) return;
                MysteryIndex = value.MysteryIndex;

                // A negative index means an opening or closing prayer with no mystery: the image
                // fades out. Otherwise the new image is faded in after a fade-out.
                if (MysteryIndex < 0) MysteryImage.FadeTo(0, 400);
                else Device.BeginInvokeOnMainThread(async () => {
                    await MysteryImage.FadeTo(0, 200);
                    MysteryImage.Source = Mysteries[MysteryIndex].ImagePath;

                    // Waits until the new source has finished loading, polling every 25 ms, so the
                    // image does not fade in empty.
                    while (MysteryImage.IsLoading) {
                        await Task.Delay(25);
                    }

                    // The image only reaches 30% opacity, under the white gradient overlay.
                    await MysteryImage.FadeTo(0.3, 400);
                });
            }
        }

        List<RosaryPrayer> Prayers { get; set; }
        ScrollBarDisabledScrollView BeadsScrollView { get; set; }

        RosaryHelpers.Mystery[] Mysteries { get; set; }

        RosaryHomePage.RosaryOption ThisRosaryOption { get; set; }

        /// <summary>
        /// 1 top connector, 5 decades of 10 Hail Mary beads plus one closing bead each (55), and 6
        /// closing beads (Our Father, three Hail Marys, Our Father, cross): 62.
        /// </summary>
        public const int TotalBeads = 62;
        /// <summary>
        /// 2 opening prayers, 5 decades of 14 entries (70), and 6 closing entries: 78.
        /// </summary>
        public const int TotalPrayers = 78;

        /// <summary>
        /// The last entry, the Apostles' Creed; an index pushed past 77 falls back here.
        /// </summary>
        public const int StartingPrayerIndex = 77;

        /// <summary>
        /// A mystery announcement ends each 14-entry decade block, so its index is 2 + 14·d + 13
        /// for block d counted from the top of the list: block 0 gives 15, block 4 gives 71.
        /// </summary>
        public const int Mystery1Index = 71;
        public const int Mystery2Index = 57;
        public const int Mystery3Index = 43;
        public const int Mystery4Index = 29;
        public const int Mystery5Index = 15;

        /// <summary>
        /// A drag must exceed 50 points to count as a step; the running preview also caps the
        /// prayer's slide at this distance.
        /// </summary>
        const double ScrollTolerance = 50;
        const double PrayerAnimTravel = 50;
        const double BeadSpacing = 20;
        /// <summary>
        /// Scales the finger distance into prayer-text travel; UpdateRosaryPosition also reuses it
        /// as the zoom scale for cross and ellipse beads.
        /// </summary>
        const double PrayerScrollFactor = 1.2;
        const double BeadScrollFactor = 0.1;
        /// <summary>
        /// Empty space above and below the beads, so the first and last bead can still be scrolled
        /// to the middle of the view.
        /// </summary>
        const double BeadScrollPadding = 1000;
        /// <summary>
        /// Scroll position that centres the current bead, computed in UpdateRosaryPosition; the pan
        /// handler scrolls relative to it.
        /// </summary>
        double BeadOffset { get; set; } = 0;

        const double VibrateShort = 15;
        const double VibrateMedium = 50;
        const double VibrateLong = 125;
        /// <summary>
        /// Loaded from preferences in Init, toggled by the toolbar item and saved in
        /// OnDisappearing.
        /// </summary>
        bool BeadVibrateEnabled { get; set; }
        /// <summary>
        /// Makes Vibrate fire at most once while it is set, when it is called with
        /// checkVibrationSent; the end of every pan clears it.
        /// </summary>
        bool BeadVibrateSent { get; set; }

        #endregion

        /// <summary>
        /// Builds the prayers top-down, from the opening prayers through decades 5 to 1 to the
        /// closing prayers and creed. Praying starts at the creed (index 77) and moves toward index
        /// 0.
        /// </summary>
        public void Init()
        {
            #region Prayer Setup

            // Both opening prayers carry mystery index 4, so they show the same image as the first
            // decade block.
            Prayers = new List<RosaryPrayer>() {
                new RosaryPrayer("RosaryPrayerTitle", 4),
                new RosaryPrayer("HailHolyQueenTitle", 4)
            };

            PrayerLayout = new RosaryHelpers.PrayerStackLayout();

            // Bead 0 is a connector at the top. The loop below appends beads in the same top-down
            // order as the prayers.
            BeadStack = new StackLayout() {
                Spacing = BeadSpacing,
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                    RosaryHelpers.NewConnectorBead
                }
            };

            // 5 decades
            for (var i = 5; i > 0; i--)
            {
                // The loop runs i = 5 down to 1, so Mysteries[4] is listed first and Mysteries[0]
                // last, next to the closing prayers.
                var mysteryIndex = i - 1;
                Prayers.Add(new RosaryPrayer("OhMyJesusTitle", mysteryIndex));
                Prayers.Add(new RosaryPrayer("GloryBeTitle", mysteryIndex));

                for (var j = 1; j <= 10; j++)
                {
                    BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
                    Prayers.Add(new RosaryPrayer("HailMaryTitle", mysteryIndex));
                }

                Prayers.Add(new RosaryPrayer("OurFatherTitle", mysteryIndex));
                // The mystery announcement uses the mystery's own title as its key and is marked
                // IsMystery, which drives bead mapping and the long vibration.
                Prayers.Add(new RosaryPrayer(Mysteries[mysteryIndex].Title, mysteryIndex, true));

                // The final decade ends on a connector bead (55) instead of an Our Father bead,
                // which is why the bead mapping below has special cases at 54 and 56.
                if (i == 1)
                {
                    BeadStack.Children.Add(RosaryHelpers.NewConnectorBead);
                }
                else
                {
                    BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
                }
            }

            // End wrap around
            BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
            // The closing prayers use mystery -1, which fades the background image out.
            Prayers.Add(new RosaryPrayer("GloryBeTitle", -1));
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            Prayers.Add(new RosaryPrayer("HailMaryTitle", -1));
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            Prayers.Add(new RosaryPrayer("HailMaryTitle", -1));
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            Prayers.Add(new RosaryPrayer("HailMaryTitle", -1));
            BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
            Prayers.Add(new RosaryPrayer("OurFatherTitle", -1));

            BeadStack.Children.Add(RosaryHelpers.NewCrossBead);
            Prayers.Add(new RosaryPrayer("ApostlesCreedTitle", -1));

            // Walks the prayers in list order and assigns bead indices. beadCount is the bead
            // reached so far, and only Glory Be and Hail Mary entries advance it. "Next" is the
            // bead above (the lower index) and "prev" the bead below.
            var beadCount = 0;

            foreach (var prayer in Prayers)
            {
                // Compares translated titles with i18n's title properties, so classification
                // depends on the RosaryPrayer constructor's translation matching those properties.
                if (prayer.Title == i18n.RosaryPrayerTitle || prayer.Title == i18n.HailHolyQueenTitle)
                {
                    prayer.SetBeads(0, 0, 0);
                    continue;
                }

                // The creed sits on the cross (61), with the closing Our Father bead (60) above
                // it.
                if (prayer.Title == i18n.ApostlesCreedTitle)
                {
                    prayer.SetBeads(61, 60, 61);
                    continue;
                }

                // Decade Start
                if (prayer.Title == i18n.OhMyJesusTitle || prayer.IsMystery)
                {
                    // Decade openings and mystery announcements stay on the bead reached so far.
                    // For example, the second block's Oh My Jesus lands on 11, the previous
                    // decade's Our Father bead.
                    prayer.SetBeads(beadCount, beadCount, beadCount);
                    continue;
                }

                // Center Bead
                if (prayer.Title == i18n.GloryBeTitle)
                {
                    // Glory Be then steps down into the decade's first Hail Mary. For the first
                    // block, SetBeads(0, 0, 1) is followed by beadCount = 1.
                    prayer.SetBeads(beadCount, beadCount, beadCount + 1);

                    beadCount++;
                    continue;
                }

                // Ave
                if (prayer.Title == i18n.HailMaryTitle)
                {
                    // Calculate bead index for hitting the ellipse
                    var ellipseOffset = beadCount == 54 ? 2 : 1;

                    // The Hail Mary at bead 54 jumps over connector 55: SetBeads(54, 53, 56), and
                    // beadCount becomes 56. Any other bead steps by one, for example SetBeads(1,
                    // 0, 2) followed by beadCount 2.
                    prayer.SetBeads(beadCount, beadCount - 1, beadCount + ellipseOffset);

                    beadCount += ellipseOffset;
                    continue;
                }

                // Our Father
                if (prayer.Title == i18n.OurFatherTitle)
                {
                    // Calculate bead index for hitting the ellipse
                    var nextBeadIndex = beadCount - 1;
                    // An Our Father stays on its own bead, with previous equal to itself, except
                    // at 60, whose previous is the cross (61). At 56 the next bead skips connector
                    // 55 to reach Hail Mary 54, giving SetBeads(56, 54, 56).
                    var prevBeadIndex = beadCount;

                    if (beadCount == 60)
                    {
                        prevBeadIndex = beadCount + 1;
                    }
                    else if (beadCount == 56)
                    {
                        nextBeadIndex = beadCount - 2;
                    }

                    prayer.SetBeads(beadCount, nextBeadIndex, prevBeadIndex);
                    continue;
                }
            }

            #endregion

            #region Ui

            // A 3-point gray line runs down the centre behind the bead column and spans its full
            // height.
            var rosaryLayout = new AbsoluteLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    { new BoxView { BackgroundColor = Color.Gray }, new Rectangle(0.5, 0, 3, 1),
                        AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional },

                    { BeadStack, new Rectangle(0.5, 0, 1, 1),
                        AbsoluteLayoutFlags.All },
                }
            };

            // Prayer text fills the left column, and the auto-width right column holds the bead
            // scroller padded by BeadScrollPadding on both ends.
            var rosaryGridLayout = new Grid {
                RowDefinitions = {
                    new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Auto)
                    }
                    },
                Children = {
                    { PrayerLayout, 0, 0 },
                    { (BeadsScrollView = new ScrollBarDisabledScrollView {
                        Content = new StackLayout {
                            Children = {
                                new BoxView { HeightRequest = BeadScrollPadding },
                                rosaryLayout,
                                new BoxView { HeightRequest = BeadScrollPadding },
                            }
                        },
                        VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Never
                    }), 1, 0 }
                }
            };

            // Topmost child of parentLayout, covering the whole page. It receives the pans, and
            // the bead scroll is driven only in code.
            var scrollOverlay = new BoxView {
                BackgroundColor = Color.Transparent
            };

            var panGestureRecognizer = new PanGestureRecognizer();

            // While running, it previews the move; on completion or cancel, it commits or rejects
            // the step from the stored ScrollOffset.
            panGestureRecognizer.PanUpdated += (sender, e) => {
                if (e.StatusType == GestureStatus.Completed || e.StatusType == GestureStatus.Canceled)
                {
                    // Saved before the change so the vibration and UpdateRosaryPosition can tell
                    // whether the prayer moved.
                    LastPrayerIndex = PrayerIndex;

                    // Dragging up more than 50 points moves to the higher index, and dragging down
                    // more than 50 to the lower one. Anything shorter snaps back to the same
                    // prayer.
                    if (ScrollOffset < -ScrollTolerance)
                    {
                        PrayerIndex++;
                    }
                    else if (ScrollOffset > ScrollTolerance)
                    {
                        PrayerIndex--;
                    }

                    // Check values are within bounds
                    if (PrayerIndex < 0) PrayerIndex = 0;
                    // Moving up from the creed at 77 gives 78, which falls back to 77, so the
                    // creed stays put.
                    if (PrayerIndex >= TotalPrayers)
                        PrayerIndex = StartingPrayerIndex;

                    // Set the current prayer info
                    CurrentPrayer = Prayers[PrayerIndex];

                    // Animate back to center
                    PrayerLayout.AbortAnimation("TranslateTo");
                    // Any running preview animation is stopped before the text snaps back to
                    // position 0 and fades in.
                    PrayerLayout.AbortAnimation("FadeTo");
                    PrayerLayout.TranslateTo(0, 0, 1);
                    PrayerLayout.FadeTo(1, 250);

                    if (LastPrayerIndex != PrayerIndex)
                    {
                        // Decade boundaries (Glory Be, Oh My Jesus, Our Father, mystery) get the
                        // long pulse and Hail Marys get the medium one.
                        var longStrike =
                            CurrentPrayer.Title == i18n.GloryBeTitle
                            || CurrentPrayer.Title == i18n.OhMyJesusTitle
                            || CurrentPrayer.Title == i18n.OurFatherTitle
                            || CurrentPrayer.IsMystery;
                        Vibrate(longStrike ? VibrateLong : VibrateMedium);
                    }

                    // Reset
                    BeadVibrateSent = false;

                    // Recenters the beads on the new CurrentPrayer and resets its scale and
                    // colour, including after a rejected step.
                    UpdateRosaryPosition();

                    ScrollOffset = 0;

                    return;
                }

                // For example, TotalY 30 gives yValue 36 and opacity 1 − 36/50 = 0.28. TotalY 45
                // gives 54, capped to 50, so the text is fully faded.
                var yValue = e.TotalY * PrayerScrollFactor;
                if (yValue > ScrollTolerance)
                {
                    yValue = PrayerAnimTravel;
                }
                else if (yValue < -ScrollTolerance)
                {
                    yValue = -PrayerAnimTravel;
                }

                PrayerLayout.TranslateTo(0, yValue, 1);
                PrayerLayout.FadeTo(1 - Math.Abs(yValue / PrayerAnimTravel), 1);

                // Move the bead view if we've reached the top or bottom
                var beadChangeOffset = 0.0;

                // Every BeadStack child is cast to Label here and in UpdateRosaryPosition, so all
                // beads must be Labels.
                var prevBeadText = (Label) BeadStack.Children[CurrentPrayer.PrevBeadIndex];
                var nextBeadText = (Label) BeadStack.Children[CurrentPrayer.NextBeadIndex];
                var beadText = (Label) BeadStack.Children[CurrentPrayer.BeadIndex];

                // Dragging down previews the next (upper) bead and dragging up the previous
                // (lower) one. No preview happens when that neighbour is the current bead, as on
                // decade openings.
                if (e.TotalY > 0 && CurrentPrayer.NextBeadIndex != CurrentPrayer.BeadIndex)
                {
                    beadChangeOffset = nextBeadText.Height + BeadSpacing;
                }
                else if (e.TotalY < 0  && CurrentPrayer.PrevBeadIndex != CurrentPrayer.BeadIndex)
                {
                    beadChangeOffset = prevBeadText.Height + BeadSpacing;
                }

                if (beadChangeOffset > 0)
                {
                    // Limit the slide change
                    var newYValue = e.TotalY;
                    if (newYValue > beadChangeOffset)
                    {
                        // On iOS, dragging beyond the neighbour adds a small overshoot. For
                        // example, a bead height of 30 gives an offset of 50, and TotalY 80 gives
                        // 50 + (80 − 50)·0.1 = 53.
                        newYValue = beadChangeOffset + ((Device.RuntimePlatform == Device.iOS) ? (newYValue - PrayerAnimTravel) * BeadScrollFactor : 0);
                    }
                    else if (newYValue < -beadChangeOffset)
                    {
                        newYValue = -beadChangeOffset - ((Device.RuntimePlatform == Device.iOS) ? (newYValue + PrayerAnimTravel) * BeadScrollFactor : 0);
                    }

                    // Scrolls relative to the centred BeadOffset, moving the beads with the finger
                    // and without animation.
                    BeadsScrollView.ScrollToAsync(0, BeadOffset - newYValue, false);
                }

                // Stored for the completion branch, which decides the step from it.
                ScrollOffset = e.TotalY;
            };

            scrollOverlay.GestureRecognizers.Add(panGestureRecognizer);

            // Layers from back to front: mystery image, white gradient, prayer and bead grid, and
            // the pan overlay.
            var parentLayout = new AbsoluteLayout {
                Children = {
                    { (MysteryImage = new CachedImage {
                        Opacity = 0,
                        Aspect = Aspect.AspectFill,
                    }), new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All },

                    { new Image {
                        Source = "gradient_vert_2048_wht",
                        Aspect = Aspect.Fill,
                        Opacity = 0.7,
                    }, new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All },

                    { rosaryGridLayout, new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All },

                    { scrollOverlay, new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All }
                }
            };

            // The embed HTML comes from App.State.Globals. The web view is shown only for the
            // "live" option.
            var liveWebView = new AllowsInlineWebView {
                Source = new HtmlWebViewSource { Html = App.State.Globals.LiveRosaryEmbed }
            };

            // In the "live" option, a 150-point web view sits above the rosary layout.
            if (ThisRosaryOption.Id == "live") {
                Content = new Grid {
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(150, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                    },
                    Children = {
                        { liveWebView, 0, 0 },
                        { parentLayout, 0, 1 }
                    }
                };
            }
            else {
                Content = parentLayout;
            }
            #endregion
            #region Global

            // Bead heights and the scroll view height feed BeadOffset, so a size change recenters
            // the current bead.
            DeviceSizeChanged += (sender, e) => {
                UpdateRosaryPosition();
            };

            // -1 cannot equal a real mystery index, so the next assignment always loads the image.
            // A prayer with mystery -1 leaves the image at opacity 0.
            MysteryIndex = -1;
            CurrentPrayer = Prayers[PrayerIndex];
            // Vibration defaults to on when the user has no stored rosary preference.
            BeadVibrateEnabled = App.State.AuthUser.Preferences?.Rosary?.VibrateEnabled ?? true;

            // The vibration toggle appears only on phones. Switching it on gives a short
            // confirming buzz.
            if (Device.Idiom == TargetIdiom.Phone) {
                var toggleBeadVibrateItem = new ToolbarItem {
                    IconImageSource = BeadVibrateEnabled ? "ic_action_phone_vibrate" : "ic_action_phone"
                };

                toggleBeadVibrateItem.Clicked += (sender, e) => {
                    BeadVibrateEnabled = !BeadVibrateEnabled;

                    if (BeadVibrateEnabled)
                    {
                        Vibration.Vibrate(VibrateShort);
                    }

                    toggleBeadVibrateItem.IconImageSource = BeadVibrateEnabled ? "ic_action_phone_vibrate" : "ic_action_phone";
                };

                ToolbarItems.Add(toggleBeadVibrateItem);
            }

            // iOS positions the beads once here without animation; Android does it in OnAppearing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                UpdateRosaryPosition(false);
            }

            #endregion
        }

        #region Vibrating

        /// <summary>
        /// Does nothing while vibration is disabled. With checkVibrationSent, it fires only while
        /// BeadVibrateSent is clear and then sets it.
        /// </summary>
        void Vibrate(double duration, bool checkVibrationSent = false)
        {
            if (!BeadVibrateEnabled)
            {
                return;
            }

            if (checkVibrationSent)
            {
                if (!BeadVibrateSent)
                {
                    PerformHaptics(duration);
                }

                BeadVibrateSent = true;
            }
            else
            {
                PerformHaptics(duration);
            }
        }

        /// <summary>
        /// Android vibrates for the given number of milliseconds. iOS ignores the length and uses
        /// heavy impacts from the injected IHapticFeedback service.
        /// </summary>
        async void PerformHaptics(double duration)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Vibration.Vibrate(duration);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                var generator = DependencyService.Get<Injections.IHapticFeedback>(DependencyFetchTarget.GlobalInstance);

                // VibrateLong becomes a double heavy tap: 150 ms wait, impact, 100 ms wait,
                // impact. Any other duration becomes a single impact.
                if (duration.IsApproximatelyEqualTo(VibrateLong))
                {
                    await Task.Delay(150);
                    generator.Impact(Injections.HapticImpactType.Heavy);
                    await Task.Delay(100);
                    generator.Impact(Injections.HapticImpactType.Heavy);
                }
                else
                {
                    generator.Impact(Injections.HapticImpactType.Heavy);
                }
            }
        }

        #endregion

        #region Page lifecycle

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // There's a small timing issue between animations, so we need to wait for the
            // bead scroll stuff to catch up
            // Also fixes an issue with weird scroll on return
            // But only on Android (different XF layout rendering?)
            if (Device.RuntimePlatform == Device.Android)
            {
                UpdateRosaryPosition(false);
            }

            ShowInstructions();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Saves the vibration setting, the current prayer index and the mystery set's integer
            // value on the user's preferences.
            App.State.AuthUser.Preferences.Rosary.VibrateEnabled = BeadVibrateEnabled;
            App.State.AuthUser.Preferences.Rosary.LastPrayer = PrayerIndex;
            App.State.AuthUser.Preferences.Rosary.LastMystery = (int) ThisMysterySet;
        }

        /// <summary>
        /// Shows the getting-started alert until the user has dismissed it once. The flag is set
        /// only after the alert closes.
        /// </summary>
        async void ShowInstructions()
        {
            if (!App.State.AuthUser.Preferences.Rosary.SeenInstructions)
            {
                await DisplayAlert(i18n.RosaryGetStartedTitle, i18n.RosaryGetStarted, i18n.Ok);
                App.State.AuthUser.Preferences.Rosary.SeenInstructions = true;
            }
        }

        #endregion

        /// <summary>
        /// Computes the scroll position that centres the current bead, updates the prayer text,
        /// then enlarges and highlights the current bead and resets all the others.
        /// </summary>
        void UpdateRosaryPosition(bool animate = true)
        {
            var currentBead = (Label) BeadStack.Children[CurrentPrayer.BeadIndex];

            // Do this here because animations are wonky
            BeadOffset = BeadScrollPadding;

            // Get all the beads before the current bead and add up their height
            for (var i = 0; i < CurrentPrayer.BeadIndex; i++)
            {
                // BeadOffset is the padding plus each earlier bead's height and spacing, minus
                // half the view height less half the current bead's slot. For example, bead 2 with
                // 30-point beads in a 600-point view gives 1000 + 2·50 − (300 − 25) = 825.
                BeadOffset += BeadStack.Children[i].Height + BeadSpacing;
            }

            // Offset the half height of the scroll view
            BeadOffset -= BeadsScrollView.Height / 2 - (currentBead.Height + BeadSpacing) / 2;

            // Slide in new prayer
            PrayerLayout.Title = CurrentPrayer.Title;
            PrayerLayout.Prayer = CurrentPrayer.Prayer;

            // Scroll the beads
            if (Device.RuntimePlatform == Device.iOS || !animate)
            {
                // The scroll is applied only on iOS or when not animating. An animated call on
                // other platforms leaves the scroll where the pan moved it.
                BeadsScrollView.ScrollToAsync(0, BeadOffset, animate);
            }

            // Zoom in the current bead
            var targetScale = currentBead.Text == ObvodorFont.Cross
                || currentBead.Text == ObvodorFont.Ellipse //Bead
                ? PrayerScrollFactor
                : 1.5;

            if (animate)
            {
                currentBead.ScaleTo(targetScale, 250);
            }
            else
            {
                currentBead.Scale = targetScale;
            }

            // The highlight colour is applied only after a real change of prayer, so a rejected
            // swipe does not re-highlight.
            if (PrayerIndex != LastPrayerIndex)
            {
                if (animate)
                {
                    currentBead.ColorTo(Color.Black, HighlightedBeadColor, c => currentBead.TextColor = c, 250);
                }
                else
                {
                    currentBead.TextColor = HighlightedBeadColor;
                }
            }

            // Every other bead returns to scale 1, and any bead still in the highlight colour
            // fades back to black.
            foreach (Label bead in BeadStack.Children)
            {
                if (bead == currentBead) continue;

                if (bead.Scale > 1)
                {
                    bead.ScaleTo(1, 250);
                }

                if (bead.TextColor == HighlightedBeadColor)
                {
                    bead.ColorTo(HighlightedBeadColor, Color.Black, c => bead.TextColor = c, 250);
                }
            }
        }
    }

    /// <summary>
    /// One entry in the prayer list: translated title and text, its mystery, and the bead it sits
    /// on plus the beads previewed when dragging toward the neighbouring prayers.
    /// </summary>
    public class RosaryPrayer
    {
        public string Title { get; private set; }
        public string Prayer { get; private set; }
        public int MysteryIndex { get; private set; }
        public int BeadIndex { get; private set; }
        public int NextBeadIndex { get; private set; }
        public int PrevBeadIndex { get; private set; }
        public bool IsMystery { get; private set; }

        public RosaryPrayer(
            string titleKey,
            int mysteryIndex = -1,
            bool isMystery = false,
            int beadIndex = 0,
            int nextBeadIndex = 0,
            int prevBeadIndex = 0
        ) {
            // Title is the translated key itself, so Init's comparisons are against translated
            // text.
            Title = i18n.Translate(titleKey);
            // The prayer body uses the key without "Title", for example "HailMaryTitle" becomes
            // "HailMary". A key without "Title" gets empty text.
            Prayer = titleKey.Contains("Title") ? i18n.Translate(titleKey.Replace("Title", "")) : "";

            MysteryIndex = mysteryIndex;
            IsMystery = isMystery;

            SetBeads(beadIndex, nextBeadIndex, prevBeadIndex);
        }

        /// <summary>
        /// Stores bead indices and clamps negatives to 0.
        /// </summary>
        public void SetBeads(int beadIndex, int nextBeadIndex, int prevBeadIndex)
        {
            // When only a positive bead is given and both neighbours are 0, the neighbours default
            // to the beads directly above and below: 5 gives next 4 and prev 6.
            if (beadIndex > 0 && nextBeadIndex == 0 && prevBeadIndex == 0)
            {
                nextBeadIndex = beadIndex - 1;
                prevBeadIndex = beadIndex + 1;
            }

            BeadIndex = Math.Max(beadIndex, 0);
            NextBeadIndex = Math.Max(nextBeadIndex, 0);
            PrevBeadIndex = Math.Max(prevBeadIndex, 0);
        }
    }
}
