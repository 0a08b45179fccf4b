/*
 * A frame that keeps itself circular: on each new allocation it squares to the larger side,
 * rounding the radius down as in CircleButton.
 */
using System;
using System.ComponentModel;
using Obvodor.Extensions;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class CircleFrame : Frame
    {
        private double LastWidth;
        private double LastHeight;

        public const double DefaultSize = 50;

        public CircleFrame()
        {
        }

        /// <summary>
        /// A call with no arguments binds to the empty constructor, which sets no size requests, so
        /// this one runs only when a size is passed.
        /// </summary>
        public CircleFrame(double size = DefaultSize)
        {
            WidthRequest = size;
            HeightRequest = size;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only reacts to a changed allocation, which keeps its own size requests from
            // triggering endless relayout.
            if (!LastWidth.IsApproximatelyEqualTo(width) || !LastHeight.IsApproximatelyEqualTo(height))
            {
                double size = Math.Max(width, height);
                WidthRequest = size;
                HeightRequest = size;
                CornerRadius = (int)size / 2;

                LastHeight = height;
                LastWidth = width;
            }
        }
    }
}
