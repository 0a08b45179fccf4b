/*
 * Extends ContentCell with a one-line subtitle in the body area. The thumbnail, title and
 * timestamp bindings pass unchanged to the base constructor, and only the subtitle binding is
 * handled here.
 */
using Obvodor.Views.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
    public class TitleSubtitleCell : ContentCell
    {
        public SubtitleLabel SubtitleLabel { get; set; }

        public TitleSubtitleCell(Binding thumbnailBinding,
                                 Binding titleBinding,
                                 Binding subtitleBinding,
                                 string timestampBinding,
                                 bool timestampToRelativeDate = true) :
            base(thumbnailBinding, titleBinding, timestampBinding, timestampToRelativeDate)
        {
            // The subtitle is capped at one line and cut off at the end, so long text never makes
            // the row taller.
            SubtitleLabel = new SubtitleLabel
            {
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            SubtitleLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");
            SubtitleLabel.SetBinding(Label.TextProperty, subtitleBinding);
            BodyView.Content = SubtitleLabel;
            // Clipping stops subtitle text from drawing outside the body area.
            BodyView.IsClippedToBounds = true;
        }
    }
}
