/*
 * Page for inviting others to a journey. If the follower already has a small group, it shows an
 * InviteLinkView for that group's chat. Otherwise it shows the create view, whose button opens a
 * ChatEditor for a new chat tied to this journey. When that chat is saved, this page removes
 * itself from the navigation stack.
 */
using System;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Views.Chats;
using Obvodor.Views.Controls;
using Obvodor.Views.Invites;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Journeys
{
    public partial class JourneyInvitePage : ContentPage
    {
        Journey ThisJourney { get; set; }
        Follower OurFollower { get; set; }

        public JourneyInvitePage(Journey journey, Follower follower)
        {
            InitializeComponent();
            ThisJourney = journey;
            OurFollower = follower;
            BindingContext = journey;
            CreateChatButton.Clicked += CreateChatButton_Clicked;
            createView.IsVisible = !OurFollower.HasSmallGroup;
            if (OurFollower.HasSmallGroup)
            {
                inviteView.IsVisible = true;
                inviteView.Content = new InviteLinkView(ThisJourney, OurFollower.ChatId);
            }
        }

        void CreateChatButton_Clicked(object sender, EventArgs e)
        {
            var page = new ChatEditor(new Chat { ActiveJourney = new JourneyStub(ThisJourney) });
            page.ChatSaved += ChatSaved;
            Navigation.PushAsync(page);
        }

        void ChatSaved(object sender, ChatEditor.ChatSavedArgs e)
        {
            Navigation.RemovePage(this);
        }
    }
}
