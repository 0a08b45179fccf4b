/*
 * A list cell whose view is an empty StackLayout, giving a blank row.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
  public class SpacerCell : ViewCell
  {
    public SpacerCell()
    {
      View = new StackLayout();
    }
  }
}
