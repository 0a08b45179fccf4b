using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// List whose platform renderer keeps the last rows above the keyboard.
    /// </summary>
    public class KeyboardAwareListView : ListView
    {
        public KeyboardAwareListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
