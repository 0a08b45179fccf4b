/*
 * Shows one prayer as a card without the swipe hint. The prayer comes either from a Prayer passed
 * in or from a Firestore document fetched by id. Once the prayer is known, Init sets the content,
 * logs a prayer_prayed analytics event and adds the prayer to the signed-in user's recent
 * resources.
 */
using System;

using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Views.Components;
using System.Collections.Generic;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Views.Prayers
{
	public class PrayerDetailsPage : ObvodorPage
	{
		private Models.Prayer ThisPrayer { get; set; }
		bool ForPrayerReaction { get; set; }

		public PrayerDetailsPage(string prayerId, bool forPrayerReaction = false) : base(false)
		{
			ForPrayerReaction = forPrayerReaction;
			FetchAndInit(prayerId);
		}

		public PrayerDetailsPage(Models.Prayer prayer, bool forPrayerReaction = false) : base(false)
		{
			ForPrayerReaction = forPrayerReaction;
			ThisPrayer = prayer;
			Init();
		}

		async void FetchAndInit(string prayerId)
		{
			IsLoading = true;
			// Runs as async void, so a failed fetch is caught here and leaves the page empty.
			try
			{
				var snapshot = await Firebase.Firestore.GetCollection<Models.Prayer>().GetDocument(prayerId).GetAsync();
				// A missing document leaves the page without content, and the loading flag is
				// still cleared below.
				if (snapshot.Exists)
				{
					ThisPrayer = snapshot.ModelFromData();
					Init();
				}
			}
			catch (Exception)
			{
			}
			IsLoading = false;
		}

		void Init()
		{
			Content = new PrayerCardView(false)
			{
				BindingContext = ThisPrayer
			};

			Analytics.TrackEvent("prayer_prayed", new Dictionary<string, object>
			{
				{ "prayerId", ThisPrayer?.Id } ,
				{ "prayer", ThisPrayer?.Title }
			});

			App.State.AuthUser.AddRecentResource(ThisPrayer.ToResource());
		}
	}
}
