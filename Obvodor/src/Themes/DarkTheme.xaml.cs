/*
 * Resource dictionary filled from its paired XAML, which is parsed at runtime rather than
 * compiled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Themes
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
