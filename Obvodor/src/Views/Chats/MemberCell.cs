/*
 * Lays out one member row: a round thumbnail, a bold display name and a crown icon, placed in a
 * three-column grid. Every binding is set once in the constructor, using Follower property names
 * against the cell's binding context, so no per-item setup is needed.
 */
using FFImageLoading.Forms;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.Framework;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
	public class MemberCell : ViewCell
	{
		public Grid CellGrid { get; set; }
		public Label TitleLabel { get; set; }
		public ImageCircle ThumbnailImage { get; set; }
		public IconButton AdminIcon { get; set; }

		public MemberCell()
		{
			// InputTransparent lets taps on the crown fall through to the cell, so it acts only as
			// a marker.
			AdminIcon = new IconButton(FontAwesome.Crown, null)
			{
				FontFamily = FontAwesome.FontSolid,
				TextColor = Constants.Colors.Yellow,
				InputTransparent = true,
			};

			// The crown is visible only while the bound IsAdmin is true.
			AdminIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(Follower.IsAdmin));

			CellGrid = new Grid { Padding = new Thickness(5, 10) };
			CellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			// The two fixed 40-unit columns frame the star column, which gives the name all the
			// remaining width.
			CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
			CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

			TitleLabel = new Label
			{
				FontSize = 13,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};

			TitleLabel.SetBinding(Label.TextProperty, nameof(Follower.DisplayName));

			ThumbnailImage = new ImageCircle
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
			};

			ThumbnailImage.SetBinding(CachedImage.SourceProperty, nameof(Follower.Thumbnail));

			CellGrid.Children.Add(ThumbnailImage, 0, 0);
			CellGrid.Children.Add(TitleLabel, 1, 0);
			CellGrid.Children.Add(AdminIcon, 2, 0);

			View = CellGrid;
		}
	}
}
