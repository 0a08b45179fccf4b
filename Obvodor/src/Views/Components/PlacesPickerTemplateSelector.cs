/*
 * Chooses how each row of a places picker list is drawn: Group items get a detail cell with name,
 * address and distance, Church items get a similar cell, and anything else becomes a text cell
 * bound to a Description property. The three templates are built once and reused for every item.
 */
using Obvodor.Models.Groups;
using Obvodor.Models.MassTimes;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    class PlacesPickerTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate PredictionTemplate;
        readonly DataTemplate ParishTemplate;
        readonly DataTemplate MassTimesTemplate;

        public PlacesPickerTemplateSelector()
        {
            PredictionTemplate = new DataTemplate(typeof(Controls.DynamicTextCell));
            PredictionTemplate.SetBinding(TextCell.TextProperty, nameof(Framework.Google.Response.PlaceResponse.Prediction.Description));
            ParishTemplate = new DataTemplate(typeof(ParishCell));
            MassTimesTemplate = new DataTemplate(typeof(MassTimesCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Group)
                return ParishTemplate;

            if (item is Church)
                return MassTimesTemplate;

            // Any other item, including null, falls through to the prediction text cell.
            return PredictionTemplate;
        }

        class ParishCell : Controls.DetailCell
        {
            public ParishCell() : base(nameof(Group.Name), "Location.Address", "Location.GeoPoint.DisplayDistance")
            {
                // A group with a null Id is given a fixed height of 150; any other Id yields -1,
                // which in Xamarin.Forms means no explicit height request.
                View.SetBinding(VisualElement.HeightRequestProperty, nameof(Group.Id), converter: new MutateConverter<string, double>(id => id == null ? 150 : -1));
            }
        }

        class MassTimesCell : Controls.DetailCell
        {
            public MassTimesCell() : base(nameof(Church.Name), nameof(Church.Address), nameof(Church.DisplayDistance))
            { }
        }
    }
}
