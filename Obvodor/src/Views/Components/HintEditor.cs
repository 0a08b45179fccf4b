using System.Collections.Generic;
using Obvodor.Views.CustomRenderers;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Holds a TagAwareEditor that offers Bible, catechism and tag suggestions on its page.
    /// </summary>
    public class HintEditor : ContentView
    {
        public TagAwareEditor Editor { get; }

        public HintEditor(AutocompletePage page, Dictionary<string, string> customLinks = null, List<string> hints = null)
        {
            Editor = new TagAwareEditor(page)
            {
                CustomLinks = customLinks,
                Hints = hints
            };

            // Stands in for the renderer's caret reports: typing leaves the caret at the end.
            Editor.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue != null)
                {
                    Editor.UpdateTags();
                    Editor.Selection = new TagAwareEditor.TextSelection(e.NewTextValue.Length);
                    Editor.OnSelectionChanged();
                }
            };

            Content = Editor;
        }
    }
}
