/*
 * A Xamarin.Forms view showing an icon label beside a button, both filled from constructor
 * arguments.
 */
using Xamarin.Forms;

namespace Obvodor.Views.OnBoarding
{
	public partial class LoginWithButton : ContentView
	{
		public LoginWithButton ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so Icon and Button exist before they
        /// are set.
        /// </summary>
        public LoginWithButton(string icon, string title, string fontFamily = null, Command command = null) : this()
        {
            Icon.Text = icon;
            // A null font family leaves the icon's existing font unchanged.
            if (fontFamily != null)
                Icon.FontFamily = fontFamily;
            Button.Text = title;
            Button.Command = command;
        }
    }
}
