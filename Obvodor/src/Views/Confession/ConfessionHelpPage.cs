/*
 * Builds a static help page of five titled sections, each a bold medium-size heading over its text
 * with a 20-point gap below, stacked in a scrolling padded column, with a Done toolbar item that
 * closes it.
 */
using Obvodor.Framework;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Confession
{
    /// <summary>
    /// What confession is and what to do before, during and after it; shown modally from the
    /// examination page.
    /// </summary>
    public class ConfessionHelpPage : ObvodorPage
    {
        public ConfessionHelpPage() : base(false)
        {
            Title = i18n.Help;
            // Done pops the top modal page, so it closes this page only when the page was pushed
            // with PushModalAsync.
            ToolbarItems.Add(new ToolbarItem(i18n.Done, null, () => Navigation.PopModalAsync()));

            var layout = new StackLayout { Padding = 20 };
            foreach (var (title, text) in new[]
            {
                (i18n.AboutConfession, i18n.AboutConfessionText),
                (i18n.BeforeConfession, i18n.BeforeConfessionSteps),
                (i18n.DuringConfession, i18n.DuringConfessionSteps),
                (i18n.ActOfContritionTitle, i18n.ActOfContritionPrayer),
                (i18n.AfterConfession, i18n.AfterConfessionSteps)
            })
            {
                layout.Children.Add(new Label { Text = title, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
                layout.Children.Add(new Label { Text = text, Margin = new Thickness(0, 0, 0, 20) });
            }

            // Setting Content runs ObvodorPage.OnPropertyChanged, which swaps the ScrollView for
            // RootLayout and then inserts it there full size, under the loading line.
            Content = new ScrollView { Content = layout };
        }
    }
}
