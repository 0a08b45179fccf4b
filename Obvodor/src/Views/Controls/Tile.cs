/*
 * Builds a rounded tile: a large icon button filling an absolute layout, with a title label laid
 * over its top edge. The icon is the button text drawn in the given font family, or in the app's
 * icon font when none is given. Clicking the button runs the optional action, and each size change
 * rescales the icon to the new height.
 */
using System;
using Obvodor.Extensions;
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class Tile : ContentView
    {
        /// <summary>
        /// Main layout. Holds the TitleLabel and Button.
        /// </summary>
        protected AbsoluteLayout MainLayout { get; set; }

        /// <summary>
        /// Gets or sets the title label.
        /// </summary>
        public Label TitleLabel { get; set; }

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        public SecondaryButton Button { get; set; }

        public Tile(string title, string icon, System.Action action = null, string fontFamily = null)
        {
            TitleLabel = new Label
            {
                Margin = 8,
                Text = title,
                VerticalOptions = LayoutOptions.Start,
                InputTransparent = true // Lets taps pass through to the button underneath.
            };
            TitleLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

            if (fontFamily == null)
                fontFamily = ObvodorFont.Font;

            Button = new SecondaryButton(false)
            {
                CornerRadius = 8,
                Text = icon,
                FontFamily = fontFamily,

                Padding = 20,
                FontSize = 70,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Button.SetDynamicResource(BackgroundColorProperty, "TertiaryColor");
            Button.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "TertiaryTextColor");

            MainLayout = new AbsoluteLayout
            {
                Margin = 8,
                MinimumHeightRequest = 80
            };
            // A proportional rectangle of 0,0,1,1 with all flags set makes both children fill the
            // whole layout; the label is added second so it draws above the button.
            MainLayout.Children.Add(Button, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All);
            MainLayout.Children.Add(TitleLabel, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All);

            Button.Clicked += (sender, e) =>
            {
                // A null action is allowed; the click then does nothing.
                action?.Invoke();
            };

            Content = MainLayout;
        }

        double LastWidth;
        double LastHeight;
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width.IsNotApproximatelyEqualTo(LastWidth) || height.IsNotApproximatelyEqualTo(LastHeight))
            {
                LastWidth = width;
                LastHeight = height;
                // The icon size follows the tile height: a tile 200 units tall gets a 70-point
                // icon, which replaces the initial 70 set in the constructor.
                Button.FontSize = height * 0.35;
            }
        }
    }
}
