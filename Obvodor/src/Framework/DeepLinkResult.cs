/*
 * Holds the outcome of resolving a link: the resulting page, if any, and whether it may be
 * launched.
 */
using Xamarin.Forms;

namespace Obvodor.Framework
{
    public class DeepLinkResult
    {
        public string Url { get; set; }
        /// <summary>
        /// Derived, so it is true exactly when Page is set.
        /// </summary>
        public bool Success => Page != null;
        public Page Page { get; set; }
        public bool IsLaunchable { get; set; }

        public DeepLinkResult()
        {
            IsLaunchable = true;
        }
    }
}
