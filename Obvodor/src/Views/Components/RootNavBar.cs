/*
 * Lays out a horizontal top bar in three parts: a 40-wide left slot, a centered title and a
 * 40-wide right slot. The title is the logo label unless the caller passes its own view. Callers
 * place buttons by assigning NavBarItems to LeftButton or RightButton, which set the content of
 * the matching slot.
 */
using Obvodor.Framework;
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class RootNavBar : StackLayout
    {
        const double ButtonWidth = 40;

        /// <summary>
        /// Reads back null when the slot is empty or holds something other than a NavBarItem.
        /// </summary>
        public NavBarItem LeftButton
        {
            set { LeftView.Content = value; }
            get { return LeftView.Content as NavBarItem; }
        }
        public NavBarItem RightButton
        {
            set { RightView.Content = value; }
            get { return RightView.Content as NavBarItem; }
        }

        private ContentView LeftView { get; set; }
        private ContentView RightView { get; set; }
        /// <summary>
        /// Set only when no title view is supplied; otherwise it stays null.
        /// </summary>
        private Label Title { get; set; }

        public RootNavBar(View titleView = null)
        {
            Orientation = StackOrientation.Horizontal;

            // Both side slots get the same width, so the expanding title stays centered even when
            // only one side holds a button.
            LeftView = new ContentView { 
                WidthRequest = ButtonWidth
            };

            Children.Add(LeftView);

            if(titleView == null)
            { 
                Title = new Label
                {
                    Text = ObvodorFont.ObvodorLogo,
                    FontFamily = ObvodorFont.Font,
                    FontSize = 26,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // A dynamic resource lets the color follow a later replacement of the resource,
                // such as a theme switch.
                Title.SetDynamicResource(Label.TextColorProperty, "NavigationBarTextColor");
                Children.Add(Title);
            }
            else
            {
                Children.Add(titleView);
            }

            RightView = new ContentView {
                WidthRequest = ButtonWidth
            };

            Children.Add(RightView);
        }
    }
}
