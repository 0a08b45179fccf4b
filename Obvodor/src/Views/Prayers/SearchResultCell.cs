/*
 * SearchResult is the row model that the search code builds. SearchResultCell shows its Title in
 * bold attributed text, passes Query as the label's attribution, and shows Body below it as a
 * one-line preview.
 */
using Obvodor.Views.CustomRenderers;

using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Prayers
{
	public class SearchResult
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public string Body { get; set; }
		public string Query { get; set; }
	}

	public class SearchResultCell : ViewCell
	{
		public AttributedLabel TitleLabel { get; set; }

		public SearchResultCell()
		{
			TitleLabel = new AttributedLabel
			{
				AttributedStyle = AttributedLabelStyle.Bold,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 16
			};
			TitleLabel.SetBinding(Label.TextProperty, nameof(SearchResult.Title));
			TitleLabel.SetBinding(AttributedLabel.AttributionProperty, nameof(SearchResult.Query));

			var preview = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			preview.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.FadedTextColor));

			preview.SetBinding(Label.TextProperty, nameof(SearchResult.Body));
			// The preview's visibility follows Body through the StringToBoolean converter.
			preview.SetBinding(Label.IsVisibleProperty, nameof(SearchResult.Body), converter: new StringToBoolean());

			var stack = new StackLayout
			{
				Children = { TitleLabel, preview },
				Margin = 10
			};

			View = stack;
		}
	}
}
