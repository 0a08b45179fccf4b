/*
 * Shows a modal list of Bible versions grouped by language and reports the one that is tapped.
 * Tapping updates the check marks, raises Selected and then closes the page, while Cancel closes
 * it without raising Selected.
 */
using Obvodor.Models.Bible;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;

namespace Obvodor.Views.OnBoarding
{
	public partial class BiblePicker : ContentPage
	{
		public event EventHandler<SelectedArgs> Selected;

		private BibleVersion SelectedBibleVersion { get; set; }
		private List<BibleList> BiblesList { get; set; }

		public BiblePicker ()
		{
			InitializeComponent ();
		}

		public BiblePicker(BibleVersion selectedVersion)
			: this()
		{
			// Each table entry becomes one group labelled by its key. A null table leaves the list
			// null, which UpdateSelection skips.
			BiblesList = App.State.Globals.BibleVersions?
				.Select(arg => new BibleList(arg.Value) { Language = arg.Key })
				.ToList();

			BiblesListView.ItemsSource = BiblesList;
			UpdateSelection(selectedVersion);

			BiblesListView.ItemTapped += (sender, e) => {
				// The tapped item is cast to a BibleVersion.
				UpdateSelection((BibleVersion) e.Item);
				if (Selected != null)
				{
					Selected.Invoke(this, new SelectedArgs { SelectedBibleVersion = SelectedBibleVersion });
				}
				Navigation.PopModalAsync();
			};
		}

        async void Cancel_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}

		void UpdateSelection(BibleVersion selectedVersion)
		{
			SelectedBibleVersion = selectedVersion;
			if (BiblesList != null)
			{
				foreach (var bibleList in BiblesList)
				{
					if (bibleList != null)
					{
						foreach (var bibleVersion in bibleList)
						{
							// Comparing by Key checks every matching version, including one
							// repeated under several languages, and unchecks all the others.
							bibleVersion.IsChecked = SelectedBibleVersion?.Key == bibleVersion.Key;
						}
					}
				}
			}
		}

		public class SelectedArgs : EventArgs
		{
			public BibleVersion SelectedBibleVersion { get; set; }
		}
	}
}
