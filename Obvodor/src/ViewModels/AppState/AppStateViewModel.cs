/*
 * Holds app-wide bindable state (signed-in user, permissions, globals, live user count, current
 * group follower and chat) and a prayer-session model that steps through the intention list. While
 * a session runs, a one-second device timer adds to the total and per-intention durations. Moving
 * to a different intention logs the one being left: it always goes into the history, and if at
 * least a second was spent on it a prayer record is also saved in the background. Stopping the
 * session clears the current intention so the last one is logged, sends a summary analytics event
 * and resets the counters.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Models.Pathways;


namespace Obvodor.ViewModels.AppState
{
    public class AppStateViewModel : BindableObject
    {

        /// <summary>
        /// Created once in the constructor, so bindings to Intentions never see null.
        /// </summary>
        public IntentionStateViewModel Intentions { get; set; }

        public AppStateViewModel() : base()
        {
            Intentions = new IntentionStateViewModel();
        }


        public static readonly BindableProperty AuthUserProperty =
            BindableProperty.Create("AuthUser", typeof(User), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public User AuthUser
        {
            get { return (User)GetValue(AuthUserProperty); }
            set
            {
                SetValue(AuthUserProperty, value);
            }
        }

        public static readonly BindableProperty UserPermissionsProperty =
            BindableProperty.Create("UserPermissions", typeof(UserPermissions), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public UserPermissions UserPermissions
        {
            get { return (UserPermissions)GetValue(UserPermissionsProperty); }
            set
            {
                SetValue(UserPermissionsProperty, value);
            }
        }

        public static readonly BindableProperty GlobalsProperty =
            BindableProperty.Create("Globals", typeof(Globals), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public Globals Globals
        {
            get { return (Globals)GetValue(GlobalsProperty); }
            set
            {
                SetValue(GlobalsProperty, value);
            }
        }

        public static readonly BindableProperty LiveUserCountProperty =
            BindableProperty.Create("LiveUserCount", typeof(int), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public int LiveUserCount
        {
            get { return (int)GetValue(LiveUserCountProperty); }
            set
            {
                SetValue(LiveUserCountProperty, value);
            }
        }

        public static readonly BindableProperty CurrentGroupFollowerProperty =
            BindableProperty.Create("CurrentGroupFollower", typeof(Follower), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public Follower CurrentGroupFollower
        {
            get { return (Follower)GetValue(CurrentGroupFollowerProperty); }
            set { SetValue(CurrentGroupFollowerProperty, value); }
        }

        public static readonly BindableProperty CurrentChatProperty =
            BindableProperty.Create("CurrentChat", typeof(Chat), typeof(AppStateViewModel), null, BindingMode.OneWay);
        public Chat CurrentChat
        {
            get { return (Chat)GetValue(CurrentChatProperty); }
            set { SetValue(CurrentChatProperty, value); }
        }
    }

    /// <summary>
    /// Tracks one prayer session: which intention is shown, how long has been spent overall and on
    /// the current one, and whether it moves on by itself every AutoAdvanceDurationSecs seconds.
    /// </summary>
    public class IntentionStateViewModel : BaseViewModel
    {
        private const int AutoAdvanceDurationSecs = 60;
        private const int MinimumPrayDurationSecs = 1;

        private bool isPraying;
        public bool IsPraying
        {
            get { return isPraying; }
            set
            {
                // The side effects run only when the value actually changes, so setting the same
                // value twice does not start a second timer or log a second stop.
                if (SetProperty(ref isPraying, value))
                {
                    if (isPraying)
                    {
                        Obvodor.Framework.Analytics.TrackEvent("praylist_started");
                        StartTimer();
                    }
                    else
                    {
                        // Must be set before clearing Current: IsPraying is already false here,
                        // and without this flag the Current setter would skip logging the last
                        // intention.
                        JustFinishedPraying = true;
                        Current = null;
                        // IntentionHistory.Count already includes the intention just logged by the
                        // Current assignment above.
                        Obvodor.Framework.Analytics.TrackEvent("praylist_stopped", new Dictionary<string, object>()
                        {
                            { "durationSecs", PrayDuration.TotalSeconds },
                            { "intentionCount", IntentionHistory.Count },
                        });
                        PrayDuration = default(System.TimeSpan);
                        CurrentIntentionDuration = default(System.TimeSpan);
                        IsAutoAdvancing = false;
                    }
                }
            }
        }

        private bool isAutoAdvancing;
        public bool IsAutoAdvancing
        {
            get { return isAutoAdvancing; }
            set
            {
                if (SetProperty(ref isAutoAdvancing, value))
                {
                    // Turning auto-advance on moves to the next intention at once; PrayForNext
                    // then sees IsAutoAdvancing as true and resets the countdown to 60.
                    if (isAutoAdvancing)
                    {
                        PrayForNext();
                    }
                }
            }
        }

        /// <summary>
        /// Set when a session stops and cleared by the next intention change, so that one change is
        /// still logged after praying ends.
        /// </summary>
        bool JustFinishedPraying { get; set; }
        bool ShouldResumePraying { get; set; }

        private System.TimeSpan prayDuration;
        public System.TimeSpan PrayDuration
        {
            get { return prayDuration; }
            set { SetProperty(ref prayDuration, value); }
        }
        System.TimeSpan CurrentIntentionDuration { get; set; }
        readonly System.TimeSpan OneSecond = System.TimeSpan.FromSeconds(1);

        /// <summary>
        /// Seconds left before auto-advance moves on; set by PrayForNext and decremented once per
        /// tick by the timer.
        /// </summary>
        int AutoAdvanceCountdown;

        private Intention current;
        public Intention Current
        {
            get { return current; }
            set
            {
                // Logging happens only when leaving a non-null intention for a different one, not
                // on the first assignment or a repeat of the same value.
                if (current != null && current != value)
                {
                    if (IsPraying || JustFinishedPraying)
                    {
                        JustFinishedPraying = false;
                        // prayed during current request,
                        // so it counts as a prayer on this request
                        if (CurrentIntentionDuration.TotalSeconds >= OneSecond.TotalSeconds)
                        {
                            Framework.Analytics.TrackEvent("plog_prayed_praylist");
                            Framework.Analytics.TrackEvent("plog_prayed");
                            var plog = new Plog(App.State.AuthUser)
                            {
                                RecipientId = current.AuthorId,
                                RecipientName = current.AuthorName,
                                RecipientThumbnail = current.AuthorThumbnail,
                                IntentionId = current.Id,
                                Duration = CurrentIntentionDuration.TotalSeconds,
                                SourcePath = current.DocRefPath,
                                PrayerId = null,
                                PrayerTitle = null
                            };
                            // The save runs on a background task and is not awaited, so the
                            // property setter never blocks on the network.
                            System.Threading.Tasks.Task.Run(() => plog.UpsertAsync(false));
                            // Reset here so the next intention's time starts from zero.
                            CurrentIntentionDuration = new System.TimeSpan();
                        }
                        IntentionHistory.Add(current);
                    }
                }

                SetProperty(ref current, value);
            }
        }

        private List<Intention> intentionHistory;
        public List<Intention> IntentionHistory
        {
            get
            {
                return intentionHistory;
            }
            set
            {
                SetProperty(ref intentionHistory, value);
            }
        }

        public string CurrentRequest => Current?.Request;

        public IntentionStateViewModel()
        {
            IntentionHistory = new List<Intention>();
        }

        /// <summary>
        /// The timer stops itself while the app is backgrounded, so resuming restarts it when a
        /// session is still active.
        /// </summary>
        public void OnResume()
        {
            if (IsPraying)
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Incremented on each StartTimer; a timer whose captured generation is out of date ends on
        /// its next tick, so only the newest timer keeps counting.
        /// </summary>
        private int timerGeneration;

        private void StartTimer()
        {
            var generation = ++timerGeneration;
            Device.StartTimer(OneSecond, () =>
            {
                if (generation != timerGeneration)
                {
                    return false;
                }
                PrayDuration = PrayDuration.Add(OneSecond);
                CurrentIntentionDuration = CurrentIntentionDuration.Add(OneSecond);
                if (IsPraying && IsAutoAdvancing)
                {
                    AutoAdvanceCountdown--;
                    System.Console.WriteLine(AutoAdvanceCountdown);
                    if (AutoAdvanceCountdown <= 0)
                    {
                        PrayForNext();
                    }
                }
                // Returning false stops this timer. That happens when the session ends or the app
                // is backgrounded, and OnResume starts a new one.
                return IsPraying && !App.Instance.IsBackgrounded;
            });
        }

        /// <summary>
        /// Moves Current to the next item in the shared intentions list and wraps to the start
        /// after the last. With onlyIfNull it only fills an empty Current. An empty or null list
        /// leaves everything unchanged.
        /// </summary>
        public void PrayForNext(bool onlyIfNull = false)
        {
            var intentionsVm = App.Instance.AuthManager.IntentionsViewModel;
            if (intentionsVm.Items?.Any() != true)
            {
                return;
            }
            if (onlyIfNull && Current != null)
            {
                return;
            }
            // IndexOf gives -1 when Current is null or not in the list, so the result starts at
            // item 0. With three items and Current at index 2, the index becomes 3 and wraps to 0.
            var index = intentionsVm.Items.IndexOf(Current) + 1;
            if (index >= intentionsVm.Items.Count)
            {
                index = 0;
            }
            Current = intentionsVm.Items[index] as Intention;
            if (IsAutoAdvancing)
            {
                AutoAdvanceCountdown = AutoAdvanceDurationSecs;
            }
        }

        public void ToggleAutoAdvance()
        {
            IsAutoAdvancing = !IsAutoAdvancing;
        }

        public bool Any()
        {
            var intentionsVm = App.Instance.AuthManager.IntentionsViewModel;
            return intentionsVm.Items?.Any() == true;
        }
    }
}
