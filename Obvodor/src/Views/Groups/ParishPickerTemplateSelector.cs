/*
 * A list template selector that builds one parish-row template and one blank spacer-row template
 * once, when it is constructed.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
  public class ParishPickerTemplateSelector : DataTemplateSelector
  {
    readonly DataTemplate ParishTemplate;
    readonly DataTemplate SpacerTemplate;

    public ParishPickerTemplateSelector()
    {
      ParishTemplate = new DataTemplate(typeof(ParishCell));
      SpacerTemplate = new DataTemplate(typeof(SpacerCell));
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
      return null;
    }
  }
}
