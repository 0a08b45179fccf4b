namespace Obvodor.Views.Groups
{
	using Obvodor.Models.Groups;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using Views.Components;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Obvodor.Framework;
	using Mivitor.Xampfire.Firestore.Models;
	using Obvodor.Extensions;
	using Obvodor.Views.CustomRenderers;
	using Rg.Plugins.Popup.Services;
	using Obvodor.Resources;

	/// <seealso cref="Components.ObvodorPage" />
	public partial class ModifyTabModal : ObvodorPage
	{
		/// <summary>
		/// Event payload shared by Saved and Deleted; Deleted fills only OldTabArg, and OldTabArg
		/// is null when a new tab is being created.
		/// </summary>
		public class SavedArgs : EventArgs
		{
			/// <summary>
			/// Gets or sets the old tab argument.
			/// </summary>
			/// <value>
			/// The old tab argument.
			/// </value>
			public GroupTab OldTabArg { get; set; }

			/// <summary>
			/// Gets or sets the new tab argument.
			/// </summary>
			/// <value>
			/// The new tab argument.
			/// </value>
			public GroupTab NewTabArg { get; set; }

			/// <summary>
			/// Gets or sets the index of the position.
			/// </summary>
			/// <value>
			/// The index of the position.
			/// </value>
			public int PositionIndex { get; set; }
		}

		/// <summary>
		/// Occurs when [saved].
		/// </summary>
		public event EventHandler<SavedArgs> Saved;

		/// <summary>
		/// Occurs when [deleted].
		/// </summary>
		public event EventHandler<SavedArgs> Deleted;

		/// <summary>
		/// Gets or sets the view model.
		/// </summary>
		/// <value>
		/// The view model.
		/// </value>
		private GroupTab ViewModel { get; set; }

		/// <summary>
		/// Gets or sets the old tab.
		/// </summary>
		/// <value>
		/// The old tab.
		/// </value>
		private GroupTab OldTab { get; set; }

		/// <summary>
		/// Gets or sets the this group.
		/// </summary>
		/// <value>
		/// The this group.
		/// </value>
		private Models.Groups.Group ThisGroup { get; set; }

		/// <summary>
		/// The indices
		/// </summary>
		private List<int> Indices = new List<int>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyTabModal"/> class.
		/// </summary>
		public ModifyTabModal() : base(false)
		{
			// The create constructor hides delete and position controls, since a tab that does not
			// exist yet has no place in the order to change.
			this.InitializeComponent();
			this.TitleBar.Text = i18n.CreateTab;
			this.DeleteButton.IsVisible = false;
			this.PositionLabel.IsVisible = false;
			this.PositionPicker.IsVisible = false;
			// OldTab and ThisGroup stay null here, so Init skips selecting a position and Saved
			// reports OldTabArg as null.
			this.Init(new GroupTab());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyTabModal"/> class.
		/// </summary>
		/// <param name="tab">The tab.</param>
		/// <param name="thisgroup">The thisgroup.</param>
		public ModifyTabModal(GroupTab tab, Models.Groups.Group thisgroup) : base(false)
		{
			// Editing works on a clone so cancelling leaves the caller's tab untouched; only Done
			// hands the edited copy back through Saved.
			this.InitializeComponent();
			this.OldTab = tab;
			// Exists is set on the caller's tab itself, not on the clone.
			this.OldTab.Exists = true;
			this.ThisGroup = thisgroup;
			// Positions are shown one-based, so a group with 3 tabs offers 1, 2 and 3; the
			// picker's SelectedIndex stays zero-based.
			for(int i = 1; i < ThisGroup.Tabs.Count + 1; i++)
			{
				Indices.Add(i);
			}
			this.TitleBar.Text = i18n.EditTab;
			// Init must run after ThisGroup is set, because it reads ThisGroup.Tabs to preselect
			// the current position.
			this.Init(OldTab.Clone());
		}

		/// <summary>
		/// Initializes the specified tab.
		/// </summary>
		/// <param name="tab">The tab.</param>
		private void Init(GroupTab tab)
		{
			this.ViewModel = tab;
			this.BindingContext = tab;
			DeleteButton.Clicked += DeleteButton_Clicked;
			PositionPicker.ItemsSource = Indices;
			if (OldTab != null)
			{
				// Relies on OldTab being the same instance held in ThisGroup.Tabs; if it is not
				// found IndexOf gives -1 and no position is selected.
				PositionPicker.SelectedIndex = ThisGroup.Tabs.IndexOf(OldTab);
			}
		}

		/// <summary>
		/// Handles the Clicked event of the Cancel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private async void Cancel_Clicked(object sender, EventArgs e)
		{
			IsLoading = true;
			await Navigation.PopModalAsync();
			IsLoading = false;
		}

		/// <summary>
		/// Handles the Clicked event of the Done control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private async void Done_Clicked(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(this.TabNameEntry.Text))
			{
				await this.DisplayAlert(i18n.Warning, i18n.MissingNameMessage, i18n.Ok);
				return;
			}

			// Listeners get the zero-based picker index, which is -1 when creating because the
			// picker was never given a selection.
			this.Saved?.Invoke(this, new SavedArgs() { OldTabArg = OldTab, NewTabArg = ViewModel, PositionIndex = PositionPicker.SelectedIndex});
			IsLoading = true;
			await Navigation.PopModalAsync();
			IsLoading = false;
		}

		/// <summary>
		/// Handles the Clicked event of the DeleteButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private async void DeleteButton_Clicked(object sender, EventArgs e)
		{
			// Only the original tab is sent; listeners decide how to remove it.
			this.Deleted?.Invoke(this, new SavedArgs() { OldTabArg = OldTab});
			IsLoading = true;
			await Navigation.PopModalAsync();
			IsLoading = false;
		}
	}
}
