using Xamarin.Forms;

namespace Obvodor.Views.PrayerFeeds
{
    /// <summary>
    /// One tab of a feed's header row; the selected tab is highlighted.
    /// </summary>
    public class FeedTab : Button
    {
        bool isSelected;

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                SetDynamicResource(TextColorProperty, value ? "HighlightTextColor" : "FadedTextColor");
            }
        }

        public FeedTab()
        {
            BackgroundColor = Color.Transparent;
            IsSelected = false;
        }
    }

    /// <summary>
    /// Header row of the prayer feed page.
    /// </summary>
    public class FeedTabs : StackLayout
    {
        public FeedTabs()
        {
            Orientation = StackOrientation.Horizontal;
        }
    }
}
