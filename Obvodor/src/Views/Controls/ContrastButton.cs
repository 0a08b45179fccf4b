/*
 * Button colours come from theme resources set with SetDynamicResource, so they follow resource
 * changes. Outline style has a transparent fill with text and border in PrimaryTextColor. Filled
 * style uses InvertedPrimaryTextColor behind PrimaryTextColor text.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class ContrastButton : BaseButton
    {
        public ContrastButton(bool outline = false)
        {
            if (outline)
            {
                BackgroundColor = Color.Transparent;
                SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
                SetDynamicResource(Button.BorderColorProperty, "PrimaryTextColor");
            }
            else
            {
                SetDynamicResource(VisualElement.BackgroundColorProperty, "InvertedPrimaryTextColor");
                SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            }
        }
    }
}
