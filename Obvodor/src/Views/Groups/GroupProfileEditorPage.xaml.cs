/*
 * Edits a group's profile and saves it. The constructor binds the XAML controls to the group and
 * titles the leader field by group type. Picking an image only previews it and records its path.
 * Saving copies the entries onto the group, uploads the picked image if there is one, writes the
 * group back and closes the page.
 */
using System;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Groups
{
    public partial class GroupProfileEditorPage : ObvodorPage
    {
        // Members
        Group Group;
        string NewImagePath;

        // Constructors
        public GroupProfileEditorPage(Group group) : base(false)
        {
            Group = group;
            BindingContext = Group;
            Title = i18n.EditGroup;

            InitializeComponent();

            EditorFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryBackgroundColor");

            // The leader entry's caption depends on the group type, with a generic leader caption
            // for any type other than Parish or Diocese.
            switch (group.Type)
            {
                case "Parish":
                    PastorLabel.Text = i18n.Pastor;
                    break;
                case "Diocese":
                    PastorLabel.Text = i18n.Bishop;
                    break;
                default:
                    PastorLabel.Text = i18n.LeaderAdmin;
                    break;
            }

            ReplaceImageButton.Pressed += HandleReplaceImageButtonPressed;

            ToolbarItems.Add(new ToolbarItem(i18n.Save, null, HandleSaveButtonPressed));
        }

        // Actions
        private async void HandleReplaceImageButtonPressed(object sender, EventArgs e)
        {
            IsLoading = true;
            var imagePath = await MediaFilePicker.PickAndCropAsync();
            IsLoading = false;
            // A cancelled or empty pick leaves any earlier choice and its preview unchanged.
            if (string.IsNullOrWhiteSpace(imagePath)) return;

            NewImagePath = imagePath;

            ProfileImage.Source = ImageSource.FromFile(imagePath);
        }

        private async void HandleSaveButtonPressed()
        {
            IsLoading = true;

            // The name is replaced only when the entry is not blank; the other fields are copied
            // as they are, so clearing an entry clears that field.
            if (!string.IsNullOrWhiteSpace(GroupNameEntry.Text))
            {
                Group.Name = GroupNameEntry.Text;
            }

            Group.Description = GroupDescriptionEditor.Text;
            Group.Location.Address = AddressEntry.Text;
            Group.Profile.Pastor = PastorEntry.Text;
            Group.Profile.Phone = PhoneEntry.Text;
            Group.Profile.Email = EmailEntry.Text;
            Group.Profile.Website = WebsiteEntry.Text;

            // With no new image the existing URLs are kept, and the thumbnail URL stands in for a
            // missing full photo URL.
            var images = new StorageHelper.ImageReference
            {
                ImageUrl = Group.Profile.PhotoUrl ?? Group.Profile.ThumbnailUrl,
                ThumbUrl = Group.Profile.ThumbnailUrl
            };

            // A failure in the upload or the upsert leaves the page open and only stops loading;
            // the edits already copied onto Group stay on that object.
            try
            {
                if (NewImagePath != null)
                {
                    images = await StorageHelper.StoreImageAsync(NewImagePath, $"groups/{Group.Id}");
                }

                Group.Profile.PhotoUrl = images.ImageUrl;
                Group.Profile.ThumbnailUrl = images.ThumbUrl;

                await Group.UpsertAsync(false);
            }
            catch (Exception)
            {
                IsLoading = false;
                return;
            }

            IsLoading = false;

            await Navigation.PopAsync();
        }
    }
}
