/*
 * Keeps a button's corners fully rounded by setting the corner radius to half its height whenever
 * its allocated size changes.
 */
using System.ComponentModel;
using Obvodor.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class PillButton : BaseButton
    {
        double LastWidth = 0;
        double LastHeight = 0;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (LastWidth.IsApproximatelyEqualTo(width) == false ||
                LastHeight.IsApproximatelyEqualTo(height) == false)
            {
                // The cast truncates before dividing, so a height of 45.7 becomes 45 and then an
                // integer radius of 22.
                CornerRadius = (int)height / 2;
                LastWidth = width;
                LastHeight = height;
            }
        }
    }
}
