/*
 * Builds the intentions tab entirely in code: a paged list of the user's prayer intentions over an
 * empty-state label, plus an entry with a send icon for adding new ones. The list and the page
 * bind to the intentions collection view model held by the auth manager. AddIntention saves
 * through UpsertAsync and does not insert into the list itself. Tapping an item opens it for
 * prayer. Scrolling to the last loaded item requests the next page.
 */
using System;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Resources;
using Obvodor.ViewModels;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Forms;

namespace Obvodor.Views
{
    public class IntentionsPage : TabRootPage
    {
        /// <summary>
        /// Nav bar carrying the play button that starts praying; exposed through NavBarView.
        /// </summary>
        View navBarView;

        Entry IntentionEntry { get; set; }

        /// <summary>
        /// Held by the auth manager rather than created here; it is both the page's binding context
        /// and the list's data source.
        /// </summary>
        CollectionViewModel<Intention> ViewModel => App.Instance.AuthManager.IntentionsViewModel;

        ListView IntentionsList { get; set; }

        public override View NavBarView => navBarView;

        public IntentionsPage()
        {
            var button = new NavBarItem(FontAwesome.Play, StartPraying_Clicked);

            navBarView = new RootNavBar()
            {
                RightButton = button
            };

            Title = i18n.Intentions;
            IconImageSource = "ic_action_pray";

            NavigationPage.SetTitleView(this, new RootNavBar());

            BindingContext = ViewModel;

            ShouldSlideForKeyboard = true;

            var cellTemplate = new DataTemplate(typeof(Components.IntentionViewCell));

            IntentionsList = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = cellTemplate,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The list and the empty label bind to opposite values of IsEmpty, so only one of them
            // is visible at a time.
            IntentionsList.SetBinding(ListView.ItemsSourceProperty, "Items");
			IntentionsList.SetBinding(ListView.IsVisibleProperty, 
                                      "IsEmpty", 
                                      converter: new MutateConverter<bool, bool>(b => !b));
            
            var emptyList = new EmptyListLabel(i18n.IntentionsGetStarted);
			emptyList.SetBinding(EmptyListLabel.IsVisibleProperty, "IsEmpty");

            IntentionsList.ItemTapped += (sender, e) =>
            {
                // Tapping an intention opens a modal prayer page for that single item.
                Navigation.PushModalAsync(new PrayNowPage((Intention)e.Item));
            };
            IntentionsList.ItemSelected += (sender, e) =>
            {
                // Clearing the selection at once keeps the tapped row from staying highlighted.
                IntentionsList.SelectedItem = null;
            };

            IntentionsList.ItemAppearing += (sender, e) =>
            {
                // When the last loaded item comes into view and not everything has been fetched,
                // the next page is requested.
                if (e.Item == ViewModel.Items.LastOrDefault() && !ViewModel.HasFetchedAll)
                    ViewModel.AddPage();
            };

            var absLayout = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Both children fill the whole absolute layout and overlap; the visibility bindings
            // decide which one shows.
            absLayout.Children.Add(emptyList, 
                                   new Rectangle(0, 0, 1, 1), 
                                   AbsoluteLayoutFlags.All);
            absLayout.Children.Add(IntentionsList, 
                                   new Rectangle(0, 0, 1, 1), 
                                   AbsoluteLayoutFlags.All);

            IntentionEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.All),
                ReturnType = ReturnType.Send,
                Placeholder = i18n.EnterIntention
            };
            // Pressing Send on the keyboard and tapping the send icon both run AddIntention.
            IntentionEntry.Completed += AddIntention;

            var SendTextLabel = new Label
            {
                FontFamily = FontAwesome.FontLight,
                Text = FontAwesome.Send,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var sendText = new ContentView {
                WidthRequest = 50,
                Content = SendTextLabel
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += AddIntention;
            sendText.GestureRecognizers.Add(tapGestureRecognizer);

            var fieldLayout = new StackLayout()
            {
                Margin = 10,
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    IntentionEntry,
                    sendText
                }
            };

            Content = new StackLayout
            {
                Children =
                {
                    absLayout,
                    fieldLayout
                }
            };
        }

        /// <summary>
        /// With no intentions the user is asked to add one instead of starting to pray.
        /// </summary>
        void StartPraying_Clicked()
        {
            if (!App.State.Intentions.Any())
            {
                DisplayAlert(i18n.AddIntention, i18n.AddIntentionPrompt, i18n.Ok);
                return;
            }

            IsPraying = true;
        }

        async void AddIntention(object sender, EventArgs e)
        {
            var requestText = IntentionEntry.Text;

            // Blank text is ignored, and IsLoading blocks a second send while one is in progress,
            // e.g. when the keyboard Send and the icon are both used.
            if (String.IsNullOrWhiteSpace(requestText) || IsLoading)
                return;

            var intention = new Intention(App.State.AuthUser);
            intention.Request = requestText;

            Analytics.TrackEvent("intention_added");

            // The entry is disabled during the save; the finally block re-enables it whether or
            // not the save succeeds.
            SetIntentionSending(true);
            try
            {
                await intention.UpsertAsync(false);
            }
            catch (Exception)
            {
                // On failure the method returns before clearing the entry, so the typed request
                // stays for another try; the exception itself is discarded.
                return;
            }
            finally
            {
                SetIntentionSending(false);
            }

            // Reached only after a successful save.
            IntentionEntry.Text = null;
        }

        void SetIntentionSending(bool sending)
        {
            IntentionEntry.IsEnabled = !sending;
            IsLoading = sending;
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes the ListView rebuild its rows from the
        /// current items.
        /// </summary>
        public void Refresh()
        {
            IntentionsList.ItemsSource = null;
            IntentionsList.ItemsSource = ViewModel.Items;
        }
    }
}
