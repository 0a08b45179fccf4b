/*
 * A TextCell whose title and detail text both follow the SecondaryTextColor resource and update
 * when it changes.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class DynamicTextCell : TextCell
    {
        public DynamicTextCell()
        {
            SetDynamicResource(TextCell.TextColorProperty, "SecondaryTextColor");
            SetDynamicResource(TextCell.DetailColorProperty, "SecondaryTextColor");
        }
    }
}
