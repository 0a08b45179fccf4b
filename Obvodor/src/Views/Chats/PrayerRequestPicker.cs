/*
 * A popup for choosing or creating an intention and posting it as an "Intention" message into the
 * parent model's Message subcollection. Typing reruns a search over the signed-in user's
 * intentions with a case-insensitive substring match. When the box is not blank, a create row with
 * id "new" is added at the end. Tapping an existing row sends it straight away. Tapping the create
 * row asks whether to keep the text as a personal intention or as an archived one, saves it, then
 * sends it. Sending closes every popup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Components;
using Obvodor.Views.Prayers;
using Mivitor.Xampfire.Firestore.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
    public class PrayerRequestPicker : PopupPage
    {
        #region Properties

        SearchBar Search { get; set; }
        ListView IntentionsList { get; set; }
        BaseModel ParentModel { get; set; }
        StackLayout MainLayout { get; set; }

        #endregion

        #region Constructors

        const double PickerHeight = 400;
        const double EntryHeight = 80;

        public PrayerRequestPicker(BaseModel parent) : base(true)
        {
            ParentModel = parent;
            Title = i18n.PrayerRequest;

            #region 1) IntentionList - Search elements

            IntentionsList = new ListView {
                ItemTemplate = new DataTemplate(typeof(SearchResultCell)),
                HasUnevenRows = true,
            };
            IntentionsList.SetDynamicResource(BackgroundColorProperty, "SecondaryBackgroundColor");

            Search = new SearchBar {
                Placeholder = i18n.SearchOrCreateIntention
            };
            Search.SetDynamicResource(BackgroundColorProperty, "SecondaryBackgroundColor");
            var searchCommand = new Command(async () => 
            {
                var intentions = App.Instance.AuthManager.IntentionsViewModel.Items.ToList();
                if (!string.IsNullOrWhiteSpace(Search.Text))
                {
                    // Both sides are upper-cased, so typing "mom" matches a request such as "Pray
                    // for Mom"; each item is cast to Intention, so the list is expected to hold
                    // only intentions.
                    intentions = intentions.Where(i => ((Intention)i).Request.ToUpper().Contains(Search.Text.ToUpper())).ToList();
                }
                var searchResults = intentions.Select(i =>
                {
                    var intention = (Intention)i;
                    return new SearchResult
                    {
                        Id = intention.Id,
                        Title = intention.Request,
                        Query = Search.Text,
                    };
                }).ToList();

                // we add the option to create intention at the bottom of list
                if (!string.IsNullOrWhiteSpace(Search.Text))
                {
                    // The row's own text becomes its Query, and the id "new" is what the tap
                    // handler checks to take the create path instead of sending.
                    var newIntentionResult = "🙏 " + i18n.Add + " '" + Search.Text + "'";
                    searchResults.Add(new SearchResult
                    {
                        Id = "new",
                        Title = newIntentionResult,
                        Query = newIntentionResult,
                    });
                }

                IntentionsList.ItemsSource = searchResults;
            });

            Search.TextChanged += (o,e) => 
            {
                // The argument is ignored by the command, which reads Search.Text directly.
                searchCommand.Execute(e.NewTextValue);
            };
            IntentionsList.ItemTapped += async (o, e) =>
            {
                var result = (SearchResult)e.Item;
                if (result.Id == "new")
                {
                    AddIntention();
                    return;
                }

                // Only the id and request text are carried over, since that is all a search result
                // holds.
                var intention = new Intention
                {
                    Id = result.Id,
                    Request = result.Title,
                };
                await SendIntention(intention);
            };

            // Running once with an empty box fills the list with all intentions and no create row.
            searchCommand.Execute(null);

            #endregion
            
            // UI: Main layout:
            MainLayout = new StackLayout
            {
                Children =
                {
                    Search,
                    IntentionsList,
                },
                HeightRequest = PickerHeight,
            };

            Content = MainLayout;
        }

        async Task SendIntention(Intention intention)
        {
            var message = new Message(App.State.AuthUser)
            {
                TypeSourceId = intention.Id,
                Content = intention.Request,
                Type = "Intention",
            };

            // The message is passed by ref, so the add call can update the local variable; closing
            // the popups waits until the add has finished.
            await ParentModel.GetSubcollectionRef<Message>().AddAsync(ref message);
            await PopupNavigation.Instance.PopAllAsync();

            // The event name is built from the parent's type name, so a parent of type Group would
            // log "group_intention_sent".
            Analytics.TrackEvent(ParentModel.GetType().Name.ToLower() + "_intention_sent");
        }

        async void AddIntention()
        {
            // Search is disabled before the awaited prompt below, so repeat taps on the create row
            // return here instead of creating a second intention.
            if (string.IsNullOrWhiteSpace(Search.Text) || Search.IsEnabled == false)
                return;

            Search.IsEnabled = false;

            Intention intention;
            // Yes keeps the text as a regular Intention; No saves it as an ArchivedIntention.
            // Either way it is upserted and then sent.
            if (await App.CurrentPage.DisplayAlert(i18n.AddIntention, i18n.AddPersonalIntentionPrompt, i18n.Yes, i18n.NoThanks))
            {
                intention = new Intention(App.State.AuthUser)
                {
                    Request = Search.Text,
                };
            }
            else
            {
                intention = new ArchivedIntention(App.State.AuthUser)
                {
                    Request = Search.Text,
                };
            }

            await intention.UpsertAsync();
            await SendIntention(intention);
        }

        #endregion
        
        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing the search bar on appear lets the user start typing at once.
            Search.Focus();
        }

        #endregion
    }
}
