using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// Scroll view whose platform renderer hides the scroll bars.
    /// </summary>
    public class ScrollBarDisabledScrollView : ScrollView
    {
    }
}
