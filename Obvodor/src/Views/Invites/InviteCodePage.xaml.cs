/*
 * Shows a five-digit chat invite code that counts down to expiry, and reports who joined the chat
 * while the page is open. A TimerViewModelObj counts the minutes left, and its MinutesRemaining
 * drives the labels, spinner and code field through bindings. GenerateCode picks an unused code,
 * saves the invite and displays it. Separately, the member collection listener compares each
 * snapshot with the first one to name new members, and it listens only between OnAppearing and
 * OnDisappearing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Views.ValueConverters;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Firestore.ViewModels;

namespace Obvodor.Views.Invites
{
	public partial class InviteCodePage : ContentPage
	{
		/// <summary>
		/// Bindable countdown; the one-minute device timer keeps firing while the value stays above
		/// zero. With a 10-minute setting it reads 10, then 9 a minute later, and the timer stops
		/// once it reaches 0.
		/// </summary>
		class TimerViewModelObj : BindableObject
		{
			public static readonly BindableProperty MinutesRemainingProperty = BindableProperty.Create(nameof(MinutesRemaining), typeof(int), typeof(TimerViewModelObj), default(int), defaultBindingMode: BindingMode.OneWay);
			public int MinutesRemaining
			{
				get => (int)GetValue(MinutesRemainingProperty);
				set => SetValue(MinutesRemainingProperty, value);
			}

			public TimerViewModelObj()
			{
				MinutesRemaining = (int)App.State.Globals.ChatInvites.ShortcodeExpirationMinutes;
				Device.StartTimer(TimeSpan.FromMinutes(1), () =>
				{
					MinutesRemaining--;
					return MinutesRemaining > 0;
				});
			}
		}

		readonly TimerViewModelObj TimerViewModel;

		public InviteCodePage(Models.Chats.Chat chat)
		{
			ThisChat = chat;

			InitializeComponent();

			Title = Framework.i18n.ShareCode;

			TimerViewModel = new TimerViewModelObj();
			ExpirationLabel.BindingContext = TimerViewModel;
			ExpirationLabel.SetBinding(Label.TextProperty, new Binding(nameof(TimerViewModelObj.MinutesRemaining), converter: new MutateConverter<int, string>(i =>
			{
				// The unit is singular only for exactly 1 minute; at 0 the expired text replaces
				// the whole sentence.
				var result = Framework.i18n.InviteCodeExpirationDesc.Replace("$time", i.ToString()).Replace("$minutes", i > 1 ? Framework.i18n.Minutes : Framework.i18n.Minute);
				return i > 0 ? result : Framework.i18n.InviteCodeExpiredDesc;
			})));

			TitleLabel.BindingContext = TimerViewModel;
			TitleLabel.SetBinding(Label.TextProperty, new Binding(nameof(TimerViewModelObj.MinutesRemaining), converter: new MutateConverter<int, string>(i => i > 0 ? Framework.i18n.HeresYourInviteCode : Framework.i18n.InviteCodeExpired)));
			
			Spinner.BindingContext = TimerViewModel;
			Spinner.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(TimerViewModelObj.MinutesRemaining), converter: new MutateConverter<int, bool>(i => i > 0)));

			InviteCode.BindingContext = TimerViewModel;
			InviteCode.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(TimerViewModelObj.MinutesRemaining), converter: new MutateConverter<int, bool>(i => i > 0)));

			CopyButton.Command = new Command(() => Clipboard.SetTextAsync(InviteCode.Text));

			ViewModel = new CollectionViewModel<Models.Chats.Member>(Firebase.Firestore)
			{
				ExplicitPath = ThisChat.GetSubcollectionRef<Models.Chats.Member>().GetPath()
			};
			ViewModel.Updated += MemberCollectionChanged;

			GenerateCode();
		}

		async Task<Models.Invites.ChatInvite> NewChatInviteAsync()
		{
			var bytes = new byte[4];
			using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
			// Four random bytes read as an unsigned integer, taken mod 90000 and offset by 10000,
			// always give 10000 to 99999; a value of 90005 gives 10005.
			var code = (10000 + BitConverter.ToUInt32(bytes, 0) % 90000).ToString();
			var doc = await Firebase.Firestore.GetCollection<Models.Invites.ChatInvite>().GetDocument(code).GetAsync();
			// A code already used as a chat invite document ID is discarded and a new one is drawn
			// recursively until a free one is found.
			if (doc.Exists) return await NewChatInviteAsync();

			var invite = new Models.Invites.ChatInvite
			{
				Type = Models.Invites.InviteType.ShortCode,
				UserId = App.State.AuthUser.Id,
				UserName = App.State.AuthUser.FullName,
				DocumentId = ThisChat.Id,
				DocumentName = ThisChat.Name,
				JourneyId = ThisChat.ActiveJourney?.Id
			};
			invite.SetId<Models.Invites.ChatInvite>(code);

			Analytics.TrackEvent("invite_code_generated", new Dictionary<string, object>
			{
				{ "chatId", invite.DocumentId }
			});

			return invite;
		}

		async void GenerateCode()
		{
			var invite = await NewChatInviteAsync();
			// The invite, keyed by its code, is upserted before the code is shown on screen.
			await invite.UpsertAsync(false);
			InviteCode.Text = invite.Id;
		}

		void MemberCollectionChanged(object sender, CollectionViewModel<Models.Chats.Member>.QueryUpdatedArgs e)
		{
			var members = e.Snapshot.ModelsFromData();
			// The first snapshot sets the baseline; later ones list only members missing from it,
			// so with a baseline of A and B and a snapshot of A, B and C, only C is named.
			if (ExistingMemberIds == null) ExistingMemberIds = members.Select(m => m.Id);
			var newMemberNames = members.Where(m => !ExistingMemberIds.Contains(m.Id)).Select(m => m.DisplayName);
			MembersJoinedLabel.Text = newMemberNames.Any() ? string.Join(", ", newMemberNames) + " " + Framework.i18n.JoinedPlural : Framework.i18n.JoinPending;
		}

		CollectionViewModel<Models.Chats.Member> ViewModel { get; set; }
		Models.Chats.Chat ThisChat { get; set; }

		IEnumerable<string> ExistingMemberIds { get; set; } = null;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			ViewModel.StartListening();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			ViewModel.StopListening();
		}
	}
}
