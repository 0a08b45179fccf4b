using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// Label whose platform renderer draws the part of the text matching Attribution in
    /// AttributedStyle, e.g. the search query in a result title.
    /// </summary>
    public class AttributedLabel : Label
    {
        public static readonly BindableProperty AttributionProperty =
            BindableProperty.Create(nameof(Attribution), typeof(string), typeof(AttributedLabel), null);

        public string Attribution
        {
            get => (string)GetValue(AttributionProperty);
            set => SetValue(AttributionProperty, value);
        }

        public AttributedLabelStyle AttributedStyle { get; set; }
    }
}
