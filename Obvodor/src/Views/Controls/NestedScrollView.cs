/*
 * Derives from ScrollView and adds nothing beyond an empty public constructor.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class NestedScrollView : ScrollView
    {
        public NestedScrollView() { }
    }
}
