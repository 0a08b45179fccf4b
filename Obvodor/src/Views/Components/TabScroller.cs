/*
 * Shows a row of tab buttons that scrolls sideways with no visible scrollbar; tabs come from the
 * constructor or from later Add calls and are appended in order.
 */
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class TabScroller : ScrollView
    {
        StackLayout Tabs { get; set; }

        public TabScroller(params TabButton[] tabs)
        {
            Orientation = ScrollOrientation.Horizontal;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never;

            Tabs = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(8, 0, 8, 8)
            };

            foreach(var tab in tabs)
            {
                Add(tab);
            }

            Content = Tabs;
        }

        /// <summary>
        /// Tabs added after construction appear at the end of the row, because the stack is already
        /// the scroll content.
        /// </summary>
        public void Add(TabButton tab)
        {
            Tabs.Children.Add(tab);
        }
    }
}
