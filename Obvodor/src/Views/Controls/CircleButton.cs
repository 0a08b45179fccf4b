/*
 * A round button for Font Awesome glyphs, drawn as white text on light blue. Whenever its
 * allocated size changes, it squares itself to the larger side and sets its corner radius to half
 * of that side.
 */
using System;
using System.ComponentModel;

using Obvodor.Extensions;
using Obvodor.Resources;

using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class CircleButton : BaseButton
    {
        private double LastWidth;
        private double LastHeight;

        public const double DefaultSize = 50;

        public CircleButton()
        {
            TextColor = Constants.Colors.White;
            BackgroundColor = Constants.Colors.LightBlue;
            FontFamily = FontAwesome.Font;
        }

        public CircleButton(string text, double size = DefaultSize)
            : this()
        {
            Text = text;
            WidthRequest = size;
            HeightRequest = size;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Comparing against the last allocation stops the size requests set below from looping
            // once the size settles.
            if (!LastWidth.IsApproximatelyEqualTo(width) || !LastHeight.IsApproximatelyEqualTo(height))
            {
                double size = Math.Max(width, height);
                WidthRequest = size;
                HeightRequest = size;
                // Cast first, then integer division: a side of 45.6 becomes 45 and gives a radius
                // of 22; an allocation of 60 by 40 gives side 60 and radius 30.
                CornerRadius = (int)size / 2;

                LastHeight = height;
                LastWidth = width;
            }

        }
    }
}
