/*
 * Shows who reacted to one chat message, newest first, from the message's Reaction subcollection
 * in Firestore. The message itself is pinned above the reactions as a pseudo-reaction. The live
 * query listens only while the page is visible, starting in OnAppearing and stopping in
 * OnDisappearing. With refresh set, the message is reloaded before it is pinned, so the pin
 * reflects the stored copy rather than the one passed in.
 */
using Obvodor.Framework;
using Obvodor.Models.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
    public class ReactionActivityPage : ObvodorPage
    {
        private Message ThisMessage { get; set; }
        private CollectionViewModel<Reaction> ViewModel { get; set; }
        private ListView ReactionsList { get; set; }
        public ReactionActivityPage(Message message, bool refresh = false) : base(false)
        {
            Title = i18n.Reactions;
            ThisMessage = message;
            // The query path comes from the message's own subcollection reference, so only
            // reactions to this message are listed.
            ViewModel = new CollectionViewModel<Reaction>(Framework.Google.Firebase.Firestore)
            {
                ExplicitPath = message.GetSubcollectionRef<Reaction>().GetPath(),
                OrderBy = nameof(Reaction.CreatedAt),
                OrderByDescending = true
            };
            Analytics.TrackEvent("reaction_activity_viewed");
            if (refresh)
            {
                // Refresh is async void and is not awaited, so the constructor finishes and the
                // pin appears after the fetch completes.
                Refresh();
            }
            else
            {
                PinMessage();
            }

            ReactionsList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(ReactionCell)),
                ItemsSource = ViewModel.Items,
                HasUnevenRows = true,
            };
            ReactionsList.ItemTapped += async (sender, e) =>
            {
                // Clearing the selection keeps the tapped row from staying highlighted; the
                // handler awaits nothing.
                ReactionsList.SelectedItem = null;
            };
            Content = ReactionsList;
        }

        async void Refresh()
        {
            // The message is read again by its document path and replaces ThisMessage before
            // pinning.
            var snapshot = await Framework.Google.Firebase.Firestore.GetDocument<Message>(ThisMessage.DocRefPath).GetAsync();
            ThisMessage = snapshot.ModelFromData();
            PinMessage();
        }

        void PinMessage()
        {
            // Prefixing Type with i18n.Message is what lets ReactionCell.IsMessage show this row's
            // text instead of a reaction symbol.
            ViewModel.SetPinnedItem(new Reaction(ThisMessage)
            {
                Type = $"{i18n.Message}: {ThisMessage.Content}",
                CreatedAt = ThisMessage.CreatedAt
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
        }
    }
}
