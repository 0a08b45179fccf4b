/*
 * Builds the prayer tab as a carousel of three feeds: intentions, events and people, in that
 * order. The add button shows only while the intentions feed is current and opens the intention
 * editor popup. The template selector picks a cell template by the runtime type of each feed item.
 */
using System;
using System.Collections.Generic;
using Obvodor.Models;
using Obvodor.ViewModels.PrayerFeeds;
using Obvodor.Views.Components;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.PrayerFeeds
{
    public partial class PrayerFeedPage : ObvodorPage
    {
        protected override string AppActivity => "intentions";

        private List<PrayerFeedViewModel> TabViewModels { get; set; }

        public PrayerFeedPage() : base(false)
        {
            InitializeComponent();

            Title = Framework.i18n.Pray;
            IconImageSource = "ic_action_pray";

            // The order matters: the add button handler assumes position 0 holds the intentions
            // feed.
            TabViewModels = new List<PrayerFeedViewModel>
            {
                new IntentionsFeedViewModel(),
                new EventsFeedViewModel(),
                new PeopleFeedViewModel()
            };

            Carousel.ItemsSource = TabViewModels;
            Carousel.CurrentItemChanged += Carousel_CurrentItemChanged;
        }

        private void Carousel_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // Keeps the add button hidden on the events and people feeds.
            AddButton.IsVisible = e.CurrentItem is IntentionsFeedViewModel;
        }

        void CircleButton_Clicked(object sender, EventArgs e)
        {
            if (Carousel.Position == 0)
            {
                // Opens the editor popup with a null argument, animated.
                PopupNavigation.Instance.PushAsync(new IntentionEditorPopup(null), true);
            }
        }
    }

    public class PrayerFeedTemplateSelector : DataTemplateSelector
    {
        public DataTemplate IntentionTemplate { get; set; }
        public DataTemplate PersonTemplate { get; set; }
        public DataTemplate EventTemplate { get; set; }

        /// <summary>
        /// Intention, UserProfile and PrayerEvent items get their own templates; any other type
        /// falls back to IntentionTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Intention)
            {
                return IntentionTemplate;

            } else if (item is UserProfile)
            {
                return PersonTemplate;

            } else if (item is PrayerEvent)
            {
                return EventTemplate;
            }

            return IntentionTemplate;
        }
    }
}
