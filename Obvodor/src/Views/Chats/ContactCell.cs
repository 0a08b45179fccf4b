/*
 * Builds a contact list cell. A fixed 50-unit column holds a circular thumbnail bound to
 * PhotoUriThumbnail. A star-sized column holds the Name label stacked above the Number label,
 * centred vertically. The bindings resolve against the cell's item, and the grid and labels stay
 * exposed as settable properties.
 */
using Obvodor.Views.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
  public class ContactCell : ViewCell
  {
    #region Constructor

    public ContactCell()
    {
      // Instantiate
      CellGrid = new Grid { Padding = new Thickness(5, 10) };
      // One auto-height row, so the cell grows with the taller of the thumbnail and the label
      // stack.
      CellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
      CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
      // The star column takes whatever width is left after the 50-unit thumbnail column.
      CellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

      TitleLabel = new TitleLabel { FontSize = 13, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalTextAlignment = TextAlignment.Center };
      TitleLabel.SetBinding(Label.TextProperty, "Name");

      SubtitleLabel = new SubtitleLabel { FontSize = 11, };
      SubtitleLabel.SetBinding(Label.TextProperty, "Number");

      ThumbnailImage = new ImageCircle { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Center, };
      ThumbnailImage.SetBinding(CachedImage.SourceProperty, "PhotoUriThumbnail");

      var labels = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { TitleLabel, SubtitleLabel } };

      CellGrid.Children.Add(ThumbnailImage, 0, 0);
      CellGrid.Children.Add(labels, 1, 0);

      // The grid is the whole visible content of the cell.
      View = CellGrid;
    }

    #endregion

    #region Fields, Properties, and Events

    public Grid CellGrid
    {
      get;
      set;
    }

    public TitleLabel TitleLabel
    {
      get;
      set;
    }

    public ImageCircle ThumbnailImage
    {
      get;
      set;
    }

    public SubtitleLabel SubtitleLabel
    {
      get;
      set;
    }

    #endregion
  }
}
