/*
 * Shows a feed item and, when its pray reaction is clicked, opens a popup with a chat message
 * built from the bound intention.
 */
using System;
using System.ComponentModel;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Chats;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.PrayerFeeds
{
    [DesignTimeVisible(true)]
    
    public partial class FeedCell : ContentView
    {
        public FeedCell()
        {
            InitializeComponent();
        }

        void PrayReaction_Clicked(object sender, EventArgs e)
        {
            // The cast gives null when the cell is bound to anything other than an Intention, so
            // the click then does nothing.
            var intention = BindingContext as Intention;
            if(intention != null)
            {
                var message = new Message(App.State.AuthUser)
                {TypeSourceId = intention.Id, Content = intention.Request, Type = "Intention"};
                PopupNavigation.Instance.PushAsync(new PrayReactionPage(message));
            } 
        }
    }
}
