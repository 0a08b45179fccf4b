/*
 * Reminder control for one journey. Init finds the user's goal whose Id is "journeys_" plus the
 * journey Id, or builds an inactive daily goal for it, and binds a ReminderPickerVm wrapping that
 * goal. The time picker keeps the time it showed on focus in LastTime. On unfocus, a changed time
 * gives the goal its Id, marks it active and saves it. Tapping the icon while a reminder is set
 * asks to remove it and deactivates the goal instead. The view model relays the goal's change
 * events as Icon and Text changes so the bindings stay current.
 */
using System;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Journeys
{    
    public partial class DailyReminderPicker : AbsoluteLayout
    {
        public class ReminderPickerVm : BaseViewModel
        {
            Goal goal;
            public Goal Goal
            {
                get
                {
                    return goal;
                }
                set
                {
                    var oldGoal = goal;
                    // Icon and Text are raised here only when the goal goes from null to non-null
                    // or back; swapping one goal for another raises neither.
                    if ((value == null && goal != null) || (value != null && goal == null))
                    {
                        OnPropertyChanged(nameof(Icon));
                        OnPropertyChanged(nameof(Text));
                    }
                    if (SetProperty(ref goal, value))
                    {
                        // The handler moves to the new goal and off the old one, so only the
                        // current goal drives Icon and Text.
                        goal.PropertyChanged += Goal_PropertyChanged;
                        if (oldGoal != null)
                        {
                            oldGoal.PropertyChanged -= Goal_PropertyChanged;
                        }
                    }
                }
            }

            void Goal_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Goal.DisplayTime))
                {
                    OnPropertyChanged(nameof(Text));
                }
                else if (e.PropertyName == nameof(Goal.IsActive))
                {
                    OnPropertyChanged(nameof(Icon));
                    OnPropertyChanged(nameof(Text));
                }
            }

            public string Icon
            {
                get
                {
                    return IsSet ? FontAwesome.Times : FontAwesome.Bell;
                }
            }

            public string Text
            {
                get
                {
                    return IsSet ? Goal.DisplayTime : i18n.SetReminder;
                }
            }

            public bool IsSet
            {
                get
                {
                    // Both conditions are needed: a goal with an Id that was deactivated, or an
                    // active goal with a blank Id, shows the bell and SetReminder prompt.
                    return !string.IsNullOrWhiteSpace(Goal.Id) && Goal.IsActive;
                }
            }
        }

        ReminderPickerVm ThisVm { get; set; }
        Journey ThisJourney { get; set; }
        TimeSpan LastTime { get; set; }

        public DailyReminderPicker()
        {
            InitializeComponent();

            ReminderButton.Clicked += delegate
            {
                // The button does nothing until Init has supplied a journey.
                if (ThisJourney != null)
                {
                    ReminderTimePicker.Focus();
                }
            };

            ReminderTimePicker.Focused += ReminderTimePicker_Focused;
            ReminderTimePicker.Unfocused += ReminderTimePicker_Unfocused;
        }

        void ReminderTimePicker_Focused(object sender, FocusEventArgs e)
        {
            LastTime = ReminderTimePicker.Time;
        }

        async void ReminderTimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Saves only when the time changed since focus; for example, opening at 08:00 and
            // closing at 08:00 writes nothing, while closing at 09:30 sets the Id, activates and
            // upserts the goal.
            if (LastTime != ReminderTimePicker.Time)
            {
                ThisVm.Goal.Id = "journeys_" + ThisJourney.Id;
                ThisVm.Goal.IsActive = true;
                await ThisVm.Goal.UpsertAsync(false);
            }
        }

        public void Init(Journey journey)
        {
            ThisJourney = journey;
            // The same "journeys_" plus journey Id is rebuilt in the unfocus handler when saving,
            // which is what lets this lookup find the goal next time.
            var goal = App.Instance.AuthManager.GoalsViewModel.Items.FirstOrDefault(g => g.Id == "journeys_" + ThisJourney.Id) as Goal;
            if (goal == null)
            {
                goal = new Goal
                {
                    IsActive = false,
                    Title = ThisJourney.Name,
                    Content = i18n.JourneyGoalBody.Replace("$deeplink", "https://app.example/journeys/" + ThisJourney.Id)
                };
                goal.SetRecurType("Daily");
            }
            ThisVm = new ReminderPickerVm { Goal = goal };
            BindingContext = ThisVm;
        }

        async void ReminderIcon_Tapped(object sender, EventArgs e)
        {
            if (ThisVm.IsSet)
            {
                var confirmed = await App.CurrentPage.DisplayAlert(i18n.RemoveReminder, i18n.RemoveReminderPrompt, i18n.Remove, i18n.Cancel);
                if (confirmed)
                {
                    await ThisVm.Goal.DeactivateAsync();
                }
            }
            else
            {
                ReminderTimePicker.Focus();
            }
        }
    }
}
