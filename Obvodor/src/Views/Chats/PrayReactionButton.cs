/*
 * A round button with a caption beneath it, placed over a progress ring of the same size so the
 * ring draws around the button. In normal mode, pressing makes the ring visible and starts a UI
 * timer that fills it a little on each tick. Releasing clears the ring, and shows a hold-longer
 * alert if it had not filled. The ring's visibility is the shared state: the timer keeps running
 * only while the ring is visible, so releasing the button is also what stops the timer. In search
 * mode, a click instead closes all popups and opens the prayers page.
 */
using System;
using Xamarin.Forms;
using Obvodor.Views.Controls;
using Obvodor.Models;
using Lottie.Forms;
using Obvodor.Framework;
using Obvodor.Resources;
using Rg.Plugins.Popup.Services;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Prayers;
using ProgressRingControl.Forms.Plugin;

namespace Obvodor.Views.Chats
{
    public class PrayReactionButton : StackLayout
    {
        #region Properties

        ProgressRing PrayerRing { get; set; }
        CircleButton Button { get; set; }

        /// <summary>
        /// Each tick adds TimerInterval / PrayerHoldDuration to the ring's 0 to 1 progress, so 10 /
        /// 3000 = 1/300 per tick; about 300 ticks of 10 ms fill the ring in about three seconds.
        /// </summary>
        double TimerInterval = 10;
        double PrayerHoldDuration = 3000; // (in milliseconds)
        /// <summary>
        /// With PositionProportional, the 0.5, 0.5 position centres the child, while the 70 by 70
        /// size stays absolute; the button and ring share these bounds so they overlap exactly.
        /// </summary>
        Rectangle ButtonSize = new Rectangle(0.5, 0.5, 70, 70);

        #endregion

        #region Constructors

        public PrayReactionButton(string buttonText, string prayerName, bool isSearchButton = false)
        {
            Button = new CircleButton(buttonText, 50)
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };

            // Create AbsoluteLayout:
            var absoluteLayout = new AbsoluteLayout();

            // Add child1 to AbsoluteLayout:   
            var paddedButton = new ContentView
            {
                Padding = 5,
                Content = Button
            };
            absoluteLayout.Children.Add(
                paddedButton,
                ButtonSize,
                AbsoluteLayoutFlags.PositionProportional
            );

            // Add child2 to AbsoluteLayout: 
            PrayerRing = new ProgressRing
            {
                IsVisible = false,
                RingThickness = 5,
                InputTransparent = true,
                RingBaseColor = Color.Transparent,
                RingProgressColor = Constants.Colors.Blue,
            };
            absoluteLayout.Children.Add(
                PrayerRing,
                ButtonSize,
                AbsoluteLayoutFlags.PositionProportional
            );

            var label = new Label()
            {
                Text = prayerName,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            Children.Add(absoluteLayout);
            Children.Add(label);

            WidthRequest = 70;

            // Search buttons get only the click handler, so the hold-to-pray handlers are never
            // attached and the ring never shows for them.
            if (isSearchButton)
            {
                Button.Clicked += (sender, e) => {
                    PopupNavigation.Instance.PopAllAsync();
                    App.CurrentPage.Navigation.PushAsync(new PrayersPage(true));
                };
            }
            else
            {
                Button.Pressed += PrayerButton_Pressed;
                Button.Released += PrayerButton_Released;
            }
        }

        #endregion

        #region Methods

        private void PrayerButton_Pressed(object sender, EventArgs e)
        {
            PrayerRing.IsVisible = true;
            // The callback's return value decides whether Device.StartTimer fires again, so the
            // timer stops on the first tick after Released hides the ring.
            Device.StartTimer(TimeSpan.FromMilliseconds(TimerInterval), () =>
            {
                // Progress is between 0 and 1
                PrayerRing.Progress += TimerInterval / PrayerHoldDuration;
                // We return: whether or not to continue the timer
                return PrayerRing.IsVisible;
            });
        }

        private void PrayerButton_Released(object sender, EventArgs e)
        {
            // A ring below 1 means the button was let go before the full hold time of about three
            // seconds.
            if (PrayerRing.Progress < 1d)
            {
                // Show prompt if pressed once for too short
                App.CurrentPage.DisplayAlert(
                    "Prayer Matters",
                    "We think prayer should matter more than a click. Press and hold to pray with sincerity.",
                    i18n.Amen);
            }

            // Resetting progress here means the next press starts filling from zero rather than
            // from the last value.
            PrayerRing.Progress = 0;
            PrayerRing.IsVisible = false;
        }
        
        #endregion
    }
}
