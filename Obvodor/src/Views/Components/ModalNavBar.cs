/*
 * Builds a bar for modal pages with a left button, a centred title and a right button. The
 * constructor creates the three controls, colours their text from the "NavigationBarTextColor"
 * theme resource, and places them in the three columns of a single star row. The public properties
 * hold these same instances, so callers can change their text or handle their clicks after
 * construction.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Extensions;
using Obvodor.ViewModels;
using Obvodor.Resources;

namespace Obvodor.Views.Components
{
    public class ModalNavBar : Grid
    {
        /// <summary>
        /// Used only to size the two side columns, at 90 units each. The buttons themselves get no
        /// width request.
        /// </summary>
        const double ButtonWidth = 40;

        /// <summary>
        /// Assigning new controls to these properties does not replace the children already placed
        /// in the grid.
        /// </summary>
        public Button LeftButton { get; set; }
        public Button RightButton { get; set; }
        public Label TitleLabel { get; set; }

        public ModalNavBar(string leftButtonText, string titleText, string rightButtonText)
        {
            // Start alignment keeps the button at the outer edge of its column. The transparent
            // background leaves only the text showing.
            LeftButton = new Button()
            {
                Text = leftButtonText,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent
            }.DynamicResource(Button.TextColorProperty, "NavigationBarTextColor");

            TitleLabel = new Label()
            {
                Text = titleText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            }.DynamicResource(Label.TextColorProperty, "NavigationBarTextColor");

            // End alignment mirrors the left button, pinning this one to the right edge.
            RightButton = new Button()
            {
                Text = rightButtonText,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            }.DynamicResource(Button.TextColorProperty, "NavigationBarTextColor");

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Both side columns are 2 × 40 + 10 = 90 units, so the star middle column, and with it
            // the title, stays centred whatever the button texts are.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ButtonWidth *2 + 10) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ButtonWidth * 2 + 10) });

            // Grid's Children.Add takes the column before the row, so these place the views in
            // columns 0, 1 and 2 of row 0.
            Children.Add(LeftButton, 0, 0);
            Children.Add(TitleLabel, 1, 0);
            Children.Add(RightButton, 2, 0);
        }
    }
}
