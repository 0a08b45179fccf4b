/*
 * Builds the rosary menu page: a ListView whose items come from a converter bound to
 * App.State.AuthUser, so the list is rebuilt whenever that property changes. Each item is a
 * RosaryOption made fresh by one of the static factory properties. A "continue" entry is put first
 * when the user's saved progress is part-way through. Tapping an item pushes a RosaryPage seeded
 * with that option, or a DivineMercyChapletPage for the Divine Mercy set. FromId maps a stored id
 * or localized title back to an option and its starting bead.
 */
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Obvodor.Models.User.PreferencesObject;
using Obvodor.Views.Components;
using static Obvodor.Views.Chats.GroupPostCell;
using Obvodor.Framework;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Rosary
{
    public class RosaryHomePage : ObvodorPage
    {
        ListView OptionsList { get; set; }



        public RosaryHomePage() : base(false)
        {
            Title = i18n.Rosary;

            // BindingContext is App.State so the ItemsSource binding below resolves the AuthUser
            // path against it; HasUnevenRows lets each RosaryOptionCell size itself.
            OptionsList = new ListView
            {
                BindingContext = App.State,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(RosaryOptionCell))
            };

            OptionsList.ItemTapped += (sender, e) =>
            {
                var option = (RosaryOption)e.Item;

                Page page;
                // Only the Divine Mercy set gets its own page; every other set, including the
                // continue and today entries, opens RosaryPage with the whole option so it can
                // begin at StartingPrayerIndex.
                if (option.Mysteries != RosaryHelpers.MysterySet.DivineMercy)
                    page = new RosaryPage(option);
                else
                    page = new DivineMercyChapletPage();

                Navigation.PushAsync(page);
            };


            // The user argument is never read; it only triggers a rebuild, so the list picks up
            // changed preferences, such as the saved last prayer, each time AuthUser is
            // reassigned.
            var converter = new MutateConverter<Models.User, ObservableCollection<RosaryOption>>(user =>
            {
                var options = new ObservableCollection<RosaryOption>
                {
                    // Order matters
                    RosaryOption.TodaysMysteries,
                    RosaryOption.JoyfulMysteries,
                    RosaryOption.SorrowfulMysteries,
                    RosaryOption.GloriousMysteries,
                    RosaryOption.LuminousMysteries,
                    RosaryOption.DivineMercyChaplet
                };
                var lastRosary = RosaryOption.ContinueLastRosary;
                // ContinueLastRosary is null when there is no progress to resume; when present it
                // sits above today's mysteries.
                if (lastRosary != null)
                    options.Insert(0, lastRosary);

                return options;
            });

            OptionsList.SetBinding(ListView.ItemsSourceProperty, nameof(App.State.AuthUser), converter: converter);
            Content = OptionsList;
        }


        /// <summary>
        /// One menu entry; three of these Id values are also repeated as literals in
        /// RosaryOptionCell to choose the highlight colour.
        /// </summary>
        public class RosaryOption
        {
            public const string TodaysMysteriesId = "today";
            public const string LiveRosaryId = "live";
            public const string ContinueLastRosaryId = "continue";

            public const string JoyfulMysteriesId = "joyful";
            public const string SorrowfulMysteriesId = "sorrowful";
            public const string GloriousMysteriesId = "glorious";
            public const string LuminousMysteriesId = "luminous";
            public const string DivineMercyChapletId = "dmc";


            public string Id { get; set; }

            public string Title { get; set; }
            public string Subtitle { get; set; }
            public string Thumbnail { get; set; }

            public RosaryHelpers.MysterySet Mysteries { get; set; }
            public int StartingPrayerIndex { get; set; }


            /// <summary>
            /// Every option starts at RosaryPage's default first prayer unless a factory overrides
            /// StartingPrayerIndex afterwards.
            /// </summary>
            public RosaryOption()
            {
                StartingPrayerIndex = RosaryPage.StartingPrayerIndex;
            }

            public RosaryOption(string id, RosaryHelpers.MysterySet mysterySet) : this()
            {
                Id = id;
                Mysteries = mysterySet;
                Thumbnail = RosaryHelpers.ImageFromSet(mysterySet, true);
            }



            /// <summary>
            /// Recomputed from the signed-in user's saved rosary preferences on each read; missing
            /// preferences fall back to a new RosaryObject.
            /// </summary>
            public static RosaryOption ContinueLastRosary
            {
                get
                {
                    var rosaryObject = App.State.AuthUser.Preferences?.Rosary ?? new RosaryObject();
                    var lastPrayer = rosaryObject.LastPrayer;
                    // The stored mystery number is cast straight to the enum without a range
                    // check.
                    var mysterySet = (RosaryHelpers.MysterySet)rosaryObject.LastMystery;

                    // Only a saved prayer strictly between 0 and RosaryPage.StartingPrayerIndex is
                    // resumable; a saved 0, a negative value, or anything at or above the default
                    // start yields no continue entry.
                    if (lastPrayer <= 0 || lastPrayer >= RosaryPage.StartingPrayerIndex)
                        return null;

                    return new RosaryOption(ContinueLastRosaryId, mysterySet)
                    {
                        Title = i18n.ContinueRosary,
                        Subtitle = RosaryHelpers.TitleForSet(mysterySet),
                        StartingPrayerIndex = lastPrayer
                    };
                }
            }
            public static RosaryOption LiveRosary
            {
                get
                {
                    // TodaysMysteries returns a new instance, so renaming it here leaves other
                    // uses untouched; the subtitle keeps today's set name.
                    var rosary = TodaysMysteries;

                    rosary.Id = LiveRosaryId;
                    rosary.Title = i18n.LiveRosary;
                    
                    
                    return rosary;
                }
            }
            public static RosaryOption TodaysMysteries
            {
                get
                {
                    var set = RosaryHelpers.MysterySet.Luminous;
                    var subtitle = i18n.LuminousMysteries;

                    // Uses the device's local day: Monday and Saturday give Joyful, Tuesday and
                    // Friday Sorrowful, Sunday and Wednesday Glorious; Thursday matches no case
                    // and keeps the Luminous defaults set above.
                    switch (System.DateTime.Now.DayOfWeek)
                    {
                        case System.DayOfWeek.Monday:
                        case System.DayOfWeek.Saturday:
                            set = RosaryHelpers.MysterySet.Joyful;
                            subtitle = i18n.JoyfulMysteries;
                            break;

                        case System.DayOfWeek.Tuesday:
                        case System.DayOfWeek.Friday:
                            set = RosaryHelpers.MysterySet.Sorrowful;
                            subtitle = i18n.SorrowfulMysteries;
                            break;

                        case System.DayOfWeek.Sunday:
                        case System.DayOfWeek.Wednesday:
                            set = RosaryHelpers.MysterySet.Glorious;
                            subtitle = i18n.GloriousMysteries;
                            break;
                    }


                    return new RosaryOption(TodaysMysteriesId, set)
                    {
                        Title = i18n.TodaysMysteries,
                        Subtitle = subtitle
                    };
                }
            }
            /// <summary>
            /// Each of these properties builds a new object per read, so callers such as FromId can
            /// mutate the result without affecting later reads.
            /// </summary>
            public static RosaryOption DivineMercyChaplet => new RosaryOption(DivineMercyChapletId, RosaryHelpers.MysterySet.DivineMercy)
            {
                Title = i18n.DivineMercyChaplet,
                Subtitle = i18n.JesusITrustInYou
            };
            public static RosaryOption GloriousMysteries => new RosaryOption(GloriousMysteriesId, RosaryHelpers.MysterySet.Glorious)
            {
                Title = i18n.GloriousMysteries,
                Subtitle = i18n.GloriousDays
            };
            public static RosaryOption SorrowfulMysteries => new RosaryOption(SorrowfulMysteriesId, RosaryHelpers.MysterySet.Sorrowful)
            {
                Title = i18n.SorrowfulMysteries,
                Subtitle = i18n.SorrowfulDays
            };
            public static RosaryOption JoyfulMysteries => new RosaryOption(JoyfulMysteriesId, RosaryHelpers.MysterySet.Joyful)
            {
                Title = i18n.JoyfulMysteries,
                Subtitle = i18n.JoyfulDays
            };
            public static RosaryOption LuminousMysteries => new RosaryOption(LuminousMysteriesId, RosaryHelpers.MysterySet.Luminous)
            {
                Title = i18n.LuminousMysteries,
                Subtitle = i18n.LuminousDays
            };

            /// <summary>
            /// Accepts either an Id constant or, for the five fixed sets, the current localized
            /// title; an unrecognised string falls through every branch and returns null.
            /// </summary>
            public static RosaryOption FromId(string rosaryOptionId, int beadIndex = RosaryPage.StartingPrayerIndex)
            {
                RosaryOption option = null;
                
                if (rosaryOptionId == TodaysMysteriesId)
                    option = TodaysMysteries;
                
                else if (rosaryOptionId == ContinueLastRosaryId)
                    option = ContinueLastRosary;

                else if (rosaryOptionId == LiveRosaryId)
                    option = LiveRosary;

                else if (rosaryOptionId == GloriousMysteriesId || rosaryOptionId == i18n.GloriousMysteries)
                    option = GloriousMysteries;

                else if (rosaryOptionId == SorrowfulMysteriesId || rosaryOptionId == i18n.SorrowfulMysteries)
                    option = SorrowfulMysteries;

                else if (rosaryOptionId == JoyfulMysteriesId || rosaryOptionId == i18n.JoyfulMysteries)
                    option = JoyfulMysteries;

                else if (rosaryOptionId == LuminousMysteriesId || rosaryOptionId == i18n.LuminousMysteries)
                    option = LuminousMysteries;

                else if (rosaryOptionId == DivineMercyChapletId || rosaryOptionId == i18n.DivineMercyChaplet)
                    option = DivineMercyChaplet;


                // The continue option keeps its saved prayer instead of beadIndex:
                // FromId("joyful", 5) starts Joyful at 5, while FromId("continue", 5) keeps the
                // stored LastPrayer or returns null if nothing is resumable.
                if (rosaryOptionId != ContinueLastRosaryId && option != null)
                    option.StartingPrayerIndex = beadIndex;


                return option;
            }
        }
    }
}
