/*
 * A short themed button, 30 units tall with 8 units of side padding, in the inbound chat bubble
 * colors; the text overload runs the parameterless constructor first.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class SlimButton : Button
    {
        public SlimButton()
        {
            SetDynamicResource(BackgroundColorProperty, "InboundChatBubbleColor");
            SetDynamicResource(Button.TextColorProperty, "InboundChatTextColor");

            HeightRequest = 30;
            Padding = new Thickness(8, 0);
        }
        public SlimButton(string text) : this()
        {
            Text = text;
        }
    }
}
