/*
 * Shows a small round badge: a Frame holding a centered Label, hidden until its bindable Text has
 * something to show. Setting Text runs OnTextChanged, which copies the value into the label and
 * sets visibility. OnSizeAllocated keeps the corner radius at half the height.
 */
using Obvodor.Extensions;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class Badge : Frame
    {
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var b = bindable as Badge;

            var text = (string)newValue;

            // A count of "0" counts as no text, so the badge hides instead of showing zero.
            if (text == "0") { text = null; }

            b.Label.Text = text;

            b.IsVisible = !string.IsNullOrWhiteSpace(text);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Badge), null, propertyChanged: OnTextChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Label Label { get; set; }

        public Badge()
        {
            // Starts hidden because the default Text is null and OnTextChanged runs only when the
            // value changes.
            IsVisible = false;

            HasShadow = false;

            HeightRequest = 26;
            WidthRequest = 26;

            Padding = 0;

            SetDynamicResource(BackgroundColorProperty, "HighlightColor");


            Label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            Label.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

            Content = Label;
        }

        /// <summary>
        /// Last allocated size, so the radius is recomputed only when the size changes.
        /// </summary>
        double LastWidth, LastHeight;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            //This is to make the corner radius a perfect circle
            if (!LastWidth.IsApproximatelyEqualTo(width) || !LastHeight.IsApproximatelyEqualTo(height))
            {
                // The cast happens before the division, so a height of 26 gives a radius of 13,
                // and 25.8 becomes 25 and then 12.
                CornerRadius = (int)height / 2;
                LastWidth = width;
                LastHeight = height;
            }
        }
    }
}
