/*
 * A cached image whose width and height are both set to one size and which is drawn through a
 * circle transformation, so the picture appears cropped to a circle.
 */
using FFImageLoading.Transformations;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class ImageCircle : FFImageLoading.Forms.CachedImage
    {
        /// <summary>
        /// Uses a default of 40 for both width and height.
        /// </summary>
        public ImageCircle() : this(40) { }

        public ImageCircle(double size)
        {
            WidthRequest = HeightRequest = size;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Transformations = new List<FFImageLoading.Work.ITransformation>
            {
                new CircleTransformation()
            };
        }
    }
}
