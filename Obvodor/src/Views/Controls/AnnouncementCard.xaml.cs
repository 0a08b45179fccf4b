/*
 * Code-behind for a tappable frame that hands the current global announcement's deep link to the
 * app's local deep-link handler.
 */
using System;

using Xamarin.Forms;
using Obvodor.Resources;

namespace Obvodor.Views.Controls
{
    public partial class AnnouncementCard : Frame
    {
        public AnnouncementCard()
        {
            InitializeComponent();
            
        }


        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // If no announcement card is set, the handler receives null.
            App.OnLocalDeepLinkReceived(App.State.Globals.AnnouncementCard?.DeepLink);
        }
    }
}
