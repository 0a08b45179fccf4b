/*
 * A list cell built from a single-row grid. A fixed 40-wide column holds a round thumbnail, and
 * the remaining width holds a column with the title row above BodyView, which callers fill with
 * their own content. The title and thumbnail come from caller-supplied bindings. A timestamp label
 * joins the title row only when a binding path is given.
 */
using Obvodor.Framework;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;
using FFImageLoading.Forms;
using System;
using Obvodor.Extensions;

namespace Obvodor.Views.Controls
{
    public class ContentCell : ViewCell
    {
        public Grid CellGrid { get; set; }
        public Label TitleLabel { get; set; }
        public ImageCircle ThumbnailImage { get; set; }
        public ContentView BodyView { get; set; }
        public Label TimestampLabel { get; set; }

        public ContentCell(Binding thumbnailBinding, Binding titleBinding, string timestampBinding = null, bool timestampToRelativeDate = true)
        {
            CellGrid = new Grid
            {
                Padding = new Thickness(5, 10)
            };
            // The single row sizes to its content, so the cell height follows the title and body.
            CellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            // The star column takes all width left after the 40-unit thumbnail column.
            CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            TitleLabel = new Label
            {
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            ThumbnailImage = new ImageCircle
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
            };

            ThumbnailImage.SetBinding(CachedImage.SourceProperty, thumbnailBinding);
            TitleLabel.SetBinding(Label.TextProperty, titleBinding);

            var titleLayoutInner = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    TitleLabel,
                }
            };

            var titleLayoutOuter = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    titleLayoutInner
                }
            };

            BodyView = new ContentView();
            titleLayoutOuter.Children.Add(BodyView);

            // Null, empty or whitespace paths skip the label entirely, leaving TimestampLabel
            // null.
            if (!string.IsNullOrWhiteSpace(timestampBinding))
            {
                // DateTime.MinValue is treated as no date and shows empty text. Any other date is
                // shown relative when timestampToRelativeDate is true, otherwise via the culture's
                // ToString.
                var converter = new MutateConverter<DateTime, string>(
                    d => d == DateTime.MinValue ? string.Empty : (timestampToRelativeDate ? d.RelativeDate() : d.ToString()));

                TimestampLabel = new Label
                {
                    FontSize = 11,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End
                };
                TimestampLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

                // Binds by path string through the converter, so the bound value must be a
                // DateTime.
                TimestampLabel.SetBinding(Label.TextProperty, timestampBinding, converter: converter);

                titleLayoutInner.Children.Add(TimestampLabel);
            }

            // Thumbnail goes to column 0 and text to column 1, both in row 0.
            CellGrid.Children.Add(ThumbnailImage, 0, 0);
            CellGrid.Children.Add(titleLayoutOuter, 1, 0);

            View = CellGrid;
        }
    }
}
