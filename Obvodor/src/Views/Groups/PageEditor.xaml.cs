namespace Obvodor.Views.Groups
{
	using System.Collections.ObjectModel;
	using Obvodor.Models.Groups;
	using Obvodor.Views.CustomRenderers;
	using Obvodor.Views.Components;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	/// <seealso cref="Obvodor.Views.Components.ObvodorPage" />
	public class PageEditor : ObvodorPage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageEditor"/> class.
		/// </summary>
		public PageEditor() : base(false)
		{
			// Fixed sample strings fill the draggable list; nothing is read from or saved to a
			// group.
			var list = new ObservableCollection<string>(new[] { "one", "two", "three", "four", "five" });
			var linkLayout = new DraggableListView
			{
				ItemsSource = list,
			};

			Content = linkLayout;
		}

	}

}
