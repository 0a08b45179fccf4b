/*
 * Full-screen modal for praying through intentions one at a time, driven by the shared
 * App.State.Intentions view model, which is also the binding context. The constructor can set the
 * current intention, builds the layout and shows the first request. Bindings then switch between a
 * not-praying set of buttons (start, edit, activity, delete) and a praying control bar. While the
 * page is visible it listens for changes of Current and animates the new request in. A left swipe
 * or the next button advances the state, leaving the page turns praying off, and edits are
 * upserted when the prayer label loses focus.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.ViewModels.AppState;
using Obvodor.Models;
using Obvodor.Resources;
using Obvodor.Views.Chats;
using Obvodor.Views.Controls;
using Obvodor.Views.Users;
using Obvodor.Views.ValueConverters;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using static Obvodor.Constants;

namespace Obvodor.Views.Components
{
    public partial class PrayNowPage : ContentPage
    {
        #region Gestures
        /// <summary>
        /// Leftward drag, in units, past which releasing the pan advances to the next intention; a
        /// shorter drag or any rightward drag snaps back.
        /// </summary>
        private const double SwipeTolerance = 40.0;
        /// <summary>
        /// Drag distance at which the prayer text has faded out completely.
        /// </summary>
        private const double FadeTolerance = 150.0;
        #endregion

        #region Font Sizes
        /// <summary>
        /// The font is scaled between these bounds by request length in RefreshPrayerText;
        /// FontSizeRange is 31.
        /// </summary>
        private const double MinFontSize = 14;
        private const double MaxFontSize = 45;
        private double FontSizeRange => MaxFontSize - MinFontSize;
        #endregion

        #region Values
        /// <summary>
        /// Request length at which the font reaches MinFontSize; longer requests stay at that size.
        /// </summary>
        private const int MaxCharLimit = 400;
        #endregion

        #region Views
        Label Prayer { get; set; }
        Label DurationLabel { get; set; }
        IconButton PlayButton { get; set; }
        IconButton NextButton { get; set; }
        IconButton StopButton { get; set; }
        IconButton BackButton { get; set; }
        IconButton EditButton { get; set; }
        IconButton ActivityButton { get; set; }
        IconButton DeleteButton { get; set; }
        PrimaryButton StartPrayingButton { get; set; }
        LoadingLine Loader { get; set; }
        #endregion

        #region Animations
        /// <summary>
        /// Last horizontal offset seen while the pan was Running, kept so the Completed or Canceled
        /// branch can decide whether to advance.
        /// </summary>
        double TotalX { get; set; }
        /// <summary>
        /// Set while a snap-back or transition animation runs; the pan handler and
        /// TransitionNextPrayer both return early while it is true, so animations don't overlap.
        /// </summary>
        bool IsAnimating { get; set; }
        #endregion

        #region Properties
        IntentionStateViewModel IntentionState => App.State.Intentions;
        #endregion

        public PrayNowPage(Intention intention = null)
        {
            // Current is set before OnAppearing subscribes to PropertyChanged, so this triggers no
            // slide animation; RefreshPrayerText at the end of the constructor shows the request.
            // Without an argument the page shows whatever intention is already current.
            if (intention != null)
            {
                IntentionState.Current = intention;
            }

            this.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");

            Prayer = new Label
            {
                Margin = 8,
                BackgroundColor = Color.Transparent,
                FontFamily = ObvodorFont.DeviceThinFont,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            Prayer.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            // Leaving the prayer text writes it back to the current intention and saves it; see
            // OnPrayerUnfocused.
            Prayer.Unfocused += OnPrayerUnfocused;

            DurationLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            DurationLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            PlayButton = new IconButton(FontAwesome.Play, IntentionState.ToggleAutoAdvance)
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            NextButton = new IconButton(FontAwesome.Forward, () => IntentionState.PrayForNext())
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            // Stop and Back both close the modal; OnDisappearing then turns praying off.
            StopButton = new IconButton(FontAwesome.Stop, () => Navigation.PopModalAsync())
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            BackButton = new IconButton(FontAwesome.ArrowLeft, () => Navigation.PopModalAsync())
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            EditButton = new IconButton(FontAwesome.Edit, () =>
            {
                // The popup edits the current intention; OnPopupPopped reloads the text when a
                // popup of this type closes.
                _ = PopupNavigation.Instance.PushAsync(new IntentionEditorPopup(App.State.Intentions.Current));
            })
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            ActivityButton = new IconButton(FontAwesome.List, ShowActivity)
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
            };

            DeleteButton = new IconButton(FontAwesome.Trash, RemovePrayer)
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            };
            DeleteButton.SetDynamicResource(Button.TextColorProperty, "WarningColor");

            // The handler is attached to the shared popup service, so it fires for other popups
            // too and filters on the popup type.
            PopupNavigation.Instance.Popped += OnPopupPopped;

            var controlBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    PlayButton,
                    NextButton,
                    DurationLabel,
                    StopButton,
                }
            };
            controlBar.SetDynamicResource(BackgroundColorProperty, "TertiaryColor");

            StartPrayingButton = new PrimaryButton(true)
            {
                WidthRequest = 160,
                Text = i18n.StartPraying,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(() => IntentionState.IsPraying = true),
            };
            StartPrayingButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            StartPrayingButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryTextColor");

            BindingContext = IntentionState;
            // The button glyph follows IsAutoAdvancing: pause while auto-advancing, play
            // otherwise.
            PlayButton.SetBinding(Button.TextProperty, "IsAutoAdvancing", converter: new MappedConverter<string>(new (object, string)[]
            {
                (true, FontAwesome.Pause),
                (false, FontAwesome.Play),
            }));

            // Hours are not zero-padded: 1 h 5 min 3 s shows as "1:05:03".
            DurationLabel.SetBinding(Label.TextProperty, "PrayDuration", converter: new MutateConverter<TimeSpan, string>(val => val.ToString("h\\:mm\\:ss")));

            controlBar.SetBinding(IsVisibleProperty, "IsPraying");

            // One negating converter is shared by the four bindings, so these buttons are visible
            // only while not praying.
            var inverseConverter = new MutateConverter<bool, bool>(b => !b);
            StartPrayingButton.SetBinding(IsVisibleProperty, "IsPraying", converter: inverseConverter);
            EditButton.SetBinding(IsVisibleProperty, "IsPraying", converter: inverseConverter);
            ActivityButton.SetBinding(IsVisibleProperty, "IsPraying", converter: inverseConverter);
            DeleteButton.SetBinding(IsVisibleProperty, "IsPraying", converter: inverseConverter);

            Loader = new LoadingLine();

            var presenter = new ContentView
            {
                Content = Prayer,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var swipeGesture = new PanGestureRecognizer();
            swipeGesture.PanUpdated += async (object sender, PanUpdatedEventArgs e) =>
            {
                // Swipes are ignored before praying starts and while an animation is running.
                if (IsAnimating || !IntentionState.IsPraying)
                {
                    return;
                }

                if (e.StatusType == GestureStatus.Running)
                {
                    Prayer.TranslationX = e.TotalX;
                    // Opacity falls linearly with drag distance: a drag of -75 gives (150 - 75) /
                    // 150 = 0.5, and any drag of 150 or more gives 0.
                    Prayer.Opacity = Math.Max(FadeTolerance - Math.Abs(e.TotalX), 0) / FadeTolerance;

                    TotalX = e.TotalX;
                }
                else if (e.StatusType == GestureStatus.Completed || e.StatusType == GestureStatus.Canceled)
                {
                    // Only a leftward drag beyond SwipeTolerance advances; if PrayForNext changes
                    // Current, CurrentIntentionChanged animates the new text in.
                    if (TotalX < -SwipeTolerance)
                    {
                        IntentionState.PrayForNext();
                    }
                    else
                    {
                        // Snap back. IsAnimating blocks pan updates until the label is back in
                        // place and fully opaque.
                        IsAnimating = true;
                        await Task.WhenAll(Prayer.TranslateTo(0, 0, 250), Prayer.FadeTo(1, 250));
                        IsAnimating = false;
                    }
                }
            };
            presenter.GestureRecognizers.Add(swipeGesture);

            Content = new StackLayout
            {
                Margin = 20,
                Children =
                {
                    new StackLayout
                    {
                        Margin = new Thickness(0, 20, 0, 0),
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            BackButton,
                            ActivityButton,
                            EditButton,
                            DeleteButton,
                        }
                    },
                    Loader,
                    presenter,
                    controlBar,
                    StartPrayingButton,
                }
            };

            // Fills and sizes the text for the intention that is current at construction.
            RefreshPrayerText();
        }

        private void ShowActivity()
        {
            // The activity page is wrapped in a NavigationPage so that its Done toolbar item is
            // shown; both the push and the pop go through App.CurrentPage rather than this page's
            // Navigation.
            var nav = new NavigationPage(new PrayerActivityPage(IntentionState.Current)
            {
                ToolbarItems = { new ToolbarItem(i18n.Done, null, () => { _ = App.CurrentPage.Navigation.PopModalAsync(); }) }
            });
            _ = App.CurrentPage.Navigation.PushModalAsync(nav);
        }

        private void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            // Only the intention editor can change the request, so only its closing copies
            // Current.Request back into the label.
            if (e.Page is IntentionEditorPopup)
            {
                Prayer.Text = IntentionState?.Current?.Request;
            }
        }

        private async void OnPrayerUnfocused(object sender, FocusEventArgs e)
        {
            // The loader stays on for the whole upsert; RemovePrayer checks it so a delete is not
            // started while a save is in flight.
            Loader.IsLoading = true;

            IntentionState.Current.Request = Prayer.Text;
            await IntentionState.Current.UpsertAsync();

            Loader.IsLoading = false;
        }

        private async void RemovePrayer()
        {
            if (Loader.IsLoading)
            {
                return;
            }

            // Deletion needs confirmation; cancelling leaves everything unchanged.
            var result = await DisplayAlert(i18n.RemovePrayerTitle, i18n.RemovePrayer, i18n.Remove, i18n.Cancel);
            if (!result)
            {
                return;
            }

            Loader.IsLoading = true;

            await IntentionState.Current.DeleteAsync();

            Loader.IsLoading = false;

            // Praying is turned off before the modal is popped; OnDisappearing sets it false
            // again.
            IntentionState.IsPraying = false;
            _ = await Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed only while the page is visible and removed in OnDisappearing, so the
            // handler is not left attached to the shared state after the page goes away.
            IntentionState.PropertyChanged += CurrentIntentionChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Hiding the page ends the praying session, whether it was closed with Stop or Back or
            // after a deletion.
            IntentionState.IsPraying = false;
            IntentionState.PropertyChanged -= CurrentIntentionChanged;
        }

        private void CurrentIntentionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IntentionStateViewModel.Current))
            {
                return;
            }

            // A null Current leaves the old text in place instead of animating in an empty one.
            if (IntentionState.Current != null)
            {
                _ = TransitionNextPrayer();
            }
        }

        private async Task TransitionNextPrayer()
        {
            if (IsAnimating)
            {
                return;
            }

            IsAnimating = true;
            // Slides the text off to the left by the page's full width while fading it out, then
            // places it off the right edge so the new request slides in from the right; with a
            // width of 400 it moves to -400, jumps to +400, then returns to 0.
            await Task.WhenAll(Prayer.TranslateTo(-Width, 0, 250), Prayer.FadeTo(0, 250));

            Prayer.TranslationX = Width;
            // Text and font size are refreshed while the label is invisible, reading the newest
            // CurrentRequest at that moment.
            RefreshPrayerText();

            await Task.WhenAll(Prayer.TranslateTo(0, 0, 250), Prayer.FadeTo(1, 250));
            IsAnimating = false;
        }

        private void RefreshPrayerText()
        {
            Prayer.Text = IntentionState.CurrentRequest ?? "";
            // With 200 characters the ratio is 0.5 and the size is 45 - 31 * 0.5 = 29.5; an empty
            // request gives 45, and 400 or more characters clamp to 14.
            var ratio = Prayer.Text.Length / (double)MaxCharLimit;
            Prayer.FontSize = Math.Max(MaxFontSize - (FontSizeRange * ratio), MinFontSize);
        }
    }
}
