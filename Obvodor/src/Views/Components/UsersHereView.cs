/*
 * Shows a small "N here now" pill for the hosting page, backed by a Firestore counter document
 * named after the page type. When the page appears, Init makes sure the counter document exists,
 * adds the signed-in user to its users subcollection, builds the pill and starts listening for
 * counter updates. When the page disappears, Destroy stops listening and removes that user entry.
 * The page drives this by invoking OnParentAppearing and OnParentDisappearing, so every appearance
 * rebuilds the pill and registers the user again.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Resources;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class UsersHereView : ContentView
    {
        /// <summary>
        /// These are plain delegate fields, not events; the owning page must invoke them, and each
        /// invocation runs Init or Destroy.
        /// </summary>
        public EventHandler OnParentAppearing;
        public EventHandler OnParentDisappearing;

        IDocumentReference<Counter> counterRef;
        ICollectionReference<CounterUsers> counterUsersRef;
        string pageId;
        DocumentViewModel<Counter> counterViewModel;

        public UsersHereView(ContentPage page)
        {
            // The page's full type name with dots turned into dashes and lowercased becomes the
            // document id, e.g. "Obvodor.Views.HomePage" gives "obvodor-views-homepage".
            pageId = page.GetType().UnderlyingSystemType.ToString()
                .Replace('.', '-').ToLower();

            // The view never takes taps, so it can sit over other controls without blocking them.
            InputTransparent = true;

            OnParentAppearing += (object sender, EventArgs e) =>
            {
                Init();
            };

            OnParentDisappearing += (object sender, EventArgs e) =>
            {  
                Destroy();
            };
        }

        public async void Init()
        {
            var collection = Obvodor.Framework.Google.Firebase.Firestore.GetCollection<Counter>();
            counterRef = collection.GetDocument(pageId);
            counterUsersRef = counterRef.GetCollection<CounterUsers>();

            counterViewModel = new DocumentViewModel<Counter>(Obvodor.Framework.Google.Firebase.Firestore, pageId);

            try
            {
                // Errors from reading or creating the counter are caught here, so Init still goes
                // on to register the user.
                var snapshot = await counterRef.GetAsync();

                if (!snapshot.Exists)
                {
                    // A missing counter starts at zero, with the page id as its id.
                    var counter = new Counter { Id = pageId, Count = 0 };
                    await collection.AddAsync(ref counter);
                }
            }
            catch (Exception)
            {

            }

            // The entry's id is the user's id, which is also what Destroy passes to GetDocument
            // when it deletes the entry.
            var counterUser = new CounterUsers { Id = App.State.AuthUser.Id };
            await counterUsersRef.AddAsync(ref counterUser);

            var label = new Label
            {
                TextColor = Color.Black,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };

            var dot = new Label
            {
                TextColor = Color.Green,
                FontFamily = FontAwesome.Font,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 8,
                Text = FontAwesome.Circle,
                Margin = new Thickness(0, 0, 4, 0)
            };
            
            // The pill starts fully transparent and fades in only once an update reports at least
            // one user.
            var frame = new Frame
            {
                Opacity = 0,
                BorderColor = Color.LightGray,
                CornerRadius = 10,
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = 4,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(4, 0)
            };

            // For example, a count of 3 sets the text to "3 " followed by the HereNow string and
            // fades the pill in; a count of 0 or less fades it out and leaves the text as it was.
            counterViewModel.Updated += (object sender, DocumentViewModel<Counter>.ModelUpdatedArgs e) =>
            {
                var count = counterViewModel.Model.Count;

                if(count >= 1)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        label.Text = $"{count} {i18n.HereNow}";
                    });

                    frame.FadeTo(1);
                }
                else
                {
                    frame.FadeTo(0);
                }
            };

            counterViewModel.StartListening();

            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            content.Children.Add(dot);
            content.Children.Add(label);

            frame.Content = content;

            Content = frame;

            Margin = 4;
        }

        public void Destroy()
        {
            // The null check covers Destroy running before Init has created the view model.
            counterViewModel?.StopListening();

            // The delete runs on a background task and is not awaited, so Destroy returns without
            // waiting on the network.
            Task.Run(() => {
                return counterUsersRef.GetDocument(App.State.AuthUser.Id).DeleteAsync();
            });
        }
    }
}
