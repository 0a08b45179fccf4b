/*
 * Popup page offering a store rating and links to four social network pages; each tap handler acts
 * on its own and the page holds no state.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Obvodor.Views
{
	public partial class GiveFollowPopup : PopupPage
	{
		public GiveFollowPopup ()
		{
			InitializeComponent ();
		}

		void Rate_Tapped(object sender, EventArgs e)
        {
			// Rating goes through the app's own Environment helper instead of a web link, unlike
			// the four other handlers.
			Obvodor.Environment.LaunchStoreRatingDialog();
        }

		void YouTube_Tapped(object sender, EventArgs e)
        {
			Browser.OpenAsync(new Uri("https://youtube.com/examplebrand?sub_confirmation=1"));
        }

		void Facebook_Tapped(object sender, EventArgs e)
        {
			Browser.OpenAsync(new Uri("https://facebook.com/examplebrand"));
        }

		void Instagram_Tapped(object sender, EventArgs e)
        {
			Browser.OpenAsync(new Uri("https://instagram.com/examplebrand"));
        }

		void Twitter_Tapped(object sender, EventArgs e)
        {
			Browser.OpenAsync(new Uri("https://twitter.com/examplebrand"));
        }
	}
}
