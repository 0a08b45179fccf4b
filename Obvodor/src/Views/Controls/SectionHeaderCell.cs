/*
 * A list view cell for section headers. Its text comes from the binding path given to the
 * constructor, drawn as a padded label over the secondary background colour.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class SectionHeaderCell : ViewCell
    {
        public SectionHeaderCell(string headerTextBinding)
        {
            var HeaderLabel =
            new Label()
            {
                Margin = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };
            HeaderLabel.SetBinding(Label.TextProperty, headerTextBinding);
            HeaderLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            // The label sits inside a ContentView so the background colour covers the whole cell,
            // margin included, not just the label.
            var HeaderLabelContainer = new ContentView()
            {
                Content = HeaderLabel
            };
            HeaderLabelContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryBackgroundColor");

            View = HeaderLabelContainer;
        }
    }
}
