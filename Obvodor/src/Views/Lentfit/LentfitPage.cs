/*
 * Shows a date-ordered Lent fitness program read from Firestore: a progress ring with the day's
 * title, focus and offering badges, and one block per section of the day. Each time the collection
 * updates, InitDay picks a day and hands it to NavToDay. NavToDay makes that day the page's
 * BindingContext, points the previous and next buttons at the neighbouring items, rebuilds the
 * sections and moves the ring. Listening starts when the page appears and stops when it
 * disappears. A toolbar button opens a reminder goal, reusing the goal id stored in the user's
 * preferences when there is one.
 */
using ProgressRingControl.Forms.Plugin;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Lentfit;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.Goals;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Obvodor.Views.Lentfit
{
	public class LentfitPage : ObvodorPage
	{
		ProgressRing Ring { get; set; }
		Label DayLabel { get; set; }
		Label TitleLabel { get; set; }
		Label FocusLabel { get; set; }
		IconButton FocusIcon { get; set; }
		Label OfferingLabel { get; set; }
		IconButton OfferingIcon { get; set; }
		Label WarmUpLabel { get; set; }
		Label ExerciseLabel { get; set; }
		Label CoolDownLabel { get; set; }
		CollectionViewModel<LentfitDay> ViewModel { get; set; }
		IconButton PrevDayButton { get; set; }
		IconButton NextDayButton { get; set; }
		StackLayout Sections { get; set; }

		/// <summary>
		/// Falls back to a new default object when Preferences or Lentfit is null, so callers can
		/// read GoalId and SeenInstructions without null checks.
		/// </summary>
		User.PreferencesObject.LentfitObject LentfitPrefs => App.State.AuthUser.Preferences?.Lentfit ?? new User.PreferencesObject.LentfitObject();

		public LentfitPage() : base(false)
		{
			Title = i18n.LentFit;

			// Ordering by Date is what InitDay and NavToDay rely on: the first item is treated as
			// the start, the last as the end, and index plus one as the next day.
			ViewModel = new CollectionViewModel<LentfitDay>(Framework.Google.Firebase.Firestore) { OrderBy = "Date" };

			ViewModel.Updated += InitDay;

			Ring = new ProgressRing
			{
				Margin = 20,
				RingThickness = 20,
				RingProgressColor = Constants.Colors.Purple,
				RingBaseColor = Constants.Colors.LightGray,
				AnimationEasing = Easing.CubicInOut,
				AnimationLength = 1000,
			};

			TitleLabel = new Label
			{
				FontSize = 22,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			DayLabel = new Label
			{
				IsVisible = false,
				Text = i18n.Day.ToUpper(),
				FontSize = 20,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.End
			};

			FocusLabel = BadgeLayout.NewBadgeLabel;
			FocusIcon = BadgeLayout.NewBadgeIcon;
			OfferingLabel = BadgeLayout.NewBadgeLabel;
			OfferingIcon = BadgeLayout.NewBadgeIcon;

			StackLayout badges = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 10,
				Padding = 10,
				Children = {
					new BadgeLayout(i18n.Focus.ToUpper(), FocusLabel, FocusIcon){ MinimumWidthRequest = 150 },
					new BadgeLayout(i18n.Offering.ToUpper(), OfferingLabel, OfferingIcon){ HorizontalOptions = LayoutOptions.EndAndExpand },
				}
			};

			badges.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

			// Ring fills the whole square. DayLabel takes the top 40% with bottom-aligned text, so
			// the caption sits just above the centred 150x150 TitleLabel.
			AbsoluteLayout ringLayout = new AbsoluteLayout
			{
				HeightRequest = 240,
				WidthRequest = 240,
				BackgroundColor = Color.White,
				Children = {
					{ Ring, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All },
					{ DayLabel, new Rectangle(0,0,1,.4), AbsoluteLayoutFlags.All },
					{ TitleLabel, new Rectangle(.5,.5,150,150), AbsoluteLayoutFlags.PositionProportional },
				}
			};

			// Starts with empty text. The binding set further down fills the text, and NavToDay
			// controls whether the button is visible.
			PrevDayButton = new IconButton("")
			{
				TextColor = Color.DimGray,
				FontFamily = FontAwesome.FontLight,
				FontSize = 18,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			// Both buttons share one handler, which reads the target day from the clicked button's
			// own BindingContext.
			PrevDayButton.Clicked += NavButtonClicked;

			NextDayButton = new IconButton("")
			{
				TextColor = Color.DimGray,
				FontFamily = FontAwesome.FontLight,
				FontSize = 18,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			NextDayButton.Clicked += NavButtonClicked;

			StackLayout navBar = new StackLayout
			{
				Spacing = 0,
				Margin = 10,
				Orientation = StackOrientation.Horizontal,
				Children = {
					PrevDayButton,
					NextDayButton
				}
			};

			ringLayout.Children.Add(navBar, new Rectangle(0, 0, 1, 50), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			// The path resolves against the label's inherited BindingContext, which is the current
			// LentfitDay. A numeric title such as "12" shows the caption and a 70pt number; any
			// other title hides the caption and uses 22pt.
			DayLabel.SetBinding(IsVisibleProperty, nameof(Title), converter: new MutateConverter<string, bool>(t => int.TryParse(t, out var n)));
			TitleLabel.SetBinding(Label.FontSizeProperty, nameof(Title), converter: new MutateConverter<string, double>(t => int.TryParse(t, out var n) ? 70 : 22));

			FocusLabel.SetBinding(Label.TextProperty, nameof(LentfitDay.Focus));
			FocusIcon.SetBinding(Button.TextProperty, nameof(LentfitDay.FocusIcon));
			OfferingLabel.SetBinding(Label.TextProperty, nameof(LentfitDay.Offering));
			OfferingIcon.SetBinding(Button.TextProperty, nameof(LentfitDay.OfferingIcon));

			// Binds to the NavName of the neighbouring day held in the button's BindingContext. A
			// blank name yields null text instead of a lone arrow.
			PrevDayButton.SetBinding(Button.TextProperty, nameof(LentfitDay.NavName), converter: new MutateConverter<string, string>(i => string.IsNullOrWhiteSpace(i) ? null : $"{FontAwesome.AngleLeft} {i}"));
			NextDayButton.SetBinding(Button.TextProperty, nameof(LentfitDay.NavName), converter: new MutateConverter<string, string>(i => string.IsNullOrWhiteSpace(i) ? null : $"{i} {FontAwesome.AngleRight}"));

			Sections = new StackLayout
			{
				Padding = 10,
				Margin = new Thickness(0, 10, 0, 0)
			};

			Content = new StackLayout
			{
				Spacing = 0,
				Children = {
					ringLayout,
					badges,
					Sections,
				}
			};

			ToolbarItems.Add(new ToolbarItem
			{
				Icon = (FileImageSource)"ic_action_add_alert",
				Command = new Command(OpenReminder)
			});
		}

		void OpenReminder()
		{
			GoalDetailsPage goalPage = null;

			// A null GoalId makes the comparison false, so both null and empty ids lead to
			// building a new goal.
			if (LentfitPrefs.GoalId?.Length > 0)
			{
				goalPage = new GoalDetailsPage(LentfitPrefs.GoalId);
			}
			else
			{
				// The new goal carries the Lentfit title and body, is reminded at 7:00 and recurs
				// daily.
				var goal = new Goal
				{
					Title = i18n.LentfitGoalTitle,
					Content = i18n.LentfitGoalBody,
					RemindHour = 7,
					RemindMinute = 0,
				};

				goal.SetRecurType("Daily", 0, 0);

				goalPage = new GoalDetailsPage(goal);
			}

			Navigation.PushAsync(goalPage);
		}

		void NavButtonClicked(object sender, EventArgs e)
		{
			// NavToDay ignores null, so a button with no neighbour bound does nothing.
			NavToDay((sender as BindableObject).BindingContext as LentfitDay);
		}

		void InitDay(object sender, CollectionViewModel<LentfitDay>.QueryUpdatedArgs e)
		{
			// An empty result leaves the page as it was.
			if (ViewModel.Items.Count > 0)
			{
				var now = DateTime.Now.Date;
				var lentfitDay = BindingContext as LentfitDay;

				// When a day is already shown, the same item is re-found by Id, so a refresh keeps
				// the user's place instead of jumping back to today. Otherwise the item dated
				// today is used.
				var dayToShow = (lentfitDay != null ? 
					ViewModel.Items.FirstOrDefault(i => i.Id == lentfitDay.Id) : 
					ViewModel.Items.FirstOrDefault(i => i is LentfitDay l && l.Date.Date == now)) as LentfitDay;

				if (dayToShow != null)
				{
					TitleLabel.SetBinding(Label.TextProperty, nameof(LentfitDay.Title));
					NavToDay(dayToShow);
				}
				else
				{
					// The title binding is removed first so that setting Text by hand is not
					// overwritten. If today falls inside the range but has no item, the text stays
					// unchanged.
					TitleLabel.RemoveBinding(Label.TextProperty);

					var startItem = ViewModel.Items.FirstOrDefault() as LentfitDay;
					var endItem = ViewModel.Items.LastOrDefault() as LentfitDay;

					if (startItem != null && now < startItem.Date.Date)
					{
						// Counts whole days between midnights. For example, a start of March 6
						// viewed on March 1 gives "5".
						TitleLabel.Text = $"{(startItem.Date.Date - now).TotalDays} {i18n.DaysTilLent}";
					}
					else if (endItem != null && now > endItem.Date.Date)
					{
						TitleLabel.Text = i18n.HeIsRisen;
					}
				}
			}
		}

		void NavToDay(LentfitDay newDay)
		{
			if (newDay == null) return;

			// Setting this updates every label bound to the day: title, badges and icons.
			BindingContext = newDay;

			var newDayIndex = ViewModel.Items.IndexOf(newDay);
			// ElementAtOrDefault returns null past either end, so the first item has no previous
			// day and the last has no next day.
			var nextDay = ViewModel.Items.ElementAtOrDefault(newDayIndex + 1) as LentfitDay;
			var prevDay = ViewModel.Items.ElementAtOrDefault(newDayIndex - 1) as LentfitDay;

			// The next button is hidden for days dated after today, so the user cannot browse
			// ahead.
			NextDayButton.IsVisible = nextDay != null && nextDay.Date.Date <= DateTime.Now.Date;
			PrevDayButton.IsVisible = prevDay != null;

			NextDayButton.BindingContext = nextDay;
			PrevDayButton.BindingContext = prevDay;

			Sections.Children.Clear();

			// Sections are sorted by key so they always appear in the same order; the old blocks
			// are cleared above so they do not stack up.
			foreach (var section in newDay.Sections.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value))
			{
				Sections.Children.Add(new SectionLayout(section.HeaderIcon, section.Title, section.Content));
			}

			// The fraction is the day's position in the list. For example, index 4 of 40 items
			// gives 5/40 = 0.125, animated over 500 ms.
			Ring.ProgressTo((double)(newDayIndex + 1) / ViewModel.Items.Count, 500, Easing.CubicInOut);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Listening runs only while the page is visible, which matches StopListening in
			// OnDisappearing.
			ViewModel.StartListening();

			ShowInstructions();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			ViewModel.StopListening();
		}

		/// <summary>
		/// Runs on each appearance until the seenInstructions flag written here shows up in the
		/// user's preferences.
		/// </summary>
		async void ShowInstructions()
		{
			if (!LentfitPrefs.SeenInstructions)
			{
				await DisplayAlert(i18n.LentfitGetStartedTitle, i18n.LentfitGetStarted, i18n.Ok);

				await App.State.AuthUser.GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>()
				{
					["preferences.lentfit.seenInstructions"] = true,
				});
			}
		}

		/// <summary>
		/// Storing the id lets OpenReminder open this goal next time instead of creating a new one.
		/// </summary>
		public async void SetGoal(Goal goal)
		{
			await App.State.AuthUser.GetDocumentRef<User>().UpdateAsync(new Dictionary<string, object>()
			{
				["preferences.lentfit.goalId"] = goal.Id,
			});
		}

		/// <summary>
		/// Builds an icon and a title in a header row, with the section's body text underneath.
		/// </summary>
		public class SectionLayout : StackLayout
		{
			IconButton Icon { get; set; }
			Label Title { get; set; }
			LinkableLabel Body { get; set; }

			public SectionLayout(string icon, string title, string content)
			{
				Icon = new IconButton(icon)
				{
					WidthRequest = 40,
					FontSize = 24,
				};
				Icon.SetDynamicResource(Button.TextColorProperty, "FadedTextColor");

				Title = new StatusLabel(title)
				{
					FontSize = 15,
					VerticalTextAlignment = TextAlignment.Center,
				};

				StackLayout header = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						Icon,
						Title,
					}
				};

				Body = new LinkableLabel
				{
					Text = content,
					FontSize = 16,
				};
				Body.SetDynamicResource(Label.TextColorProperty, "FadedTextColor");

				Children.Add(header);
				Children.Add(Body);

				Spacing = 0;
			}
		}

		/// <summary>
		/// Places the icon to the left of a caption stacked above a value label. The label and icon
		/// are passed in so the page can bind them.
		/// </summary>
		public class BadgeLayout : StackLayout
		{
			IconButton Icon { get; set; }
			Label Title { get; set; }
			Label Content { get; set; }

			/// <summary>
			/// Returns a new label on every access, so each badge gets its own instance.
			/// </summary>
			public static FadedLabel NewBadgeLabel => new FadedLabel
			{
				FontSize = 14,
			};

			public static IconButton NewBadgeIcon => new IconButton("")
			{
				WidthRequest = 60,
				FontSize = 40,
				FontFamily = ObvodorFont.Font,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				TextColor = Constants.Colors.HighlightColor
			};

			public BadgeLayout(string title, Label label, IconButton icon)
			{
				Orientation = StackOrientation.Horizontal;
				Children.Add(icon);
				Children.Add(new StackLayout
				{
					VerticalOptions = LayoutOptions.Start,
					Spacing = 0,
					Children = {
						new StatusLabel(title)
						{
							FontSize = 12,
						},
						label,
					}
				});
			}
		}
	}
}
