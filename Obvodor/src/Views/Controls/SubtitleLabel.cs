/*
 * A label whose text color tracks the theme's subtitle color resource.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class SubtitleLabel : Label
    {
        public SubtitleLabel()
        {
            SetDynamicResource(Label.TextColorProperty, "SubtitleColor");
        }
    }
}
