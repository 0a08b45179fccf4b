/*
 * A popup where the user picks a prayer to say for a chat message, then records that as a Plog.
 * Three tiles look up their prayer id in the global prayers index by localized title, and a fourth
 * sends no prayer at all. The chosen tile builds a Plog from the message's author, intention and
 * path plus the seconds spent on the popup, and raises Prayed with it. It then writes the Plog
 * under the message, bumps the user's local reaction count when a chat page is showing, and closes
 * all popups. Viewing time builds up through UpdateDuration, which OnAppearing, the tap and
 * OnDisappearing all drive from a shared start time.
 */
using System;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Mivitor.Xampfire.Firestore.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Linq;

namespace Obvodor.Views.Chats
{
    public class PrayReactionPage : PopupPage
    {
        #region PrayedEventArgs

        /// <summary>
        /// Payload for Prayed: the message prayed over and the Plog built for it.
        /// </summary>
        public class PrayedEventArgs : EventArgs
        {
            public Message Message { get; set; }
            public Plog Plog { get; set; }
        }

        #endregion

        #region Properties

        Message ThisMessage { get; set; }
        DateTime ViewingStartedAt { get; set; }
        /// <summary>
        /// Total seconds the popup has been visible, summed across appear and disappear cycles by
        /// UpdateDuration.
        /// </summary>
        double DurationOnPage { get; set; }

        public event EventHandler<PrayedEventArgs> Prayed;
        
        #endregion

        #region Constructor

        public PrayReactionPage(Message message) : base(true)
        {
            ThisMessage = message;

            // Matching is by the localized title, so each tile finds its id only if the index
            // values use the same language strings as i18n.
            var ourFather = App.State.Globals.PrayersIndex.FirstOrDefault(p => p.Value == i18n.OurFatherTitle);
            var hailMary = App.State.Globals.PrayersIndex.FirstOrDefault(p => p.Value == i18n.HailMaryTitle);
            var gloryBe = App.State.Globals.PrayersIndex.FirstOrDefault(p => p.Value == i18n.GloryBeTitle);

            var ourFatherTile = new Tile(i18n.OurFatherTitle, ObvodorFont.Bible, () => {
                PrayerSent(new Prayer
                {
                    Id = ourFather.Key,
                    Title = i18n.OurFatherTitle,
                });
            });
            var hailMaryTile = new Tile(i18n.HailMaryTitle, ObvodorFont.Rosary, () => {
                PrayerSent(new Prayer
                {
                    Id = hailMary.Key,
                    Title = i18n.HailMaryTitle,
                });
            });
            var gloryBeTile = new Tile(i18n.GloryBeTitle, ObvodorFont.Cross, () => {
                PrayerSent(new Prayer
                {
                    Id = gloryBe.Key,
                    Title = i18n.GloryBeTitle,
                });
            });
            // The Other tile passes no prayer, so the Plog's PrayerId and PrayerTitle end up null.
            var otherTile = new Tile(i18n.Other, ObvodorFont.Pray, () => {
                PrayerSent();
            });

            // A two-by-two grid with equal star rows and columns, so each of the four tiles gets a
            // quarter of the area.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 150,
                HeightRequest = 250,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)}
                }
            };
            grid.Children.Add(ourFatherTile, left: 0, top: 0);
            grid.Children.Add(hailMaryTile,  left: 1, top: 0);
            grid.Children.Add(gloryBeTile,  left: 0, top: 1);
            grid.Children.Add(otherTile,     left: 1, top: 1);

            var label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = i18n.PrayWithSincerity,
            };

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    label,
                    grid
                }
            };

            Content = layout;
        }

        #endregion

        #region Methods

        async void PrayerSent(Prayer prayer = null)
        {
            // Updating first makes Duration include the time up to this tap, not just up to the
            // last appear.
            UpdateDuration();

            var plog = new Plog(App.State.AuthUser)
            {
                RecipientId = ThisMessage.UserId,
                RecipientName = ThisMessage.UserName,
                RecipientThumbnail = ThisMessage.UserThumbnail,
                IntentionId = ThisMessage.TypeSourceId,
                SourcePath = ThisMessage.DocRefPath,
                Duration = DurationOnPage,
                PrayerId = prayer?.Id,
                PrayerTitle = prayer?.Title,
            };
            // Handlers get the Plog as built here, before it is written to Firestore.
            Prayed?.Invoke(this, new PrayedEventArgs
            {
                Message = ThisMessage,
                Plog = plog,
            });

            Analytics.TrackEvent("plog_prayed_reaction");
            Analytics.TrackEvent("plog_prayed");
            // The Plog is passed by ref, so the add call can update the local variable.
            await ThisMessage.GetSubcollectionRef<Plog>().AddAsync(ref plog);

            // The in-memory reaction count is only updated when a chat page is current; otherwise
            // only the Firestore write happens.
            var chatPage = App.CurrentPage as ChatPage;
            if (chatPage != null)
            {
                // With no entry for this user, TryGetValue leaves lastReaction at its default of
                // zero, so a first reaction stores 1 and a second stores 2.
                ThisMessage.PlogsIndex.TryGetValue(App.State.AuthUser.Id, out var lastReaction);
                ThisMessage.PlogsIndex[App.State.AuthUser.Id] = lastReaction + 1;
                chatPage.ViewModel.UpdateItem(ThisMessage);
            }

            // This closes every popup on the stack, not just this one.
            await PopupNavigation.Instance.PopAllAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewingStartedAt = DateTime.Now;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UpdateDuration();
        }

        private void UpdateDuration()
        {
            // For example, if the page appears at 0 s and a tile is tapped at 12.5 s, 12.5 is
            // added and the start moves to now, so the later disappear call adds only the few
            // seconds after the tap.
            DurationOnPage += (DateTime.Now - ViewingStartedAt).TotalSeconds;
            ViewingStartedAt = DateTime.Now;
        }
        #endregion
    }
}
