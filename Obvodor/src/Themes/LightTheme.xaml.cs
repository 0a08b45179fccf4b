/*
 * Resource dictionary whose entries are loaded from its XAML at runtime, since XAML compilation is
 * skipped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Themes
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
