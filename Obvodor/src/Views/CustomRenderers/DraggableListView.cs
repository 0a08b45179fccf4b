using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// List whose platform renderer lets rows be reordered by dragging.
    /// </summary>
    public class DraggableListView : ListView
    {
    }
}
