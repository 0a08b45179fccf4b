/*
 * A list cell showing one label with 10 units of margin, whose text is bound to the given path on
 * the cell's binding context.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class WordWrapTextCell : ViewCell
    {
        public WordWrapTextCell(string bindingPath)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand, 
                Margin = 10,
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            View = label;
        }
    }
}
