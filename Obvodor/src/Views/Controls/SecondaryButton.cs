/*
 * Applies one of two theme styles by resource key, so the button restyles if that style resource
 * is replaced at runtime.
 */
namespace Obvodor.Views.Controls
{
    public class SecondaryButton : BaseButton
    {
        public SecondaryButton(bool outline = false)
        {
            if (outline)
            {
                SetDynamicResource(StyleProperty, "SecondaryButtonOutlineStyle");
            }
            else
            {
                SetDynamicResource(StyleProperty, "SecondaryButtonStyle");
            }
        }
    }
}
