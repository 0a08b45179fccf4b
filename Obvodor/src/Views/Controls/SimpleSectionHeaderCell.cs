/*
 * Builds a bold list section header whose text is bound to the given path on the cell's binding
 * context. Colors come from dynamic theme resources, so they follow theme changes;
 * hasBackgroundColor picks the secondary background, otherwise the primary one.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class SimpleSectionHeaderCell : ViewCell
    {

        public SimpleSectionHeaderCell(string headerTextBinding, bool hasBackgroundColor = true)
        {
            var label = new Label
            {
                Margin = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            label.SetBinding(Label.TextProperty, headerTextBinding );
            label.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            var layout = new ContentView()
            {
                Content = label,
            };

            if (hasBackgroundColor)
                layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryBackgroundColor");
            else
                layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryBackgroundColor");

            // 8 units of padding left and right, 6 above and below.
            layout.Padding = new Thickness(8, 6);

            View = layout;
        }
    }
}
