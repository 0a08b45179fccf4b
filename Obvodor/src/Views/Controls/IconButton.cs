/*
 * A transparent icon-font button with no padding, colored by the PrimaryColor resource, whose
 * width and height follow its font size.
 */
using Obvodor.Resources;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
    public class IconButton : Button
    {
        public IconButton()
        {
            BackgroundColor = Color.Transparent;
            FontFamily = FontAwesome.FontLight;
            this.FontSize = 20;
            Padding = 0;
            SetDynamicResource(Button.TextColorProperty, "PrimaryColor");
        }

        /// <summary>
        /// Runs the parameterless setup first. A null action leaves Command null.
        /// </summary>
        public IconButton(string text, Action action = null) : this()
        {
            this.Text = text;
            Command = action == null ? null : new Command(action);
        }

        new public double FontSize
        {
            get => base.FontSize;
            set
            {
                base.FontSize = value;
                // Gives a square target of 1.8× the font size, so the default of 20 yields 36×36.
                // Setting FontSize through a Button-typed reference skips this resize.
                WidthRequest = FontSize * 1.8;
                HeightRequest = FontSize * 1.8;
            }
        }
    }
}
