using System.Windows.Input;
using Xamarin.Forms;

namespace Obvodor.ViewModels.PrayerFeeds
{
    /// <summary>
    /// What a feed tab shows while it has nothing to list: an icon (a Font Awesome glyph name), a
    /// title, details and an optional button.
    /// </summary>
    public class EmptyFeedDetails : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(EmptyFeedDetails), default(bool));

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public string Title { get; set; }

        public string Details { get; set; }

        public string Icon { get; set; }

        public Color IconColor { get; set; }

        public ICommand ButtonCommand { get; set; }

        public string ButtonText { get; set; }
    }
}
