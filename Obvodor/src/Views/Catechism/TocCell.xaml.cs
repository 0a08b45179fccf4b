/*
 * Renders one table-of-contents row as a single label. The bound Indentation sets both its left
 * margin and its weight, so nested entries step right and only top-level ones are bold.
 */
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Catechism
{
    public class TocCell : ViewCell
    {
        /// <summary>
        /// This is the base margin: 8 on the left and right, 10 on the top and bottom. Only the
        /// left side grows with indentation.
        /// </summary>
        static readonly Thickness CellMargin = new Thickness(8, 10);
        const double CellIndent = 8;
        public Label TitleLabel { get; set; }

        public TocCell()
        {
            TitleLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Set as a dynamic resource, so the colour follows later changes to the resource.
            TitleLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            TitleLabel.SetBinding(Label.TextProperty, "Title");
            // Each indentation level shifts the label by 8; for example, level 2 gives a left
            // margin of 8 + 2 × 8 = 24.
            TitleLabel.SetBinding(Label.MarginProperty, "Indentation", converter: new MutateConverter<int, Thickness>(i => new Thickness(CellMargin.Left + i * CellIndent, CellMargin.Top, CellMargin.Right, CellMargin.Bottom)));
            // Only top-level entries, with indentation 0, are bold.
            TitleLabel.SetBinding(Label.FontAttributesProperty, "Indentation", converter: new MutateConverter<int, FontAttributes>(i => i == 0 ? (FontAttributes.Bold) : FontAttributes.None));
            // The label is the whole view, so its margin alone sets the row's padding.
            View = TitleLabel;
        }
    }
}
