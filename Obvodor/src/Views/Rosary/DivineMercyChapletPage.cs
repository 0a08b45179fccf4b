/*
 * Shows the Divine Mercy Chaplet as a column of bead labels beside the current prayer text, and
 * steps through it with one vertical pan gesture. While a drag is in progress, the prayer text
 * slides and fades, and the bead column follows the finger for up to one bead. On release, a drag
 * past the tolerance moves PrayerIndex by one and picks that entry of Prayers as CurrentPrayer. It
 * then fires haptics and calls UpdateRosaryPosition, which recenters, enlarges and highlights the
 * matching bead. BeadOffset, set by UpdateRosaryPosition, is the baseline the drag code scrolls
 * from, so the two must agree on bead heights and spacing. Init must build Prayers, BeadStack and
 * BeadsScrollView before anything else runs; the vibration preference is read there and written
 * back when the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Xamarin.Essentials;

using Obvodor.Views.Components;
using Obvodor.Injections;
using Obvodor.Models;
using Obvodor.Resources;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Views.CustomRenderers;

namespace Obvodor.Views.Rosary
{
    /// <summary>
    /// Built entirely in code: the constructor calls Init, and every member that reads Prayers,
    /// BeadStack or BeadsScrollView depends on Init having run first.
    /// </summary>
    public class DivineMercyChapletPage : ObvodorPage
    {
        protected override string AppActivity { get { return "dmc"; } }
        /// <summary>
        /// Marks the current bead; UpdateRosaryPosition also compares TextColor against this value
        /// to find beads still highlighted, so it must be the only color used for that purpose.
        /// </summary>
        readonly Color HighlightedBeadColor = Color.FromHex("E1BF48");

        protected override PrayResource CurrentResource
        {
            get
            {
                // A new resource object is created on every read, so callers never share one
                // instance.
                return new PrayResource.DivineMercyChaplet();
            }
        }

        /// <summary>
        /// Must match the number of children Init adds to BeadStack (1 + 5 × 11 + 6 = 62); the
        /// release handler also uses it as the upper bound for PrayerIndex.
        /// </summary>
        public const int TotalBeads = 62;
        public const int TotalPrayers = 62;
        /// <summary>
        /// Index of the last entry in Prayers (61), the sign of the cross; the page starts there,
        /// and an index pushed past the end snaps back to it.
        /// </summary>
        public const int StartingPrayerIndex = (TotalPrayers - 1);
       
        /// <summary>
        /// Minimum vertical drag that counts as a step to another prayer on release; shorter drags
        /// just spring back.
        /// </summary>
        const double ScrollTolerance = 50;
        const double PrayerAnimTravel = 50; // How far the text travels horizontally when transitioning.
        const double BeadSpacing = 20;
        const double PrayerScrollFactor = 1.2; // How far the prayer text scales up when title/cross is in view.
        const double BeadScrollFactor = 0.1; // How much the beads scroll when bead is in view and scrolling.
        /// <summary>
        /// Empty height placed above and below the beads so the first and last bead can still be
        /// scrolled to the middle; every BeadOffset calculation starts from this value.
        /// </summary>
        const double BeadScrollPadding = 1000;
        
        const double VibrateShort = 20;
        const double VibrateMedium = 50;
        const double VibrateLong = 150;

        /// <summary>
        /// TotalY of the latest pan update; the release branch reads it to pick a direction, then
        /// resets it to zero.
        /// </summary>
        double ScrollOffset { get; set; }
        int PrayerIndex { get; set; }
        /// <summary>
        /// Index before the latest release; UpdateRosaryPosition recolors the new bead only when
        /// this differs from PrayerIndex.
        /// </summary>
        int LastPrayerIndex { get; set; }
        StackLayout BeadStack { get; set; }
        CachedImage MysteryImage { get; set; }
        RosaryHelpers.PrayerStackLayout PrayerLayout { get; set; }

        RosaryPrayer currentPrayer;
        RosaryPrayer CurrentPrayer
        {
            get { return currentPrayer; }
            set
            {
                currentPrayer = value;
            }
        }

        List<RosaryPrayer> Prayers { get; set; }
        ScrollBarDisabledScrollView BeadsScrollView { get; set; }
        /// <summary>
        /// Scroll position that centers the current bead, computed by UpdateRosaryPosition; drag
        /// updates scroll relative to it.
        /// </summary>
        double BeadOffset { get; set; }

        bool BeadVibrateEnabled { get; set; }
        /// <summary>
        /// Set once a vibration requested with checkVibrationSent has fired, and cleared on every
        /// pan release so the next one can fire again.
        /// </summary>
        bool BeadVibrateSent { get; set; }

        public DivineMercyChapletPage() : base(false)
        {
            Title = i18n.DivineMercyChaplet;
            ShowHereView = true;
            // Must be set before Init, which reads Prayers[PrayerIndex] to choose the first
            // prayer.
            PrayerIndex = StartingPrayerIndex;
            // Tracked once per page construction, not once per prayer step.
            Analytics.TrackEvent("dmc_prayed", null);
            Init();
        }

        public void Init()
        {
            // List position is the PrayerIndex: entry 0 is the closing prayer and entry 61 is the
            // sign of the cross. The page starts at the last entry, and each downward drag walks
            // the list back toward 0.
            Prayers = new List<RosaryPrayer>()
            {
                { new RosaryPrayer(nameof(i18n.DivineMercyClosingPrayerTitle), 4, false, 0, 0, 0) },
                { new RosaryPrayer(nameof(i18n.HolyGodPrayerTitle), 4, false, 0, 0, 1) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 1, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 2, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 3, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 4, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 5, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 6, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 7, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 8, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 9, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 4, false, 10, 0, 0) },
                { new RosaryPrayer(nameof(i18n.EternalFatherPrayerTitle), 4, false, 11, 0, 0) },
                
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 12, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 13, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 14, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 15, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 16, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 17, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 18, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 19, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 20, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 3, false, 21, 0, 0) },
                { new RosaryPrayer(nameof(i18n.EternalFatherPrayerTitle), 3, false, 22, 0, 0) },

                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 23, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 24, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 25, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 26, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 27, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 28, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 29, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 30, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 31, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 2, false, 32, 0, 0) },
                { new RosaryPrayer(nameof(i18n.EternalFatherPrayerTitle), 2, false, 33, 0, 0) },

                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 34, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 35, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 36, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 37, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 38, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 39, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 40, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 41, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 42, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 1, false, 43, 0, 0) },
                { new RosaryPrayer(nameof(i18n.EternalFatherPrayerTitle), 1, false, 44, 0, 0) },


                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 45, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 46, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 47, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 48, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 49, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 50, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 51, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 52, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 53, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SorrowfulPassionPrayerTitle), 0, false, 54, 0, 0) },
                { new RosaryPrayer(nameof(i18n.EternalFatherPrayerTitle), 0, false, 55, 0, 0) },

                { new RosaryPrayer(nameof(i18n.ApostlesCreedTitle), -1, false, 57, 55, 58) },
                { new RosaryPrayer(nameof(i18n.HailMaryTitle), -1, false, 58, 0, 0) },
                { new RosaryPrayer(nameof(i18n.OurFatherTitle), -1, false, 59, 0, 0) },
                { new RosaryPrayer(nameof(i18n.DivineMercyOpeningPrayersTitle), -1, false, 60, 0, 0) },
                { new RosaryPrayer(nameof(i18n.SignOfTheCross), -1, false, StartingPrayerIndex, 60, StartingPrayerIndex) },
            };

            PrayerLayout = new RosaryHelpers.PrayerStackLayout();
            // Children stack top to bottom, so child 0 is the top bead and the cross, added last,
            // sits at the bottom.
            BeadStack = new StackLayout { Spacing = BeadSpacing, HorizontalOptions = LayoutOptions.Center }; ;
            BeadStack.Children.Add(RosaryHelpers.NewConnectorBead);

            // Five groups of ten Hail Mary beads, each closed by an Our Father bead except the
            // last group (d == 1), which ends with a connector; together with the opening
            // connector this fills children 0 to 55.
            for (var d = 5; d > 0; d--)
            {
                for (var i = 1; i <= 10; i++)
                {
                    BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
                }

                if (d == 1)
                {
                    BeadStack.Children.Add(RosaryHelpers.NewConnectorBead);
                }
                else
                {
                    BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
                }
            }

            // Children 56 to 61 end with the cross at index 61, which brings the total to
            // TotalBeads.
            BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            BeadStack.Children.Add(RosaryHelpers.NewHailMaryBead);
            BeadStack.Children.Add(RosaryHelpers.NewOurFatherBead);
            BeadStack.Children.Add(RosaryHelpers.NewCrossBead);

            var BeadLine = new BoxView { BackgroundColor = Color.Gray };
            var RosaryLayout = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            // A 3-unit-wide gray line, centered horizontally and spanning the full height; it is
            // added before the beads, so it is drawn beneath them.
            RosaryLayout.Children.Add(BeadLine, new Rectangle(0.5, 0.0, 3, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            RosaryLayout.Children.Add(BeadStack, new Rectangle(0.5, 0, 1, 1), AbsoluteLayoutFlags.All);

            // The BeadScrollPadding spacers sit on both sides of the beads, which is why
            // BeadOffset begins at BeadScrollPadding.
            var RosaryStackLayout = new StackLayout
            {
                Children =
                {
                    new BoxView { HeightRequest = BeadScrollPadding },
                    RosaryLayout,
                    new BoxView { HeightRequest = BeadScrollPadding }
                }
            };

            // Scroll bars stay hidden; the position is set only from code through ScrollToAsync.
            BeadsScrollView = new ScrollBarDisabledScrollView
            {
                Content = RosaryStackLayout,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };

            // Transparent layer laid over the whole page; it receives the pan that drives both the
            // prayer text and the bead scrolling.
            var dragScreen = new BoxView { BackgroundColor = Color.Transparent };

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += (sender, e) => {

                // Release branch: choose the step, clamp it, settle the text, then recenter the
                // beads.
                if (e.StatusType == GestureStatus.Completed || e.StatusType == GestureStatus.Canceled)
                {
                    LastPrayerIndex = PrayerIndex;

                    // A drag up past the tolerance (negative TotalY) moves forward in the list and
                    // a drag down moves back. For example, a release at TotalY = -70 goes from 30
                    // to 31, while one at -40 stays put.
                    if (ScrollOffset < -ScrollTolerance)
                    {
                        PrayerIndex += 1;
                    } else if (ScrollOffset > ScrollTolerance)
                    {
                        PrayerIndex -= 1;
                    }
                    
                    // Clamps at 0 at the bottom of the list; at the top, an index of 62 is set
                    // back to 61.
                    if (PrayerIndex < 0) PrayerIndex = 0;
                    if (PrayerIndex >= TotalBeads) PrayerIndex = StartingPrayerIndex;
                    
                    CurrentPrayer = Prayers[PrayerIndex];
                    // Stops the slide and fade animations started by the drag updates, then snaps
                    // the text back to its rest position and fades it in over 250 ms.
                    PrayerLayout.AbortAnimation("TranslateTo");
                    PrayerLayout.AbortAnimation("FadeTo");
                    PrayerLayout.TranslateTo(0, 0, 1, null);
                    PrayerLayout.FadeTo(1, 250);
                    
                    // Haptics fire only when the index actually changed, so a clamped or too-short
                    // release is silent.
                    if (LastPrayerIndex != PrayerIndex)
                    {
                        // Title holds the localized text, so the check compares it with i18n
                        // values; these prayers get the long pattern and all others the medium
                        // one.
                        var transitionLong = CurrentPrayer.Title == i18n.SignOfTheCross ||
                                             CurrentPrayer.Title == i18n.HolyGodPrayerTitle ||
                                             CurrentPrayer.Title == i18n.DivineMercyOpeningPrayersTitle ||
                                             CurrentPrayer.Title == i18n.DivineMercyClosingPrayerTitle ||
                                             CurrentPrayer.Title == i18n.EternalFatherPrayerTitle;
                        
                        Vibrate(transitionLong ? VibrateLong : VibrateMedium);
                    }

                    // Resets the once-per-release vibration flag, recenters and highlights the new
                    // bead, then clears the drag distance for the next gesture.
                    BeadVibrateSent = false;
                    UpdateRosaryPosition();
                    ScrollOffset = 0;
                }
                else
                {
                    // Drag branch: the text moves 1.2 times the finger distance, capped at
                    // ±PrayerAnimTravel, and fades in step. For example, TotalY = 25 gives 30
                    // units of travel and opacity 1 - 30/50 = 0.4; any TotalY above about 41.7
                    // hits the cap and opacity 0.
                    var scrollFactor = e.TotalY * PrayerScrollFactor;
                    
                    if (scrollFactor > PrayerAnimTravel)
                    {
                        scrollFactor = PrayerAnimTravel;
                    }
                    else if (scrollFactor < -PrayerAnimTravel)
                    {
                        scrollFactor = -PrayerAnimTravel;
                    }

                    PrayerLayout.TranslateTo(0, scrollFactor, 1);
                    PrayerLayout.FadeTo(1 - Math.Abs(scrollFactor / PrayerAnimTravel), 1);

                    var offsetDistance = 0.0;
                    // Each lookup casts to Label, so these bead indexes of CurrentPrayer must fall
                    // inside BeadStack and point at Label children.
                    var prevBead = (Label)BeadStack.Children[CurrentPrayer.PrevBeadIndex];
                    var nextBead = (Label)BeadStack.Children[CurrentPrayer.NextBeadIndex];
                    var labelCurr = (Label)BeadStack.Children[CurrentPrayer.BeadIndex];

                    // Sets how far the bead column may follow the finger: one bead height plus
                    // spacing toward the neighbor in the drag direction. It stays zero when that
                    // neighbor index equals the current bead index, which keeps the column still.
                    if (e.TotalY > 0 && CurrentPrayer.NextBeadIndex != CurrentPrayer.BeadIndex)
                    {
                        offsetDistance = nextBead.Height + BeadSpacing;
                    } else if(e.TotalY < 0 && CurrentPrayer.PrevBeadIndex != CurrentPrayer.BeadIndex)
                    {
                        offsetDistance = prevBead.Height + BeadSpacing;
                    }
                    
                    if (offsetDistance > 0)
                    {
                        var scrollSpeed = e.TotalY;

                        // The column stops after one bead, except on iOS, where it keeps creeping
                        // by a tenth of the extra drag. For example, offsetDistance 50 and TotalY
                        // 80 give 50 + (80 - 50) × 0.1 = 53 on iOS, and 50 elsewhere.
                        if (scrollSpeed > offsetDistance)
                        {
                            scrollSpeed = offsetDistance + ((Device.RuntimePlatform == Device.iOS) ? ((scrollSpeed - PrayerAnimTravel) * BeadScrollFactor) : 0);
                        }
                        else if (scrollSpeed < -offsetDistance)
                        {
                            scrollSpeed = -offsetDistance - ((Device.RuntimePlatform == Device.iOS) ? ((scrollSpeed + PrayerAnimTravel) * BeadScrollFactor) : 0);
                        }

                        // Jumps without animation to a position relative to the centered
                        // BeadOffset; the task is not awaited, so the handler returns at once.
                        BeadsScrollView.ScrollToAsync(0, BeadOffset - scrollSpeed, false);

                    }
                    
                    // Kept so the release branch can decide the direction.
                    ScrollOffset = e.TotalY;
                }
            };

            dragScreen.GestureRecognizers.Add(pan);

            // The prayer text takes the remaining width in column 0; the bead scroll view sizes to
            // its content in column 1.
            var grid = new Grid();

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            grid.Children.Add(PrayerLayout, 0, 0);
            grid.Children.Add(BeadsScrollView, 1, 0);

            var content = new AbsoluteLayout();

            MysteryImage = new CachedImage
            {
                Opacity = 0.22,
                Aspect = Aspect.AspectFill,
                FadeAnimationEnabled = true,
                Source = "https://media.example/rosary/dmc.jpg"
            };
            
            // Layers in the order they are added: faded background image, half-opaque gradient,
            // the prayer and bead grid, then the drag overlay on top.
            content.Children.Add(MysteryImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            content.Children.Add(new CachedImage { Opacity = 0.5, Source = "gradient_vert_2048_wht", Aspect = Aspect.Fill }, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            content.Children.Add(grid, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            content.Children.Add(dragScreen, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            Content = content;
            
            // Recomputes the centering whenever the size changes, since BeadOffset depends on bead
            // heights and the scroll view height.
            DeviceSizeChanged += (sender, e) => UpdateRosaryPosition();
            // Starts on entry 61 while LastPrayerIndex is still 0, so the first
            // UpdateRosaryPosition call sees a change and highlights that bead.
            CurrentPrayer = Prayers[PrayerIndex];
            
            // Vibration defaults to on when the preferences or their rosary section are missing.
            BeadVibrateEnabled = App.State.AuthUser.Preferences?.Rosary?.VibrateEnabled ?? true;
            
            // The toggle is offered only on phones; on other devices the loaded preference stays
            // unchanged.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                var toggleBeadVibrateItem = new ToolbarItem
                {
                    IconImageSource = BeadVibrateEnabled ? "ic_action_phone_vibrate" : "ic_action_phone",
                };
            
                toggleBeadVibrateItem.Clicked += (sender, e) => {
                    BeadVibrateEnabled = !BeadVibrateEnabled;
                    if (BeadVibrateEnabled)
                    {
                        // A 20 ms buzz through Vibration directly, rather than through
                        // PerformHaptics, confirms that vibration was switched on.
                        Vibration.Vibrate(VibrateShort);
                    }
                    toggleBeadVibrateItem.IconImageSource = BeadVibrateEnabled ? "ic_action_phone_vibrate" : "ic_action_phone";
                };

                ToolbarItems.Add(toggleBeadVibrateItem);
            }

            // iOS positions the beads right after building them; Android does this in OnAppearing
            // instead.
            if (Device.RuntimePlatform == Device.iOS)
            {
                UpdateRosaryPosition(false);
            }
        }

        /// <summary>
        /// Does nothing while disabled. With checkVibrationSent, only the first call after
        /// BeadVibrateSent is cleared actually fires; the default call fires every time.
        /// </summary>
        void Vibrate(double duration, bool checkVibrationSent = false)
        {
            if (BeadVibrateEnabled == false)
            {
                return;
            }

            if (checkVibrationSent)
            {
                if (BeadVibrateSent == false)
                {
                    PerformHaptics(duration);
                }
                BeadVibrateSent = true;
            } else
            {
                PerformHaptics(duration);
            }
        }

        /// <summary>
        /// Android vibrates for the given milliseconds. iOS uses the IHapticFeedback service: after
        /// a 150 ms wait it gives two heavy impacts 100 ms apart for the long duration, and one
        /// heavy impact otherwise. Other platforms get nothing. Being async void, it does not make
        /// callers wait for the double pulse.
        /// </summary>
        async void PerformHaptics(double duration)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Vibration.Vibrate(duration);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                var generator = DependencyService.Get<IHapticFeedback>();

                // Compared approximately because duration is a double; only VibrateLong gets the
                // double pulse.
                if (duration.IsApproximatelyEqualTo(VibrateLong))
                {
                    await Task.Delay(150);
                    generator.Impact(HapticImpactType.Heavy);
                    await Task.Delay(100);
                    generator.Impact(HapticImpactType.Heavy);
                }
                else
                {
                    generator.Impact(HapticImpactType.Heavy);
                }
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // On Android the beads are positioned here, without animation, once the page is
            // appearing.
            if (Device.RuntimePlatform == Device.Android)
            {
                UpdateRosaryPosition(false);
            }

            ShowInstructions();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Persists the toggle so that the next page's Init reads it.
            App.State.AuthUser.Preferences.Rosary.VibrateEnabled = BeadVibrateEnabled;
        }

        async void ShowInstructions() {
            // The flag is set only after the alert is dismissed, so leaving the page before that
            // shows the alert again next time.
            if (!App.State.AuthUser.Preferences.Rosary.SeenInstructions) {
                await DisplayAlert(i18n.RosaryGetStartedTitle, i18n.RosaryGetStarted, i18n.Ok);
                App.State.AuthUser.Preferences.Rosary.SeenInstructions = true;
            }
        }

        /// <summary>
        /// Centers the current bead, sets the prayer text, enlarges and highlights that bead, and
        /// returns every other bead to normal; animate is false only for the first positioning.
        /// </summary>
        void UpdateRosaryPosition(bool animate = true) {
            var newBead = (Label)BeadStack.Children[CurrentPrayer.BeadIndex];
            
            // The top of the current bead lies at the top padding plus each earlier bead's height
            // and spacing. For example, bead 2 with 30-high beads gives 1000 + 2 × 50 = 1100.
            BeadOffset = BeadScrollPadding;

            for (var beadIndex = 0; beadIndex < CurrentPrayer.BeadIndex; beadIndex++){
                BeadOffset += BeadStack.Children[beadIndex].Height + BeadSpacing;
            }

            // Subtracting half the view height minus half the bead's slot puts the bead's middle
            // at the view's middle. Continuing the example in a 600-high view: 1100 - (300 - 25) =
            // 825.
            BeadOffset -= (BeadsScrollView.Height / 2) - ((newBead).Height + BeadSpacing) / 2;

            PrayerLayout.Title = CurrentPrayer.Title;
            PrayerLayout.Prayer = CurrentPrayer.Prayer;

            // iOS doesn't fire DeviceSizeChanged so make sure we scroll... but only on load as we don't want to jar layout between bead scrolls
            if (Device.RuntimePlatform == Device.iOS || animate == false)
            {
                BeadsScrollView.ScrollToAsync(0, BeadOffset, animate);
            }

            var prev = (Label)BeadStack.Children[CurrentPrayer.PrevBeadIndex];
            var next = (Label)BeadStack.Children[CurrentPrayer.NextBeadIndex];

            // Cross and ellipse beads grow to 1.2; all other beads grow to 1.5.
            var scaleAmount = (newBead.Text == ObvodorFont.Cross || newBead.Text == ObvodorFont.Ellipse) ? PrayerScrollFactor : 1.5;
            
            if (animate)
            {
                newBead.ScaleTo(scaleAmount);
            } else
            {
                newBead.Scale = scaleAmount;
            }

            // The color changes only after an actual move, so a release that changed nothing
            // leaves the bead as it was.
            if (PrayerIndex != LastPrayerIndex)
            {
                if (animate)
                {
                    newBead.ColorTo(Color.Black, HighlightedBeadColor, c => newBead.TextColor = c, 250);
                }
                else
                {
                    newBead.TextColor = HighlightedBeadColor;
                }
            }

            // Revert all other beads back to normal size and black
            foreach(var bead in BeadStack.Children)
            {
                // Every child is cast to Label, so BeadStack must hold only Labels.
                var beadLabel = (Label)bead;

                if (beadLabel != newBead)
                {
                    // Only enlarged or highlighted beads are animated back, so untouched beads
                    // start no animation.
                    if (beadLabel.Scale > 1) beadLabel.ScaleTo(1);
                    
                    if (beadLabel.TextColor == HighlightedBeadColor)
                    {
                        beadLabel.ColorTo(HighlightedBeadColor, Color.Black, c => beadLabel.TextColor = c, 250);
                    }
                }
            }
        }
    }
}
