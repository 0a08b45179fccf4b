/*
 * Picks a list cell template from each item's runtime type: TocEntry items get TocCell and
 * SearchResult items get SearchResultCell.
 */
using Obvodor.Framework;
using Obvodor.Models.Catechism;

using Xamarin.Forms;

namespace Obvodor.Views.Catechism
{
    public class ToCTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate ToCTemplate;
        private readonly DataTemplate SearchTemplate;

        /// <summary>
        /// Both templates are built once and shared by every item.
        /// </summary>
        public ToCTemplateSelector()
        {
            ToCTemplate = new DataTemplate(typeof(TocCell));
            SearchTemplate = new DataTemplate(typeof(SearchResultCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is TocEntry)
            {
                return ToCTemplate;
            }
            else if (item is SearchResult)
            {
                return SearchTemplate;
            }
            // Any other item type gets no template.
            return null;
        }
    }
}
