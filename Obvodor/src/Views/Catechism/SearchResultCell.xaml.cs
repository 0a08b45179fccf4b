/*
 * Builds one search-result row: a bold title bound to the item's Title, with Query bound as its
 * attribution, above a small faded "Paragraph #N" subtitle. A non-null CustomTitle switches the
 * row to its "go to" style, which adds vertical margin and hides the subtitle.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms.StyleSheets;

namespace Obvodor.Views.Catechism
{
    public class SearchResultCell : ViewCell
    {
        public AttributedLabel TitleLabel { get; set; }
        public Label SubtitleLabel { get; set; }

        public SearchResultCell()
        {
            TitleLabel = new AttributedLabel
            {
                AttributedStyle = AttributedLabelStyle.Bold
            };

            TitleLabel.SetBinding(Label.TextProperty, "Title");
            TitleLabel.SetBinding(AttributedLabel.AttributionProperty, "Query");
            // Rows with a custom title, such as the "go to paragraph" row, get 24 of vertical
            // margin; ordinary results get none.
            TitleLabel.SetBinding(Label.MarginProperty, "CustomTitle", converter: new MutateConverter<string, Thickness>(s => s != null ? new Thickness(0, 24) : new Thickness(0)));

            // The subtitle sits at the bottom right of the row; for example, a Paragraph of "120"
            // reads "Paragraph #120".
            SubtitleLabel = new Label
            {
                FontSize = 13,
                Margin = 4,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Set as a dynamic resource, so the colour follows later changes to the FadedTextColor
            // resource.
            SubtitleLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");
            // The paragraph subtitle is hidden for custom-title rows, which already name the
            // paragraph in their title.
            SubtitleLabel.SetBinding(Label.TextProperty, "Paragraph", stringFormat: "Paragraph #{0}");
            SubtitleLabel.SetBinding(VisualElement.IsVisibleProperty, "CustomTitle", converter: new MutateConverter<string, bool>(s => s == null));

            // The two labels stack vertically inside an 8-unit margin.
            View = new StackLayout
            {
                Margin = 8,
                Children =
                {
                    TitleLabel,
                    SubtitleLabel
                }
            };
        }
    }
}
