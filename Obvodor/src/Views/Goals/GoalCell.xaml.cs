/*
 * Builds a list cell whose layout comes from its compiled XAML markup.
 */
using Obvodor.Views.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Goals
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class GoalCell : ViewCell
  {
    public GoalCell()
    {
      InitializeComponent();
    }
  }
}
