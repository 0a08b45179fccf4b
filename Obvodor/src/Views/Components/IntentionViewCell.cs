/*
 * Builds one list row that shows a prayer request's text beside a praying-hands icon with its pray
 * count beneath. The row reads its text from the cell's binding context through the "Request" and
 * "PrayCount" paths. The grid gives the message all leftover width, and the icon and count share a
 * fixed 32-unit column on the right.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.ViewModels;
using Obvodor.Views.Controls;
using Obvodor.Resources;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Represents a prayer request row with its pray count
    /// </summary>
    public class IntentionViewCell : ViewCell
    {
        public IntentionViewCell()
        {
            var mainLayout = new Grid()
            {
                Padding = new Thickness(10, 5)
            };
            // A single star row stretches to the cell height, so both columns centre vertically
            // within the same space.
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });

            var messageLabel = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center
            };
            messageLabel.SetBinding(Label.TextProperty, "Request");

            // InputTransparent lets taps on the icon pass through to the cell, so the row still
            // handles selection rather than the button swallowing the touch.
            var iconButton = new IconButton(FontAwesome.PrayingHands)
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
                InputTransparent = true,
                FontFamily = FontAwesome.FontSolid
            };
            // A dynamic resource is used instead of a fixed colour, so the icon recolours whenever
            // "SecondaryTextColor" is replaced in the resource dictionaries.
            iconButton.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");
            var prayCountLabel = new Label()
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            prayCountLabel.SetBinding(Label.TextProperty, "PrayCount");

            var praySection = new StackLayout() {
                Children = {
                    iconButton,
                    prayCountLabel
                },
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
            };
            // The message goes in column 0, the star column, and the icon-and-count stack goes in
            // column 1, the fixed 32-unit column.
            mainLayout.Children.Add(messageLabel, 0, 0);
            mainLayout.Children.Add(praySection, 1, 0);
            View = mainLayout;
        }
    }
}
