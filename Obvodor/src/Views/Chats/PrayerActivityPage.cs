/*
 * A page listing prayer-activity Plogs for an intention, newest first, with a synthetic Plog
 * pinned at the top that shows the intention's text. Given an intention, it queries every Plog
 * whose intentionId matches. Given a message, it reads the message's own Plog subcollection and
 * turns the message into an Intention for the pinned row. It can optionally reload the full
 * message from Firestore first. The view model listens for live updates only while the page is on
 * screen.
 */
using System;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Obvodor.Models;
using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Chats;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Views.Components;

namespace Obvodor.Views.Chats
{
    public class PrayerActivityPage : ObvodorPage
    {
        #region Properties

        private Intention ThisIntention { get; set; }
        private CollectionViewModel<Plog> ViewModel { get; set; }
        private ListView PlogsList { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the shared list UI; the other constructors chain to this one and must set
        /// ViewModel before the page appears, since OnAppearing and OnDisappearing use it.
        /// </summary>
        public PrayerActivityPage() : base(false)
        {
            Title = i18n.PrayerActivity;

            PlogsList = new ListView {
                ItemTemplate = new DataTemplate(typeof(PlogCell)),
                HasUnevenRows = true,
            };
            PlogsList.ItemTapped += async (o, e) =>
            {
                // Clearing the selection after each tap keeps no row highlighted; taps otherwise
                // do nothing.
                PlogsList.SelectedItem = null;
            };

            Analytics.TrackEvent("intention_activity_viewed");
            Content = PlogsList;
        }

        public PrayerActivityPage(Intention intention) : this()
        {
            // Intention mode filters across the whole collection on intentionId and sorts results
            // locally by CreatedAt, newest first.
            ViewModel = new CollectionViewModel<Plog>(
            Firebase.Firestore,
            new WhereClause("intentionId", "==", intention.Id))
            {
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                SortLocally = true,
            };

            PlogsList.ItemsSource = ViewModel.Items;

            ThisIntention = intention;

            PinIntention();
        }

        public PrayerActivityPage(Message message, bool fetchMessage = false) : this()
        {
            // Message mode points the view model at the message's Plog subcollection path, so no
            // where clause is needed.
            ViewModel = new CollectionViewModel<Plog>(Firebase.Firestore)
            {
                ExplicitPath = message.GetSubcollectionRef<Plog>().GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
            };

            PlogsList.ItemsSource = ViewModel.Items;

            if (fetchMessage)
            {
                // The fetch is asynchronous, so the pinned intention row appears only once the
                // stored message has loaded.
                FetchMessage(message);
            }
            else
            {
                MessageToIntention(message);
            }
        }

        #endregion

        #region Methods

        async void FetchMessage(Message messageStub)
        {
            var documentSnapshot = await Firebase.Firestore.GetDocument<Message>(messageStub.DocRefPath).GetAsync();
            var message = documentSnapshot.ModelFromData();

            MessageToIntention(message);
        }

        void MessageToIntention(Message message)
        {
            ThisIntention = new Intention
            {
                Request = message.Content,
                CreatedAt = message.CreatedAt,
                AuthorId = message.UserId,
                AuthorName = message.UserName,
                AuthorThumbnail = message.UserThumbnail,
            };
            // Giving the intention the message's id ties the pinned row to that message.
            ThisIntention.SetId<Intention>(message.Id);

            PinIntention();
        }

        void PinIntention()
        {
            // The pinned Plog shows "Intention: " plus the request text and takes the intention's
            // creation time.
            ViewModel.SetPinnedItem(new Plog(ThisIntention)
            {
                PrayerTitle = i18n.Intention + ": " + ThisIntention.Request,
                CreatedAt = ThisIntention.CreatedAt,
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

        #endregion
    }
}
