/*
 * Puts a left-aligned label and a right-aligned switch in one horizontal row, and exposes both
 * controls so callers can bind to them or subscribe to them directly.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class SwitchCell : ContentView
    {
        /// <summary>
        /// Forwards to the label; object initializers work here because they run after the
        /// constructor has created Label.
        /// </summary>
        public string Text
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }

        public Label Label { get; private set; }
        public Switch Switch { get; private set; }

        public SwitchCell()
        {
            Label = new Label
            {
                Text = "",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // Colors come from dynamic resources, so they update when the resource is replaced.
            Label.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            Switch = new Switch
            {
                HorizontalOptions = LayoutOptions.End
            };

            Switch.SetDynamicResource(Switch.OnColorProperty, "HighlightColor");

            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            layout.Children.Add(Label);
            layout.Children.Add(Switch);

            Content = layout;
        }
    }
}
