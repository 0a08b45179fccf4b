/*
 * Compact bar for an ongoing prayer session, bound to the shared App.State.Intentions view model.
 * It shows the current request truncated to one line with the elapsed time, plus play/pause, next
 * and stop buttons that act on that state directly. Tapping the text or the up-arrow opens
 * PrayNowPage as a modal. The request text is not bound: StartPraying and TransitionNextPrayer set
 * it, and Clear empties it.
 */
using System;
using System.Threading.Tasks;
using Obvodor.ViewModels.AppState;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public partial class PrayNowView : ContentView
    {
        #region Dimensions
        const double PrayerTickerWidth = 1000;
        public const double OpenedHeight = 50;
        #endregion

        #region Animations
        /// <summary>
        /// Horizontal distance, in units, the request label moves out and back in during
        /// TransitionNextPrayer; TransitionRate is the length of each half in milliseconds.
        /// </summary>
        private const double TransitionTravel = 100;
        private const uint TransitionRate = 250;
        #endregion

        #region Fonts
        private const double PrayerFontSize = 15;
        #endregion

        #region Views
        Label DurationLabel { get; set; }
        Label PrayerLabel { get; set; }
        IconButton PlayButton { get; set; }
        IconButton NextPrayerButton { get; set; }
        IconButton StopButton { get; set; }
        IconButton OpenButton { get; set; }
        StackLayout BodyLayout { get; set; }
        #endregion

        #region Animations
        /// <summary>
        /// Guards TransitionNextPrayer, so a call made while an animation runs is ignored.
        /// </summary>
        bool IsAnimating { get; set; }
        #endregion

        public PrayNowView()
        {
            PrayerLabel = new Label
            {
                FontSize = PrayerFontSize,
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            PrayerLabel.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

            DurationLabel = new Label
            {
                FontSize = 12,
            };
            DurationLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            BodyLayout = new StackLayout
            {
                Margin = 6,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 4,
                Children =
                {
                    PrayerLabel,
                    DurationLabel,
                }
            };

            var openGesture = new TapGestureRecognizer();
            openGesture.Tapped += (object sender, EventArgs e) => OpenPrayer();
            BodyLayout.GestureRecognizers.Add(openGesture);

            OpenButton = new IconButton(FontAwesome.AngleUp, OpenPrayer)
            {
                FontSize = 26,
                Margin = 8,
                FontFamily = FontAwesome.FontLight,
            };

            PlayButton = new IconButton(FontAwesome.Play, App.State.Intentions.ToggleAutoAdvance)
            {
                Margin = 8,
            };

            NextPrayerButton = new IconButton(FontAwesome.Forward, () => App.State.Intentions.PrayForNext())
            {
                Margin = 8,
            };

            // Stop only clears IsPraying; unlike PrayNowPage, there is no page to close here.
            StopButton = new IconButton(FontAwesome.Stop, () => App.State.Intentions.IsPraying = false)
            {
                Margin = 8,
            };

            OpenButton.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");
            PlayButton.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");
            NextPrayerButton.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");
            StopButton.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

            BindingContext = App.State.Intentions;
            PlayButton.SetBinding(Button.TextProperty, "IsAutoAdvancing", converter: new MappedConverter<string>(new (object, string)[]
            {
                (true, FontAwesome.Pause),
                (false, FontAwesome.Play),
            }));

            // Minutes is the minutes component, not the total: 45 s shows "00:00:45", 5 min 12 s
            // shows "00:05", and 1 h 0 min 30 s shows "01:00:30".
            DurationLabel.SetBinding(Label.TextProperty, "PrayDuration", converter: new MutateConverter<TimeSpan, string>(val => val.Minutes >= 1 ? val.ToString("hh\\:mm") : val.ToString("hh\\:mm\\:ss")));

            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    OpenButton,
                    BodyLayout,
                    PlayButton,
                    NextPrayerButton,
                    StopButton,
                }
            };
            stackLayout.SetDynamicResource(BackgroundColorProperty, "HighlightColor");

            Content = stackLayout;
        }

        public void StartPraying()
        {
            // The label takes the current request before the state is asked to advance.
            PrayerLabel.Text = App.State.Intentions.CurrentRequest;
            App.State.Intentions.PrayForNext(true);
        }

        public void Redraw()
        {
            InvalidateLayout();
        }

        public void Clear()
        {
            PrayerLabel.Text = "";
        }

        private void OpenPrayer()
        {
            // A new page is created on each open; it gets no intention, so it shows the one
            // already current.
            _ = Navigation.PushModalAsync(new PrayNowPage());
        }

        public async void TransitionNextPrayer()
        {
            if (IsAnimating)
            {
                return;
            }

            IsAnimating = true;
            // Ease-in slide to the left with a fade-out, then a jump to the right side, a text
            // swap and an ease-out slide back to rest.
            await Task.WhenAll(PrayerLabel.TranslateTo(-TransitionTravel, 0, TransitionRate, Easing.CubicIn), PrayerLabel.FadeTo(0, TransitionRate, Easing.CubicIn));

            PrayerLabel.TranslationX = TransitionTravel;
            PrayerLabel.Text = App.State.Intentions.CurrentRequest;

            await Task.WhenAll(PrayerLabel.TranslateTo(0, 0, TransitionRate, Easing.CubicOut), PrayerLabel.FadeTo(1, TransitionRate, Easing.CubicOut));
            IsAnimating = false;

            // Layout is recomputed after the text change so the bar sizes itself to the new
            // request.
            InvalidateLayout();
        }
    }
}
