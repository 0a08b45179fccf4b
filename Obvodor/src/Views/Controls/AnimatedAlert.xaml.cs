/*
 * Builds a scrollable alert that stacks a large thin-font title, a Lottie animation and a rounded
 * button, which runs the supplied action when pressed. The constructor keeps the animation in a
 * field so that Play can start it later. The animation loops forever only when repeat is true.
 */
using System;
using Xamarin.Forms;
using SQLite;
using Lottie.Forms;
using FFImageLoading.Transformations;
using Obvodor.Resources;

namespace Obvodor.Views.Controls
{
    public class AnimatedAlert : ContentView
    {
        AnimationView Lottie;
        public AnimatedAlert(string title, string actionText, Action action, string animationFile = "lot_checkbox.json", bool repeat = false)
        {
            var titleLabel = new Label() {  Text = title,FontFamily= ObvodorFont.DeviceThinFont, FontSize = 42,  HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start };
            Lottie = new AnimationView() { Animation = animationFile, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = 250 };

            // The repeat mode is set at construction, before any Play call, so the first playback
            // already loops.
            if (repeat) { this.Lottie.RepeatMode = RepeatMode.Infinite; }

            var button = new PrimaryButton()
            {
                HeightRequest = 60,
                CornerRadius = 30,
                Text = actionText.ToUpper(),
                VerticalOptions = LayoutOptions.End,
                Command = new Command(action)
            };

            this.Content = new ScrollView
            {
                Content = new StackLayout()
                {
                    Children =
                    {
                        titleLabel,
                        Lottie,
                        button
                    }
                }

            };
        }

        /// <summary>
        /// Starts the animation built in the constructor, using the repeat mode chosen there.
        /// </summary>
        public void Play()
        {
            Lottie.PlayAnimation();
        }

    }
}
