/*
 * Builds the Resources tab as three tile sections: sacraments and growth tiles are added once in
 * the constructor, while the prayer section is rebuilt on every appearance. The prayer section
 * starts with three fixed tiles, then adds up to MaxPrayerCount prayers taken from the signed-in
 * user's recent resources. Any remaining slots are filled from the global prayers index, so the
 * prayer section can hold at most twelve tiles.
 */
using Obvodor.Framework;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using System.Linq;
using Xamarin.Forms;


namespace Obvodor.Views
{

    public partial class ResourcesPage : ObvodorPage
    {
		/// <summary>
		/// Limits only the prayers added after the three fixed prayer tiles; both the recent list
		/// and the top-up are sized against it.
		/// </summary>
		public const int MaxPrayerCount = 9;

        public ResourcesPage()
			: base(deepLinkable:false)
        {
			InitializeComponent();

			Title = i18n.Resources;
			IconImageSource = "ic_resources";

			SacramentsLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Adoration() });
			SacramentsLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Confession() });
			SacramentsLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.MassTimes() });

			GrowLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Bible() });
			GrowLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Catechism() });
			GrowLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.MassReadings() });
			GrowLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.PopeTweets() });

			// Fills the prayer section once at construction; OnAppearing runs the same rebuild
			// again later.
			RedrawPrayers();
        }

		private void AllPrayersButton_Clicked(object sender, System.EventArgs e)
		{
			Navigation.PushAsync(new Prayers.PrayersPage(forPrayerReaction: false));
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Rebuilding on each appearance lets changes to the user's recent resources since the
			// last visit show up.
			RedrawPrayers();
		}

		private void RedrawPrayers()
		{
			// Clearing first stops repeated calls from stacking duplicate tiles.
			PrayLayout.Children.Clear();
			PrayLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Rosary() });
			PrayLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.DivineMercyChaplet() });
			PrayLayout.Children.Add(new ResourceTile { BindingContext = new Models.PrayResource.Stations() });
			// Keeps the order of RecentResources but drops every entry that is not a prayer.
			var prayers = App.State.AuthUser.RecentResources.Where(r => r.IsPrayer).Take(MaxPrayerCount).ToList();

			// Fills the missing slots with index prayers not shown yet, sorted by title. For example,
			// 4 recent prayers leave 5 slots for the first 5 other titles alphabetically.
			if (prayers.Count < MaxPrayerCount)
			{

				var diff = MaxPrayerCount - prayers.Count;
				// An index entry is skipped when a recent prayer's Link exactly equals the prayer
				// link prefix plus its key. OrderBy buffers the filtered index before AddRange
				// inserts anything, so the filter sees only the recent prayers.
				prayers.AddRange(App.State.Globals.PrayersIndex.Where(p => !prayers.Any(r => r.Link == "https://app.example/prayers/" + p.Key)).OrderBy(p => p.Value).Take(diff).Select(p =>
				{

					var link = "https://app.example/prayers/" + p.Key;
					return new Models.PrayResource
					{
						Title = p.Value,
						Link = link,
						Image = "https://assets.example/resources/pray.png",
					};

				}));
			}

			foreach (var prayer in prayers)
			{
				// Recent prayers come first in their original order, followed by the alphabetical
				// top-up.
				PrayLayout.Children.Add(new ResourceTile { BindingContext = prayer });
			}
		}
    }
}
