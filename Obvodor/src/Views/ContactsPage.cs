/*
 * Lists device contacts by name and number. Tapping a contact opens an SMS or email composer with
 * an invitation text. Loading starts after the constructor sets up the list. IsLoading is raised
 * during the load and cleared whether the load succeeds or throws.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Components;
using System.Collections.ObjectModel;
using Obvodor.Views.Controls;
using Obvodor.Injections;
using Contact = Obvodor.Models.Contact;

namespace Obvodor.Views
{
    public class ContactsPage : ObvodorPage
    {

        #region Private Properties

        private ListView ContactsListView { get; set; }
        private ObservableCollection<Contact> Contacts { get; set; }

        #endregion

        #region Constructors

        public ContactsPage() : base(false)
        {
            Title = "Contacts";

            // ContactsListView
            ContactsListView = new ListView() { ItemTemplate = new DataTemplate(() => new DetailCell(nameof(Contact.Name), nameof(Contact.Number))) };
            ContactsListView.ItemTapped += (sender, e) => {
                var contact = e.Item as Contact;
                // The number takes precedence. The email composer opens only when the number is
                // blank or whitespace, and a contact with neither does nothing. The compose task
                // is not awaited.
                if (!string.IsNullOrWhiteSpace(contact.Number))
                {
                    Sms.ComposeAsync(new SmsMessage("You should try Obvodor!", contact.Number));
                }
                else if (!string.IsNullOrWhiteSpace(contact.Email))
                {
                    Email.ComposeAsync(new EmailMessage("Try Obvodor", "You should do it", contact.Email));
                }
            };

            Content = ContactsListView;

            // This runs async void from the constructor, so the list stays empty until loading
            // finishes, or for good if loading fails.
            Init();
        }

        private async void Init()
        {
            IsLoading = true;
            try
            {
                var contacts = await DependencyService.Get<IContacts>().GetContactListAsync();
                // The result is copied into a new ObservableCollection, which becomes the list's
                // items source. Until this line the list has no items source.
                Contacts = new ObservableCollection<Contact>(contacts);
                ContactsListView.ItemsSource = Contacts;
            }
            catch (Exception)
            {
                // Loading failed; the list stays empty.
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

    }
}
