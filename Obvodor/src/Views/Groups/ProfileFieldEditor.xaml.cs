/*
 * Lists a group's profile fields and edits them through a modal: tapping a row opens it for that
 * field, the add button opens it empty, and its Saved and Deleted events change the group's
 * ProfileFields in place and then store the whole group with UpsertAsync, showing the loading
 * state meanwhile.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Views.Components;
using Plugin.Media;
using Obvodor.Framework;
using Obvodor.Views.Groups;
using Obvodor.Models;
using Obvodor.Models.Groups;

namespace Obvodor.Views.Groups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileFieldEditor : ObvodorPage
	{
        public Group ThisGroup { get; set; }

		public ProfileFieldEditor (Group group) : base(false)
		{
            ThisGroup = group;

			InitializeComponent ();

            Title = i18n.ProfileFields;
            // The list binds to the group's own collection, so the handlers below change the same
            // object the page shows.
            BindingContext = group.ProfileFields;

            FieldsListView.ItemTapped += FieldsListView_ItemTapped;
        }

        void FieldsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var page = new ModifyProfileFieldModal((ProfileField)e.Item, ThisGroup);
            page.Saved += Field_Saved;
            page.Deleted += Field_Deleted;

            Navigation.PushModalAsync(new NavigationPage(page));

            // Clearing the selection lets the same row be tapped again.
            FieldsListView.SelectedItem = null;
        }

        async void Field_Saved(object sender, ModifyProfileFieldModal.SavedArgs e)
        {
            if (!e.NewField.Exists)
            {
                ThisGroup.ProfileFields.Add(e.NewField);
            }
            else
            {
                // The edited field takes the old one's slot, then moves to the chosen position;
                // for example, replacing at 2 and moving to 0 shifts the first two fields down
                // one.
                int index = ThisGroup.ProfileFields.IndexOf(e.OldField);
                ThisGroup.ProfileFields[index] = e.NewField;
                ThisGroup.ProfileFields.Move(index, e.PositionIndex);
            }

            IsLoading = true;
            await ThisGroup.UpsertAsync(false);
            IsLoading = false;
        }

        async void Field_Deleted(object sender, ModifyProfileFieldModal.SavedArgs e)
        {
            ThisGroup.ProfileFields.Remove(e.OldField);

            IsLoading = true;
            await ThisGroup.UpsertAsync(false);
            IsLoading = false;
        }

        void Add_Clicked(object sender, EventArgs e)
        {
            var page = new ModifyProfileFieldModal();
            // Only Saved is wired for a new field.
            page.Saved += Field_Saved;

            Navigation.PushModalAsync(new NavigationPage(page));
        }
    }
}
