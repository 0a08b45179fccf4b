/*
 * Builds a full-screen splash page that stacks a Lottie logo animation over a faded logo glyph.
 * When the reveal animation first ends, the page raises a public flag that other code can poll. It
 * also keeps replaying a short closing segment so the screen stays animated until something
 * navigates away.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Extensions;
using Obvodor.ViewModels;
using Obvodor.Resources;
using Lottie.Forms;

namespace Obvodor.Views.Components
{
    public class LoadingPage : ContentPage
    {
        /// <summary>
        /// Set by the animation's finish handler; it stays false until the first full playback of
        /// the reveal ends.
        /// </summary>
        public bool AnimationFinished { get; set; }
        /// <summary>
        /// Incremented on each finish event; nothing in this page reads it.
        /// </summary>
        int LoopCount { get; set; }

        public LoadingPage()
        {
            var mainLayout = new AbsoluteLayout();

            // This background layer fills the page, and its oversized glyph is pinned to the
            // bottom-left corner at half opacity. The -10 bottom margin nudges the glyph slightly
            // past the bottom edge.
            var logoSection = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new Label
                {
                    FontFamily = ObvodorFont.Font,
                    Text = ObvodorFont.Pope,
                    Opacity = 0.5,
                    FontSize = 280,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, -10)
                }.DynamicResource(Label.TextColorProperty, "PrimaryColor"),
            }.DynamicResource(BackgroundColorProperty, "TertiaryColor");

            var lottie = new Lottie.Forms.AnimationView
            {
                Animation = "lot_logo_reveal_white.json",
                AutoPlay = true,
                HeightRequest = 300,
                WidthRequest = 250,
                Speed = 0.8f,
                Margin = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // After the reveal ends, only frames 180–209 are replayed. The logo stays fully drawn
            // and just that short tail segment repeats, rather than the whole reveal starting
            // again.
            lottie.OnFinishedAnimation += (sender, e) =>
            {
                AnimationFinished = true;
                LoopCount++;
                lottie.PlayMinAndMaxFrame(180, 209);
            };

            var animationContainer = new ContentView()
            {
                Content = lottie,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            // Both layers use proportional bounds (0,0,1,1) with all flags, so each one covers the
            // whole page. The animation is added second, so it is drawn on top of the logo layer.
            mainLayout.Children.Add(logoSection, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            mainLayout.Children.Add(animationContainer, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            Content = mainLayout;
        }
    }
}
