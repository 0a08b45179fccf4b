using System;
using Xamarin.Forms;

namespace Obvodor.Extensions
{
    public static class ColorExtension
    {
        /// <summary>
        /// Factor from -1 to 1: negative scales toward black, positive moves toward white. With
        /// factor -0.2, red 200 becomes 160; with 0.5, it becomes 227.
        /// </summary>
        public static Color Brightness(this Color color, double factor)
        {
            double red = color.R * 255;
            double green = color.G * 255;
            double blue = color.B * 255;

            if (factor < 0)
            {
                factor = 1 + factor;
                red *= factor;
                green *= factor;
                blue *= factor;
            }
            else
            {
                red = (255 - red) * factor + red;
                green = (255 - green) * factor + green;
                blue = (255 - blue) * factor + blue;
            }

            // Components are truncated, not rounded.
            return Color.FromRgb((int)red, (int)green, (int)blue);
        }
        
        /// <summary>
        /// Percentage 0 gives c0 and 1 gives c1. Components are in the 0–1 range, so each
        /// difference is rounded on the 0–255 scale before being added to c0.
        /// </summary>
        public static Color Blend(this Color c0, Color c1, double percentage)
        {
            return Color.FromRgb(Math.Round((c1.R - c0.R) * percentage * 255) / 255.0 + c0.R,
                Math.Round((c1.G - c0.G) * percentage * 255) / 255.0 + c0.G,
                Math.Round((c1.B - c0.B) * percentage * 255) / 255.0 + c0.B);
        }

    }
}
