/*
 * Sets up the main tabbed shell with four tabs and a shared title bar holding profile and messages
 * buttons. When the current tab is a TabRootPage, its own NavBarView replaces that title bar. Once
 * the page appears and the Bible check reports nothing needed, a stored deep link is replayed.
 * VerifyCacheModal downloads each listed database from Firebase Storage, trying the
 * current-language copy before the English one, and shows progress. It closes itself when the last
 * file is written.
 */
using Obvodor.Database;
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Users;
using Mivitor.Xampfire.Injections;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Obvodor.Views
{
	public class TabbedMainPage : Xamarin.Forms.TabbedPage
	{
		public TabbedMainPage()
		{
			// Places Android tabs at the bottom; this is set only here, not in Init.
			On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
			// Init clears Children first, so calling it again rebuilds the tabs without
			// duplicates.
			Init();
		}

		public void Init()
		{
			On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);

			Children.Clear();

			Children.Add(new HomePage());
			Children.Add(new PrayerFeeds.PrayerFeedPage());
			Children.Add(new ResourcesPage());
			Children.Add(new GivePage());

			var profilePicNavBarItem = new NavBarItem(FontAwesome.UserCircle, () => Navigation.PushAsync(new ProfilePage()));
			var messagesNavBarItem = new NavBarItem(FontAwesome.Comment, () => Navigation.PushAsync(new Chats.InboxPage()));
			// The badge binds to App.State through the path AuthUser.InboxHasUnread, so it follows
			// the signed-in user's unread flag as it changes.
			messagesNavBarItem.SetBadge(App.State, new Binding($"{nameof(App.State.AuthUser)}.{nameof(Models.User.InboxHasUnread)}"));

			// This bar stays until a TabRootPage tab becomes current; tabs of any other type keep
			// whichever title view was last set.
			var barView = new RootNavBar(null) { RightButton = profilePicNavBarItem, LeftButton = messagesNavBarItem };
			Xamarin.Forms.NavigationPage.SetTitleView(this, barView);
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
			if (CurrentPage is TabRootPage tabRootPage)
			{
				Xamarin.Forms.NavigationPage.SetTitleView(this, tabRootPage.NavBarView);
			}
			if (CurrentPage is IntentionsPage page)
			{
				// The intentions tab is refreshed every time it becomes the selected tab.
				page.Refresh();
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// When BibleNeeded returns true, this method does nothing further.
			var bibleNeeded = await App.Instance.BibleNeeded();

			if (!bibleNeeded)
			{
				// A null, empty or whitespace sticky link is skipped.
				if (!string.IsNullOrWhiteSpace(UserPrefs.StickyDeepLink))
				{
					App.OnDeepLinkRequestReceived(UserPrefs.StickyDeepLink);
				}
			}
		}

		public class Badge
		{
			public string BadgeText { get; set; }
			public Xamarin.Forms.Color BadgeColor { get; set; }
		}
	}

	/// <summary>
	/// Tabs deriving from this are deep-linkable and must supply the title view that TabbedMainPage
	/// shows while they are selected.
	/// </summary>
	public abstract class TabRootPage : ObvodorPage
	{
		protected TabRootPage() : base(deepLinkable: true)
		{
		}

		public abstract View NavBarView { get; }
	}

	public class VerifyCacheModal : ContentPage
	{
		public VerifyCacheModal()
		{
			SetDynamicResource(BackgroundColorProperty, "TertiaryColor");

			var layout = new StackLayout()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = 20
			};

			var header = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Text = i18n.GettingThingsReady,
				FontSize = 24,
				Margin = new Thickness(0, 0, 0, 24),
			};
			header.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

			var progressLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center
			};
			progressLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");

			var progressBar = new ProgressBar { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 12) };

			var loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, IsRunning = true, Margin = new Thickness(0, 24, 0, 0) };

			layout.Children.Add(header);
			layout.Children.Add(progressLabel);
			layout.Children.Add(progressBar);
			layout.Children.Add(loading);

			Content = layout;

			// The download loop is queued on the main thread, so the constructor returns first and
			// the labels and progress bar can be updated directly inside the loop.
			Device.BeginInvokeOnMainThread(new Action(async () =>
			{
				var storage = Framework.Google.Firebase.Storage;
				for (var i = 0; i < DatabasesToBeValidated.Count; i++)
				{
					var db = DatabasesToBeValidated[i];

					// The database is closed before its file is overwritten by the download.
					await db.CloseAsync();

					// Shows the file name up to its first dot, e.g. "bible.db" is shown as
					// "bible".
					progressLabel.Text = i18n.Downloading + " " + db.Name.Split('.')[0] + "...";

					var reference = storage.GetReferenceFromPath(App.CurrentLanguage + "/" + db.Name);
					try
					{
						// This call only checks that the file exists; any exception switches to
						// the English copy under "en/".
						await reference.GetDownloadUrlAsync();
					}
					catch
					{
						reference = storage.GetReferenceFromPath("en/" + db.Name);
					}
					try
					{
						var task = reference.WriteToFile(db.Name);
						task.OnProgress += (object sender, Mivitor.Xampfire.Injections.Firebase.Storage.BaseStorageProgressEventArgs e) =>
						{

							// Combines finished files and the current file's fraction. For
							// example, with 2 databases and the second one half done: (1 + 0.5) /
							// 2 = 0.75.
							var currProgress = (i + e.FractionCompleted) / DatabasesToBeValidated.Count;

							progressBar.ProgressTo(currProgress, 800, Easing.SinInOut);
						};
						Console.WriteLine(await task.Task);
					}
					catch (Exception e)
					{
						Console.WriteLine(e);
						await DisplayAlert(i18n.GettingThingsReady, e.Message, i18n.Ok);
						// Decrementing i makes the loop retry the same database after the alert is
						// dismissed.
						i--;
					}
				}
				await Navigation.PopModalAsync();
			}));
		}

		/// <summary>
		/// A new list is built on every get; it holds only the Bible database.
		/// </summary>
		public static List<SQLiteDatabase> DatabasesToBeValidated
		{
			get
			{
				return new List<SQLiteDatabase>
				{
					App.BibleDatabase,
				};
			}
		}

		/// <summary>
		/// Returns false at the first database whose check fails, and true when every check passes.
		/// </summary>
		public static async Task<bool> IsValid()
		{
			foreach (var db in DatabasesToBeValidated)
			{
				if (!await db.IsValid()) return false;
			}
			return true;
		}
	}
}
