/*
 * Renders a pill-shaped tab: a frame holding a text label and a badge side by side, in the inbound
 * chat bubble colors. The two-argument constructor adds a tap gesture that runs the given action,
 * and a null action is allowed. Whenever the allocated size changes, the corner radius is reset to
 * half the height so the ends stay fully rounded.
 */
using System;
using Obvodor.Extensions;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class TabButton : Frame
    {
        public Label TextLabel { get; set; }

        public Badge Badge { get; set; }

        public string Text
        {
            get => TextLabel.Text;
            set => TextLabel.Text = value;
        }

        public TabButton()
        {
            HasShadow = false;
            SetDynamicResource(BackgroundColorProperty, "InboundChatBubbleColor");

            TextLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            TextLabel.SetDynamicResource(Label.TextColorProperty, "InboundChatTextColor");

            Badge = new Badge
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };

            Padding = new Thickness(10, 2);
            HeightRequest = 35;

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            layout.Children.Add(TextLabel);
            layout.Children.Add(Badge);

            Content = layout;
        }

        public TabButton(string text, System.Action action) : this()
        {
            TextLabel.Text = text;

            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (sender, e) =>
            {
                action?.Invoke();
            };
            GestureRecognizers.Add(tgr);
        }

        /// <summary>
        /// The last size the corner radius was computed for; both start at zero, so the first
        /// nonzero allocation updates the radius.
        /// </summary>
        double LastWidth;
        double LastHeight;
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width.IsNotApproximatelyEqualTo(LastWidth) || height.IsNotApproximatelyEqualTo(LastHeight))
            {
                // The cast applies to height before the division, which is then integer division:
                // a height of 35.6 gives 35 / 2 = 17.
                CornerRadius = (int)height / 2;
                LastWidth = width;
                LastHeight = height;
            }
        }
    }
}
