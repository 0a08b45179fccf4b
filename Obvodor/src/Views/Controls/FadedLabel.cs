/*
 * A label whose text color follows the FadedTextColor resource dynamically.
 */
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class FadedLabel : Label
    {
        public FadedLabel()
        {
            SetDynamicResource(Label.TextColorProperty, "FadedTextColor");
        }
    }
}
