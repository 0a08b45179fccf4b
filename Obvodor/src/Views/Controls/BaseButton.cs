/*
 * Shared button look: corners rounded by 5, and a border 2 wide that stays transparent unless
 * BorderColor is set.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class BaseButton : Button
    {
        public BaseButton()
        {
            CornerRadius = 5;
            BorderWidth = 2;
            BorderColor = Color.Transparent;
        }
    }
}
