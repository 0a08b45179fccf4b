using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Bar of hints the platform renderer shows above the keyboard of a TagAwareEditor (its Hints
    /// and IgnoreKeyboardDismiss properties are declared for this type).
    /// </summary>
    public class HintBar : StackLayout
    {
    }
}
