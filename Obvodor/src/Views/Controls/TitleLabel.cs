/*
 * A label whose text color tracks the theme's title color resource.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class TitleLabel : Label
    {
        public TitleLabel()
        {
            SetDynamicResource(Label.TextColorProperty, "TitleColor");
        }
    }
}
