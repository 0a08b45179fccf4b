/*
 * A large thin-font label, centered horizontally and top-aligned under a 40-unit top margin,
 * colored by the SecondaryTextColor resource. Its text may be null and set later.
 */
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class EmptyListLabel : Label
    {
        public EmptyListLabel(string text = null)
        {
            Text = text;
            FontFamily = ObvodorFont.DeviceThinFont;

            FontSize = 24;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Start;
            Margin = new Thickness(20, 40, 20, 20);
            SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
        }
    }
}
