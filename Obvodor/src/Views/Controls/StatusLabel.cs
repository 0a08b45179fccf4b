/*
 * A bold 14-point label in the faded theme text color, with optional initial text.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class StatusLabel : Label
    {
        public StatusLabel(string text = null)
        {
            Text = text;
            FontAttributes = FontAttributes.Bold;
            FontSize = 14;
            SetDynamicResource(Label.TextColorProperty, "FadedTextColor");
        }
    }
}
