// Stand-in for the Xamarin.FFImageLoading.Forms package: CachedImage is a Xamarin.Forms Image (Source,
// Aspect, IsLoading) that also carries FFImageLoading's fade setting and its transformations.
using System.Collections.Generic;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
        public bool FadeAnimationEnabled { get; set; } = true;

        /// <summary>
        /// Applied in order to the loaded picture.
        /// </summary>
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        /// <summary>
        /// Names the transformation in the image cache key.
        /// </summary>
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Crops the picture to the largest centred circle.
    /// </summary>
    public class CircleTransformation : Work.ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
