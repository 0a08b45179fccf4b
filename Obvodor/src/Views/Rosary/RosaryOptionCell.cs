/*
 * Renders a RosaryOption row through GroupPostCell, binding thumbnail, title and subtitle by
 * property name and shading the continue, today and Divine Mercy entries with the secondary
 * background.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Chats;
using Obvodor.Views.ValueConverters;

using static Obvodor.Constants.Colors;

namespace Obvodor.Views.Rosary
{
    public class RosaryOptionCell : GroupPostCell
    {
        public RosaryOptionCell() : base("Thumbnail", "Title", "Subtitle", null, null, GroupPostCellLinkBehavior.None, true)
        {
            var allBackgroundConverter = new MutateConverter<string, Color>(id =>
            {
                // These literals must match RosaryOption's id constants.
                var specialCells = new string[] {"continue", "today", "dmc"};

                return specialCells.Contains(id) ? SecondaryBackgroundColor : Color.Transparent;
            });

            PostGrid.SetBinding(VisualElement.BackgroundColorProperty, nameof(Id), converter: allBackgroundConverter);
        }
    }
}
