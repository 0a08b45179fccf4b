/*
 * Builds a modal form for creating or editing a goal: title, recurrence, reminder time and rich
 * details. A page built from an id first loads the goal from the signed-in user's Firestore
 * subcollection off the UI thread, then builds the form on the main thread; a page built from a
 * goal builds it at once. The recurrence pickers are chained through change handlers: the type
 * picker decides which data and subdata pickers show and what they hold, and in yearly mode the
 * month picker rebuilds the day list. Saving copies the form back into the goal, upserts it,
 * raises Modified and closes the modal.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Views.Controls;
using Obvodor.Models;
using Obvodor.Framework;
using Obvodor.Views.Components;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Obvodor.Resources;

namespace Obvodor.Views.Goals
{
	public class GoalDetailsPage : AutocompletePage
	{
		/// <summary>
		/// Raised after a successful save or delete with the affected goal, so a listener can react
		/// without reloading.
		/// </summary>
		public event EventHandler<GoalModifiedEventArgs> Modified;

		private Goal ThisGoal { get; set; }

		private Xamarin.Forms.Entry TitleEntry { get; set; }
		private Picker TypePicker { get; set; }
		private Picker DataPicker { get; set; }
		private Picker SubdataPicker { get; set; }
		private TimePicker TimePicker { get; set; }
		private Xamarin.Forms.Button RemoveButton { get; set; }
		private HintEditor RichEditor { get; set; }

		public GoalDetailsPage(string goalId) : base(false)
		{
			// The form stays empty until the fetch finishes, because Init runs only once the
			// document has arrived.
			Task.Run(() => FetchGoal(goalId));
		}

		public GoalDetailsPage(Goal goal) : base(false)
		{
			Init(goal);
		}

		private async Task FetchGoal(string goalId)
		{
			try
			{
				var goalSnap = await App.State.AuthUser.GetSubcollectionRef<Goal>().GetDocument(goalId).GetAsync();
				// Init builds views, so it is marshalled back to the main thread from the
				// background task.
				Device.BeginInvokeOnMainThread(() =>
				{
					Init(goalSnap.ModelFromData());
				});
			}
			catch (Exception ex)
			{
				// On any failure the page gets no content and only shows the exception message.
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert(i18n.Error, ex.Message, i18n.Ok);
				});
			}
		}

		private void Init(Goal goal)
		{
			// global app
			Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
			// The Android soft-input resize line above is app-wide, not only for this page.
			ShouldSlideForKeyboard = true;

			// vars
			Title = goal.IsNew ? i18n.NewGoal : i18n.EditGoal;
			ThisGoal = goal;

			// title bar
			var navbar = new ModalNavBar(i18n.Cancel, Title, i18n.Save);
			navbar.LeftButton.Clicked += (sender, e) =>
			{
				Navigation.PopModalAsync();
			};
			navbar.RightButton.Clicked += SaveGoal;
			NavigationPage.SetTitleView(this, navbar);

			// title
			TitleEntry = new Xamarin.Forms.Entry { Text = goal.Title, Keyboard = Keyboard.Create(KeyboardFlags.All) };

			// type
			SubdataPicker = new Picker();
			DataPicker = new Picker();
			// This handler only acts in yearly mode; the -1 check skips the moment when the type
			// handler clears the selection.
			DataPicker.SelectedIndexChanged += (sender, e) => {
				// special case for year days
				if (Goal.RecurTypes[TypePicker.SelectedIndex] == "Yearly" && DataPicker.SelectedIndex > -1)
				{
					int year = 2018; // an arbitrary not-leap year, show at most 365 days
					// Example: with February picked, the index is 1, DaysInMonth(2018, 2) gives
					// 28, and the day list is "1" to "28".
					var length = DateTime.DaysInMonth(year, DataPicker.SelectedIndex + 1);
					SubdataPicker.ItemsSource = Enumerable.Range(1, length).Select(i => i.ToString()).ToArray();
					SubdataPicker.SelectedIndex = 0;
				}
			};
			// Items are translated, but their order follows Goal.RecurTypes, so a selected index
			// maps straight back to the untranslated type key.
			TypePicker = new Picker
			{
				Title = i18n.RecurType + "…",
				ItemsSource = Goal.RecurTypes.Select(i18n.Translate).ToArray()
			};
			TypePicker.SelectedIndexChanged += (sender, e) => {
				if (TypePicker.SelectedIndex < 0) return;
				var type = Goal.RecurTypes[TypePicker.SelectedIndex];

				// put picker(s) into initial states
				DataPicker.SelectedItem = null;
				SubdataPicker.SelectedItem = null;
				DataPicker.IsVisible = false;
				SubdataPicker.IsVisible = false;

				switch (type)
				{
					case "Weekly":
						DataPicker.Title = i18n.DayOfWeek;
						DataPicker.ItemsSource = Constants.DayNames();
						DataPicker.IsVisible = true;
						break;
					case "MonthlyByDay":
						DataPicker.Title = i18n.DayOfMonth;
						DataPicker.ItemsSource = Enumerable.Range(1, 31).Select(i => i.ToString()).ToArray();
						DataPicker.IsVisible = true;
						break;
					case "MonthlyByWeek":
						DataPicker.Title = i18n.WeekOfMonth;
						DataPicker.ItemsSource = Goal.OrdinalWeeks();
						SubdataPicker.Title = i18n.DayOfWeek;
						SubdataPicker.ItemsSource = Constants.DayNames();
						DataPicker.IsVisible = true;
						SubdataPicker.IsVisible = true;
						break;
					case "Yearly":
						DataPicker.Title = i18n.MonthOfYear;
						DataPicker.ItemsSource = Constants.MonthNames();
						SubdataPicker.Title = i18n.DayOfMonth;
						DataPicker.IsVisible = true;
						SubdataPicker.IsVisible = true;
						break;
					case "Daily":
						break; // nothing to show/choose
					default:
						break;
				}

				// put into initial states here
				DataPicker.SelectedIndex = 0;
				SubdataPicker.SelectedIndex = 0;
			};
			var selectedTypeIndex = Array.IndexOf(Goal.RecurTypes, goal.RecurType);
			// An unknown or empty type falls back to the first entry of Goal.RecurTypes.
			if (selectedTypeIndex < 0) selectedTypeIndex = 0;
			// Setting the index fires the handler above, which fills and resets the dependent
			// pickers before any saved values are applied.
			TypePicker.SelectedIndex = selectedTypeIndex;

			// Stored values are read as 0-based for weekdays and 1-based for day, week and month
			// numbers. Example: Yearly with RecurData 3 and RecurSubdata 15 selects the third
			// month and the day "15". The month is set before the day because changing the month
			// rebuilds the day list and resets it to 0.
			if (!goal.IsNew)
			{
				switch (goal.RecurType)
				{
					case "Weekly":
						DataPicker.SelectedIndex = goal.RecurData;
						break;
					case "MonthlyByDay":
						DataPicker.SelectedIndex = goal.RecurData - 1;
						break;
					case "MonthlyByWeek":
						DataPicker.SelectedIndex = goal.RecurData - 1;
						SubdataPicker.SelectedIndex = goal.RecurSubdata;
						break;
					case "Yearly":
						DataPicker.SelectedIndex = goal.RecurData - 1;
						SubdataPicker.SelectedIndex = goal.RecurSubdata - 1;
						break;
					default:
						break;
				}
			}

			// time
			TimePicker = new TimePicker { Time = new TimeSpan(goal.RemindHour, goal.RemindMinute, 0) };

			// content
			RichEditor = new HintEditor(this);
			RichEditor.Editor.Text = goal.Content;
			RichEditor.Editor.FontSize = 14;
			RichEditor.Editor.ShowAutocompleteResultsAbove = true;
			var frame = new Frame
			{
				Content = RichEditor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasShadow = false,
				Padding = 8,
				CornerRadius = 10,
				BorderColor = Color.FromHex("cccccc"),
			};
			frame.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.PrimaryBackgroundColor));


			// new goal form

			var stackLayout = new StackLayout
			{
				Margin = 20,
				Children =
				{
					new StatusLabel(i18n.Title),
					TitleEntry,
					new StatusLabel(i18n.Frequency),
					TypePicker,
					DataPicker,
					SubdataPicker,
					new StatusLabel(i18n.Time),
					TimePicker,
					new StatusLabel(i18n.Details),
					frame
				}
			};

			Content = new ScrollView
			{
				Content = stackLayout
			};
		}


		/// <summary>
		/// Runs on the navbar Save button. An empty or whitespace title stops the save with an
		/// alert.
		/// </summary>
		private async void SaveGoal(object sender, EventArgs e)
		{
			// verify that we have a title
			if (string.IsNullOrWhiteSpace(TitleEntry.Text))
			{
				await DisplayAlert(i18n.Error, i18n.GoalError, i18n.Ok);
				return;
			}

			ThisGoal.Title = TitleEntry.Text;
			ThisGoal.Content = RichEditor.Editor.Text;
			ThisGoal.RemindHour = TimePicker.Time.Hours;
			ThisGoal.RemindMinute = TimePicker.Time.Minutes;
			// The raw picker indexes are passed on; Goal.SetRecurType turns them into stored
			// recurrence values.
			ThisGoal.SetRecurType(Goal.RecurTypes[TypePicker.SelectedIndex], DataPicker.SelectedIndex, SubdataPicker.SelectedIndex);

			// Whether the goal is new is read before the upsert, so the "goal_added" event counts
			// only creations.
			var isNew = ThisGoal.IsNew;
			if (isNew)
				Analytics.TrackEvent("goal_added");
			await ThisGoal.UpsertAsync();

			Modified?.Invoke(this, new GoalModifiedEventArgs { Goal = ThisGoal, Type = GoalModifiedEventArgsType.Saved });

			await Navigation.PopModalAsync();
		}

		private async void DeleteGoal()
		{
			// Nothing is deactivated unless the user confirms the alert.
			var remove = await DisplayAlert(i18n.DeleteGoalTitle, i18n.DeleteGoalMessage, i18n.Delete, i18n.Cancel);
			if (remove)
			{
				Analytics.TrackEvent("goal_removed");
				await ThisGoal.DeactivateAsync();
				Modified?.Invoke(this, new GoalModifiedEventArgs { Goal = ThisGoal, Type = GoalModifiedEventArgsType.Deleted });
				await Navigation.PopModalAsync();
			}
		}

        #region
        /// <summary>
        /// The payload of Modified, telling a listener whether the goal was saved or deleted.
        /// </summary>
        public class GoalModifiedEventArgs : EventArgs
        {
            public Goal Goal { get; set; }
            public GoalModifiedEventArgsType Type { get; set; }
        }

        public enum GoalModifiedEventArgsType
        {
            Deleted,
            Saved
        }
        #endregion

    }
}
