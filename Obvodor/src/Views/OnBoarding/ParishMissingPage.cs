/*
 * Shows a popup form that asks for a parish name and address; ParishPickerPage opens it when the
 * user's parish is missing. Done checks that both fields contain non-whitespace text, raises
 * ParishEntered with their values and closes the popup. Cancel closes the popup without raising
 * anything.
 */
using System;
using Obvodor.Framework;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Obvodor.Views.OnBoarding {
    public class ParishMissingPage : Obvodor.Views.Components.PopupPage {
        private readonly Thickness InputSpacing = new Thickness(0, 10, 0, 0);

        /// <summary>
        /// ParishCity holds the text of the address field, not a separately entered city.
        /// </summary>
        public class MissingParishEnteredArgs : EventArgs {
            public string ParishName { get; set; }
            public string ParishCity { get; set; }
        }

        private Label TitleLabel { get; set; }
        private Entry ParishNameEntry { get; set; }
        private Entry ParishAddressEntry { get; set; }
        private PrimaryButton DoneButton { get; set; }
        private PrimaryButton CancelButton { get; set; }

        /// <summary>
        /// Raised once for each Done tap that passes validation. ParishPickerPage turns the values
        /// into a new Group.
        /// </summary>
        public event EventHandler<MissingParishEnteredArgs> ParishEntered;

        public ParishMissingPage() : base(true) {
            TitleLabel = new StatusLabel(i18n.MissingParishInstructions);

            ParishNameEntry = new Entry() {
                Margin = InputSpacing,
                ReturnType = ReturnType.Next,
                Placeholder = i18n.ParishName
            };

            ParishAddressEntry = new Entry() {
                Margin = InputSpacing,
                ReturnType = ReturnType.Done,
                Placeholder = i18n.ParishAddress
            };

            DoneButton = new PrimaryButton {
                Margin = InputSpacing,
                Text = i18n.Done,
                Command = new Command(DoneClicked)
            };

            CancelButton = new PrimaryButton(true) {
                Margin = InputSpacing,
                Text = i18n.Cancel,
                BorderColor = Color.Transparent,
                Command = new Command(() => PopupNavigation.Instance.PopAsync())
            };

            Content = new StackLayout() {
                Children = { TitleLabel, ParishNameEntry, ParishAddressEntry, DoneButton, CancelButton }
            };
        }

        private void DoneClicked() {
            // A blank or whitespace-only value in either entry blocks submission with an alert and
            // keeps the popup open.
            if (String.IsNullOrWhiteSpace(ParishNameEntry.Text) || String.IsNullOrWhiteSpace(ParishAddressEntry.Text)) {
                this.DisplayAlert(i18n.IncompleteFormTitle, i18n.IncompleteForm, i18n.Ok);
            } else {
                ParishEntered?.Invoke(this, new MissingParishEnteredArgs() {
                    ParishName = ParishNameEntry.Text,
                    ParishCity = ParishAddressEntry.Text
                });

                // The event is raised before the pop, so its handlers run while this popup is
                // still on the popup stack.
                PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
