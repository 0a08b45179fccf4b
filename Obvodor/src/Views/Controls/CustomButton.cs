/*
 * A tappable frame that acts as a pill-shaped button. It lays out a text label and an optional
 * icon glyph side by side, coloured from the Tertiary theme resources. A tap gesture runs the
 * supplied action. Every new allocation resets the corner radius to half the height.
 */
using System;
using Obvodor.Extensions;
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class CustomButton : Frame
    {
        public Label TextLabel { get; set; }
        public Label IconLabel { get; set; }

        public string Text
        {
            get => TextLabel.Text;
            // Values set here skip the Android upper-casing done in the constructor.
            set => TextLabel.Text = value;
        }

        private double LastWidth;
        private double LastHeight;
        public CustomButton(Action action, string text = null, string icon = null)
        {
            HasShadow = false;
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            SetDynamicResource(BackgroundColorProperty, "TertiaryColor");

            // On Android only the constructor text is upper-cased; "Save" becomes "SAVE".
            if (Device.RuntimePlatform == Device.Android && text != null)
            {
                text = text.ToUpper();
            }

            TextLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                Padding = 0,
                Margin = 1
            };
            TextLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

            // The text label is added even when text is null, so it always exists for the Text
            // property.
            stackLayout.Children.Add(TextLabel);

            if (icon != null)
            {
                IconLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = FontAwesome.FontLight,
                    Text = icon,
                    Padding = 0,
                    Margin = 1,
                };

                // The 10-unit gap before the icon appears only when there is text to separate it
                // from.
                if (text != null)
                {
                    IconLabel.Margin = new Thickness(10, 0, 0, 0);
                }

                IconLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

                stackLayout.Children.Add(IconLabel);
            }

            Padding = new Thickness(10, 6);
            // Height 40 with vertical padding 6 leaves 28 for the labels; the radius then becomes
            // 20.
            HeightRequest = 40;
            Content = stackLayout;

            var tap = new TapGestureRecognizer();
            // A null action makes taps do nothing instead of throwing.
            tap.Tapped += (sender, e) => action?.Invoke();
            GestureRecognizers.Add(tap);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (!LastWidth.IsApproximatelyEqualTo(width) || !LastHeight.IsApproximatelyEqualTo(height))
            {
                // Integer division after the cast: a height of 41.5 gives 41 and a radius of 20.
                CornerRadius = (int)height / 2;

                LastHeight = height;
                LastWidth = width;
            }
        }
    }
}
