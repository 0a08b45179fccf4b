/*
 * Goal is a Firestore-mapped model of a recurring reminder, stored in a "goals" collection under
 * the signed-in user's document. SetRecurType turns a recurrence kind and two integers into stored
 * data plus a localized description. RemindHour and RemindMinute back the RemindTime and
 * DisplayTime views, and their setters raise change notifications for those views. UpsertAsync and
 * the static DeactivateAsync write to the user's goal collection, and the instance DeactivateAsync
 * clears the local flag before delegating. RefreshSystemNotification keeps the scheduled reminder
 * in line with IsActive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Framework;
using Obvodor.Injections;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Linq;
using Xamarin.Essentials;

namespace Obvodor.Models
{
    [Collection("goals")]
    public class Goal : BaseModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These strings are the ones SetRecurType's switch matches; any other value leaves
        /// RecurDesc unchanged.
        /// </summary>
        public static readonly string[] RecurTypes = new string[] {
            "Daily",
            "Weekly",
            "MonthlyByDay",
            "MonthlyByWeek",
            "Yearly"
        };

        /// <summary>
        /// A new array is built on each call, so it reads the i18n values current at that time. It
        /// is indexed by a 0-based week, 0 to 3.
        /// </summary>
        public static string[] OrdinalWeeks()
        {
            return new string[] {
                i18n.First,
                i18n.Second,
                i18n.Third,
                i18n.Fourth
            };
        }

        private int remindHour;
        private int remindMinute;

        private bool isActive;

        public Goal()
        {
            // Because isActive starts false, going through the setter also raises a change
            // notification for IsActive.
            IsActive = true;
        }
        #region Serialized properties
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("sourceItemPath")]
        public string SourceItemPath { get; set; }

        [JsonProperty("recurType")]
        public string RecurType { get; set; }

        [JsonProperty("recurDesc")]
        public string RecurDesc { get; set; }

        [JsonProperty("recurData")]
        public int RecurData { get; set; }

        [JsonProperty("recurSubdata")]
        public int RecurSubdata { get; set; }

        [JsonProperty("remindHour")]
        public int RemindHour
        {
            get
            {
                return remindHour;
            }
            set
            {
                remindHour = value;
                // Notifies the two derived views rather than RemindHour itself, and does so even
                // when the value is unchanged.
                OnPropertyChanged(nameof(DisplayTime));
                OnPropertyChanged(nameof(RemindTime));
            }
        }

        [JsonProperty("remindMinute")]
        public int RemindMinute {
            get
            {
                return remindMinute;
            }
            set
            {
                remindMinute = value;
                OnPropertyChanged(nameof(DisplayTime));
                OnPropertyChanged(nameof(RemindTime));
            }
        }

        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // Notification fires only on an actual change.
                if (isActive != value)
                {
                    isActive = value;
                    OnPropertyChanged(nameof(IsActive));
                }
            }
        }
        #endregion
        #region Computed/auxiliary properties

        [JsonIgnore]
        public TimeSpan RemindTime
        {
            get
            {
                // TimeSpan accepts out-of-range parts, but DisplayTime's DateTime throws unless
                // the hour is 0-23 and the minute is 0-59.
                return new TimeSpan(RemindHour, RemindMinute, 0);
            }
            set
            {
                // Only the Hours and Minutes components are kept, so 1.02:30:45 stores 2 and 30.
                // Each assignment raises two notifications.
                RemindHour = value.Hours;
                RemindMinute = value.Minutes;
            }
        }

        [JsonIgnore]
        public string DisplayTime
        {
            get
            {
                // The fixed date only carries the time. "h:mm tt" renders 14:05 as "2:05" plus the
                // current culture's PM designator.
                return new DateTime(2000, 1, 1, RemindHour, RemindMinute, 0).ToString("h:mm tt");
            }
        }

        [JsonIgnore]
        public string RecurDescWithTime
        {
            get
            {
                // No change notification is raised for this property when its parts change.
                return RecurDesc + ", " + DisplayTime;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Callers pass 0-based values. Weekly keeps a 0-based day index, while the other kinds
        /// store 1-based values. For example, MonthlyByDay with 14 stores 15, and Yearly with (2,
        /// 9) names month index 2, shows day 10, and stores 3 and 10.
        /// </summary>
        public void SetRecurType(string recurType, int recurData = 0, int recurSubdata = 0)
        {
            RecurType = recurType;
            RecurData = recurData;
            RecurSubdata = recurSubdata;
            switch (RecurType)
            {
                case "Daily":
                    RecurDesc = i18n.EveryDay;
                    break;
                case "Weekly":
                    RecurDesc = i18n.Every + " " + Constants.DayNames()[RecurData];
                    break;
                case "MonthlyByDay":
                    RecurData++;
                    RecurDesc = $"{i18n.MonthlyOnDay} {RecurData}";
                    break;
                case "MonthlyByWeek":
                    // RecurData is the week and RecurSubdata the weekday (0 for Sunday).
                    RecurDesc = i18n.Every + " " + OrdinalWeeks()[RecurData] + " " + Constants.DayNames()[RecurSubdata];
                    // Incremented only after the week lookup, so the lookup uses the 0-based value
                    // and the stored value is 1-based.
                    RecurData++;
                    break;
                case "Yearly":
                    RecurSubdata++;
                    RecurDesc = $"{i18n.Every} {Constants.MonthNames()[RecurData]} {RecurSubdata}";
                    RecurData++;
                    break;
            }
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // Requires App.State.AuthUser to be set. The ref parameter needs a variable, so this
            // is copied into a local.
            var colRef = App.State.AuthUser.GetDocumentRef<User>().GetCollection<Goal>();
            var model = this;
            await colRef.AddAsync(ref model, overwrite);
        }

        public  async Task DeactivateAsync()
        {
            // The local flag changes first, raising its notification, and then the stored document
            // is updated.
            this.IsActive = false;
            await Goal.DeactivateAsync(this.Id);
        }

        public static async Task DeactivateAsync(string goalId)
        {
            var user = App.State.AuthUser;
            var userRef = user.GetDocumentRef<User>();
            var colRef = userRef.GetCollection<Goal>();
            // Only the isActive field is written, so the rest of the document is left as it is.
            await colRef.GetDocument(goalId).UpdateAsync(new Dictionary<string, dynamic>() {
                { "isActive", false}
            });
            // Uses the cached user preferences; if any level is null, the preference update is
            // skipped.
            if (user.Preferences?.Lentfit?.GoalId == goalId)
            {
                await userRef.UpdateAsync(new Dictionary<string, dynamic>() {
                    { "preferences.lentfit.goalId", null }
                });
            }
        }

        public void RefreshSystemNotification()
        {
            // Cancelling first means a changed time or recurrence can't leave an old reminder
            // behind; a new reminder is scheduled only when the goal is active.
            DependencyService.Get<INotifScheduler>().CancelGoalReminder(this);
            if (IsActive)
            {
                DependencyService.Get<INotifScheduler>().SetGoalReminder(this);
            }
        }
        #endregion
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when no argument is given, though every call in this
        /// class passes one.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
