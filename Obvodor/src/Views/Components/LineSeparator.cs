/*
 * Draws a one-unit-high horizontal rule whose colour follows the "InboundChatBubbleColor"
 * resource.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class LineSeparator : BoxView
    {
        public LineSeparator()
        {
            HeightRequest = 1;
            SetDynamicResource(BackgroundColorProperty, "InboundChatBubbleColor");
        }
    }
}
