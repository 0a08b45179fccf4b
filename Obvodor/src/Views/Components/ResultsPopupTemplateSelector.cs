/*
 * Chooses the list cell for each autocomplete item by its runtime type: tag results show a title
 * and a subtitle, chapters show their Number and verses show verse_num. All three templates create
 * AutocompleteCell, a TextCell that takes its text, detail and background colors from dynamic
 * theme resources.
 */
using Obvodor.Models.Bible;
using Obvodor.Views.CustomRenderers;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
	public class ResultsPopupTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// The templates are built once per selector and reused for every item. Each binding path
        /// must match a property name on its item type.
        /// </summary>
        private readonly DataTemplate BibleChapterTemplate = new DataTemplate(typeof(AutocompleteCell)) { Bindings = { { TextCell.TextProperty, new Binding("Number") } } };
        private readonly DataTemplate BibleVerseTemplate = new DataTemplate(typeof(AutocompleteCell)) { Bindings = { { TextCell.TextProperty, new Binding("verse_num") } } };
        private readonly DataTemplate TagsTemplate = new DataTemplate(typeof(AutocompleteCell)) { Bindings = { { TextCell.TextProperty, new Binding("Title") }, { TextCell.DetailProperty, new Binding("Subtitle") } } };

        public ResultsPopupTemplateSelector() {}

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case TagAwareEditor.TagResult _:
                    return TagsTemplate;
                
                case Chapter _:
                    return BibleChapterTemplate;

                case Verse _:
                    return BibleVerseTemplate;

                // An item of any other type gets no template from this selector.
                default:
                    return null;
            }
        }

        class AutocompleteCell : TextCell
        {
            public AutocompleteCell()
            {
                SetDynamicResource(VisualElement.BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));
                SetDynamicResource(TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));
                SetDynamicResource(DetailColorProperty, nameof(Constants.Colors.FadedTextColor));
            }
        }
    }
}
