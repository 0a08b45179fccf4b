/*
 * Builds a list row with a bold title and a smaller subtitle stacked on the left and a
 * right-aligned detail label beside them. Each label's text and visibility are bound to the same
 * property path given to the constructor, so a label whose bound value is null, empty or
 * whitespace collapses. The paths are read only during construction, so setting the three
 * properties later does not rebind the labels.
 */
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class DetailCell : ViewCell
    {
        public string TitleBinding { get; set; }
        public string SubtitleBinding { get; set; }
        public string DetailBinding { get; set; }

        public DetailCell(string titleBinding = null, string subtitleBinding = null, string detailBinding = null)
        {
            TitleBinding = titleBinding;
            SubtitleBinding = subtitleBinding;
            DetailBinding = detailBinding;

            // The title label is hidden outright when no title path is given. The subtitle and
            // detail labels instead stay visible with no text when their path is null.
            var TitleLbl = new Label()
            {
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };

            if (TitleBinding != null)
            {
                TitleLbl.SetBinding(Label.TextProperty, TitleBinding);
                // Binds visibility to the same path as the text. For example, the lambda turns "
                // " into false and "Mass" into true.
                TitleLbl.SetBinding(
                    Label.IsVisibleProperty,
                    TitleBinding,
                    converter: new MutateConverter<string, bool>(s => !string.IsNullOrWhiteSpace(s))
                );
            }
            else
                TitleLbl.IsVisible = false;

            var SubTitleLbl = new Label { FontSize = 15, VerticalOptions = LayoutOptions.Center };
            // Follows the SecondaryTextColor resource dynamically, so replacing that resource
            // recolors rows that already exist.
            SubTitleLbl.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");

            if (SubtitleBinding != null)
            {
                SubTitleLbl.SetBinding(Label.TextProperty, SubtitleBinding);
                SubTitleLbl.SetBinding(
                    Label.IsVisibleProperty,
                    SubtitleBinding,
                    converter: new MutateConverter<string, bool>(s => !string.IsNullOrWhiteSpace(s))
                );
            }

            var DetailLbl = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                MinimumWidthRequest = 20
            };

            if (DetailBinding != null)
            {
                DetailLbl.SetBinding(Label.TextProperty, DetailBinding);
                DetailLbl.SetBinding(
                    Label.IsVisibleProperty,
                    DetailBinding,
                    converter: new MutateConverter<string, bool>(s => !string.IsNullOrWhiteSpace(s))
                );
            }

            // The outer stack is horizontal. The inner vertical stack fills and expands to take
            // the remaining width, and the detail label comes after it at the right edge.
            View = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Children =
                {
                    new StackLayout
                    {
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            TitleLbl,
                            SubTitleLbl
                        }
                    },
                    DetailLbl
                },
                MinimumHeightRequest = 50,
                Margin = 8,
                Orientation = StackOrientation.Horizontal
            };
        }
    }
}
