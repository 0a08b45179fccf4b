/*
 * Three fixed image circle sizes as doubles (120, 80 and 40), so Small is a third of XLarge.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Extensions;

namespace Obvodor.Views.Controls
{
    public static class ImageCircleSize
    {
        public const double XLarge = 120.0;
        public const double Large = 80.0;
        public const double Small = 40.0;
    }
}
