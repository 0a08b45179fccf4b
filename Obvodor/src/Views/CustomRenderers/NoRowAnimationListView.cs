using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// List whose platform renderer inserts and removes rows without animation.
    /// </summary>
    public class NoRowAnimationListView : ListView
    {
        public NoRowAnimationListView()
        {
        }

        public NoRowAnimationListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
