/*
 * A modal page for creating or editing a group's profile field. The parameterless constructor
 * starts from a blank field and hides the delete and position controls. The other constructor
 * edits a clone of an existing field, so Cancel leaves the original untouched. Done checks the
 * name, the type and the multiple-choice options, then raises Saved with the old field, the edited
 * copy and the picked position before closing. Delete raises Deleted with the old field, and the
 * page itself never changes the group's field list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models.Groups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Groups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ModifyProfileFieldModal : Components.ObvodorPage
	{
        public class SavedArgs : EventArgs
        {
            public ProfileField OldField { get; set; }
            public ProfileField NewField { get; set; }
            /// <summary>
            /// This is the picker's zero-based SelectedIndex, while the picker shows 1-based
            /// numbers, so showing "1" gives 0. It is -1 when nothing is picked, as in create mode,
            /// where the picker is hidden.
            /// </summary>
            public int PositionIndex { get; set; }
        }

        public event EventHandler<SavedArgs> Saved;
        public event EventHandler<SavedArgs> Deleted;

        ProfileField ViewModel { get; set; }
        ProfileField OldProfileField { get; set; }
        Group OurGroup { get; set; }

        /// <summary>
        /// These are the display positions 1 to Count; the list stays empty in create mode.
        /// </summary>
        List<int> Indices = new List<int>();

		public ModifyProfileFieldModal() : base(false)
		{
			InitializeComponent();
            TitleBar.Text = i18n.CreateProfileField;
            DeleteButton.IsVisible = false;
            PositionLabel.IsVisible = false;
            PositionPicker.IsVisible = false;
			Init(new ProfileField());
		}

        public ModifyProfileFieldModal(ProfileField field, Group thisgroup) : base(false)
        {
            OldProfileField = field;
            // This sets the flag on the caller's field itself, before the copy is made.
            OldProfileField.Exists = true;
            OurGroup = thisgroup;
            // For a group with 3 fields, this adds 1, 2 and 3.
            for (int i = 1; i < OurGroup.ProfileFields.Count + 1; i++ )
            {
                Indices.Add(i);
            }
            InitializeComponent();
            TitleBar.Text = i18n.EditProfileField;
            Init(OldProfileField.Clone());
        }

		private void Init(ProfileField field)
		{
			ViewModel = field;
			BindingContext = field;

			DeleteButton.Clicked += DeleteButton_Clicked;

			TypePicker.ItemsSource = new List<string>() { i18n.ShortAnswer, i18n.LongAnswer, i18n.MultipleChoice };
            // If ReadableType matches none of the three strings, the picker stays unselected, and
            // Done then warns that the type is missing.
            TypePicker.SelectedItem = ViewModel.ReadableType;
            // The handler is added after the first selection, so it does not run for that value.
            TypePicker.SelectedIndexChanged += TypePicker_SelectedIndexChanged;

            FieldsListView.SeparatorVisibility = SeparatorVisibility.None;

            PositionPicker.ItemsSource = Indices;

            if (OldProfileField != null)
            {
                // This looks up the original field, not the clone, in the group's list; if the
                // field is missing, IndexOf gives -1.
                PositionPicker.SelectedIndex = OurGroup.ProfileFields.IndexOf(OldProfileField);
            }
		}

		private void TypePicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			MultChoiceStackLayout.IsVisible = (string)TypePicker.SelectedItem == i18n.MultipleChoice;
		}

        public void DeleteOption_Clicked(Object Sender, EventArgs args)
        {
            // The row's button carries its bound option as CommandParameter.
            var SelectedOption = (MultChoiceOption)((Button)Sender).CommandParameter;
            ViewModel.MultChoiceOptions.Remove(SelectedOption);
        }

        public void AddMultChoiceOption(object sender, EventArgs e)
		{
			var newOption = new MultChoiceOption();
			ViewModel.MultChoiceOptions.Add(newOption);
            FieldsListView.ScrollTo(newOption, ScrollToPosition.End, true);
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
			IsLoading = true;
			await Navigation.PopModalAsync();
			IsLoading = false;
		}

		async void Done_Clicked(object sender, EventArgs e)
		{
			bool validFieldFlag = true;
			int validFieldCount = 0;

			if (string.IsNullOrWhiteSpace(FieldNameEntry.Text))
			{
				await DisplayAlert(i18n.Warning, i18n.MissingNameMessage, i18n.Ok);
				return;
			}

            // The localized picker text is compared here, but Type stores a fixed, non-localized
            // name.
            if (TypePicker.SelectedItem?.ToString() == i18n.ShortAnswer)
            {
                ViewModel.Type = "ShortAnswer";
                Saved?.Invoke(this, new SavedArgs { OldField = OldProfileField, NewField = ViewModel, PositionIndex = PositionPicker.SelectedIndex });
                IsLoading = true;
                await Navigation.PopModalAsync();
                IsLoading = false;
            }

            else if (TypePicker.SelectedItem?.ToString() == i18n.LongAnswer)
            {
                ViewModel.Type = "LongAnswer";
                Saved?.Invoke(this, new SavedArgs { OldField = OldProfileField, NewField = ViewModel, PositionIndex = PositionPicker.SelectedIndex });
                IsLoading = true;
                await Navigation.PopModalAsync();
                IsLoading = false;
            }

            else if(TypePicker.SelectedIndex == -1)
            {
                await DisplayAlert(i18n.Warning, i18n.TypeMissing, i18n.Ok);
            }

            else
            {
                ViewModel.Type = "MultipleChoice";

                // A multiple-choice field needs at least two options.
                if (ViewModel.MultChoiceOptions.Count < 2)
                {
                    await DisplayAlert(i18n.Warning, i18n.MissingMultChoiceOptions, i18n.Ok);
                }

                else
                {
                    // The loop stops at the first blank option: for "A", "", "C", one alert shows,
                    // the count is 1 and nothing is saved.
                    foreach (MultChoiceOption option in ViewModel.MultChoiceOptions)
                    {
                        if (string.IsNullOrWhiteSpace(option.Option))
                        {
                            await DisplayAlert(i18n.Warning, i18n.NoValidOptions, i18n.Ok);
                            validFieldFlag = false;
                            break;
                        }
                        validFieldCount++;
                    }

                    if (validFieldCount == ViewModel.MultChoiceOptions.Count)
                    {
                        validFieldFlag = true;
                    }
                    
                    if(validFieldFlag)
                    {
                        Saved?.Invoke(this, new SavedArgs { OldField = OldProfileField, NewField = ViewModel, PositionIndex = PositionPicker.SelectedIndex });
                        IsLoading = true;
                        await Navigation.PopModalAsync();
                        IsLoading = false;
                    }
                }
            }
		}

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {

            // Only OldField is set, so NewField is null and PositionIndex is 0.
            Deleted?.Invoke(this, new SavedArgs { OldField = OldProfileField });
            IsLoading = true;
            await Navigation.PopModalAsync();
            IsLoading = false;
        }
    }
}
