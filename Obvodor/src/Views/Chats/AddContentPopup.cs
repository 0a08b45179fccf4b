/*
 * Bottom-anchored popup with a single tile. Tapping the tile closes every open popup and opens a
 * PrayerRequestPicker for the model passed to the constructor. The picker gets the same
 * slide-from-bottom animation and secondary theme background as this popup, so the swap looks like
 * one sheet replacing another.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Views.Controls;
using Mivitor.Xampfire.Firestore.Models;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Maths = System.Math;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Chats
{
    public class AddContentPopup : PopupPage
    {
        /// <summary>
        /// Kept only so it can be passed to the PrayerRequestPicker opened from the tile.
        /// </summary>
        BaseModel ParentModel { get; set; }

        public AddContentPopup(BaseModel parent)
        {
            ParentModel = parent;

            var prayRequestButton = new Tile(i18n.AddIntention, Obvodor.Resources.ObvodorFont.Pray, LaunchPrayerRequestPicker)
            {
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 150,
                HeightRequest = 150
            };

            // Colours are bound by resource key, which is the name of the matching
            // Constants.Colors member, so they follow theme changes at runtime.
            prayRequestButton.TitleLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));
            prayRequestButton.Button.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));
            prayRequestButton.Button.SetDynamicResource(Button.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));

            // Slides in from the bottom edge and out to it, taking 400 ms to enter and 200 ms to
            // leave.
            Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom)
            {
                DurationIn = 400,
                DurationOut = 200
            };

            Content = prayRequestButton;
        }

        async void LaunchPrayerRequestPicker()
        {
            // All popups, this one included, are closed before the picker is pushed, so the picker
            // does not stack on top of this popup.
            await PopupNavigation.Instance.PopAllAsync();

            var picker = new PrayerRequestPicker(ParentModel);
            picker.BorderFrame.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));
            picker.BorderFrame.Padding = 0;
            picker.BorderFrame.VerticalOptions = LayoutOptions.End;

            picker.Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom)
            {
                DurationIn = 400,
                DurationOut = 200
            };

            await PopupNavigation.Instance.PushAsync(picker);
        }
    }
}
