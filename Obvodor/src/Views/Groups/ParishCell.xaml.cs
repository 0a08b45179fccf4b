/*
 * A parish row: DetailCell is given the name, address and display-distance property paths.
 */
using Obvodor.Views.Controls;

namespace Obvodor.Views.Groups
{
  public class ParishCell : DetailCell
  {
    public ParishCell() : base("Name", "Location.Address", "Location.GeoPoint.DisplayDistance")
    {

    }
  }
}
