/*
 * Rounds the badge frame into a circle or pill by setting its corner radius to half the allocated
 * width whenever the size changes.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Obvodor.Extensions;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public partial class AchievementBadge : ContentView
    {
        double LastWidth = 0;
        double LastHeight = 0;
        public AchievementBadge()
        {
            InitializeComponent();            
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The width is truncated and halved with integer division, so 75.6 gives a radius of
            // 37; the cached size skips repeated layouts.
            if (!LastWidth.IsApproximatelyEqualTo(width) || !LastHeight.IsApproximatelyEqualTo(height))
            {
                BadgeFrame.CornerRadius = (float)((int)width / 2);

                LastWidth = width;
                LastHeight = height;
            }
        }
    }
}
