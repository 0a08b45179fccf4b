using System.Collections.Generic;
using static Obvodor.Constants;
using Xamarin.Forms;
using Obvodor.Models.Chats;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Chats
{
    /// <summary>
    /// Inbox row that adds an unread badge and a coloured initial-letter icon to the title/subtitle
    /// cell, with the subtitle shown as Markdown.
    /// </summary>
    public class InboxCell : TitleSubtitleCell
    {
        Label UnreadLabel { get; set; }
        Frame UnreadFrame { get; set; }
        CircleButton Icon { get; set; }

        public InboxCell() : base(new Binding("ThumbUrl"), new Binding("Name"), new Binding("LastMessage", converter: new MarkdownConverter()), "UpdatedAt", true)
        {
            UnreadLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            UnreadLabel.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");
            UnreadLabel.SetBinding(Label.TextProperty, "UnreadCount");

            UnreadFrame = new Frame
            {
                Margin = 4,
                HasShadow = false,
                Content = UnreadLabel,
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(6, 2)
            };
            UnreadFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightColor");
            // The badge is shown only when UnreadCount is above zero, so a zero count never shows
            // an empty pill.
            UnreadFrame.SetBinding(VisualElement.IsVisibleProperty, "UnreadCount", converter: new MutateConverter<int, bool>(c => c > 0));

            // Long chat names are truncated instead of wrapping, so the row fits the list's fixed
            // 65 row height.
            TitleLabel.LineBreakMode = LineBreakMode.TailTruncation;
            SubtitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            BodyView.Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    SubtitleLabel,
                    UnreadFrame
                }
            };

            // The icon is input-transparent, so taps reach the list row and it acts purely as a
            // visual.
            Icon = new CircleButton
            {
                FontFamily = null,
                FontSize = 20,
                Padding = 0,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Start
            };

            // The first character of the name is shown. A null name gives null text, while an
            // empty name makes Substring throw.
            Icon.SetBinding(Button.TextProperty, "Name", converter: new MutateConverter<string, string>(n => n?.Substring(0, 1)));
            Icon.SetBinding(VisualElement.BackgroundColorProperty, "Name", converter: new MutateConverter<string, Color>(IconColor));
            Icon.SetDynamicResource(Button.TextColorProperty, "White");

            // The thumbnail is moved into an absolute layout and stacked over the icon at full
            // size. It is hidden when ThumbUrl is blank, so the initial shows through only when
            // there is no image.
            CellGrid.Children.Remove(ThumbnailImage);

            var av = new AbsoluteLayout();
            av.Children.Add(Icon, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            av.Children.Add(ThumbnailImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            ThumbnailImage.SetBinding(VisualElement.IsVisibleProperty, "ThumbUrl", converter: new MutateConverter<string, bool>(s => !string.IsNullOrWhiteSpace(s)));

            CellGrid.Children.Add(av, 0, 0);
        }

        /// <summary>
        /// Picks a stable colour from the first character code modulo 5. For example 'A' (65) gives
        /// index 0, Blue, and a null or empty name uses 97 ('a'), giving index 2, Purple.
        /// </summary>
        Color IconColor(string chatName)
        {
            var availableColors = new Color[]
            {
                Colors.AccentBlue,
                Colors.AccentGreen,
                Colors.AccentPurple,
                Colors.AccentRed,
                Colors.AccentYellow
            };

            var colorIndex = (chatName?.Length > 0 ? (int)chatName[0] : 97) % availableColors.Length;

            return availableColors[colorIndex];
        }
    }
}
