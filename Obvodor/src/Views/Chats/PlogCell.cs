/*
 * Shows one entry as a ContentCell bound to the user's thumbnail, name and CreatedAt, plus a faded
 * detail line with its PrayerTitle. Titles that don't start with the localized Intention word get
 * a praying-hands prefix.
 */
namespace Obvodor.Views.Chats
{
    using Obvodor.Framework;
    using Obvodor.Views.Controls;
    using Obvodor.Views.ValueConverters;
    using Xamarin.Forms;

    public class PlogCell : ContentCell
    {
        private Label DetailLabel { get; set; }

        public PlogCell() : base(
            new Binding("UserThumbnail"),
            new Binding("UserName"),
            "CreatedAt",
            true)
        {
            this.DetailLabel = new Label();

            this.DetailLabel.SetBinding(Label.TextProperty, "PrayerTitle", converter: new MutateConverter<string, string>(s => IsIntention(s) ? s : "🙏 " + s));
            this.DetailLabel.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

            this.BodyView.Content = this.DetailLabel;
        }

        private static bool IsIntention(string title)
        {
            // Uses a current-culture comparison. A null title counts as not an intention, so it
            // gets the prefix.
            return title?.StartsWith(i18n.Intention, System.StringComparison.CurrentCulture) ?? false;
        }
    }
}
