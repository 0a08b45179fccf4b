/*
 * Builds a bordered autocomplete popup (an optional bold title above a list) and floats it over
 * the page's RootLayout at a vertical offset the caller gives. The constructor creates the title,
 * list and frame once but does not attach them to the layout. SetAutocompleteResults attaches the
 * frame when there are results, detaches it when there are none, and then rebinds the list.
 * ResultsPopupTemplateSelector draws the list rows, picking a cell by each item's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Views.CustomRenderers;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class AutocompletePage : ObvodorPage
    {
        /// <summary>
        /// Only the width is proportional in the layout flags, so the popup is always this many
        /// units tall, whatever the number of results.
        /// </summary>
        public const double AutocompleteResultsHeight = 200.00;

        /// <summary>
        /// One frame is kept and reused, so repeated calls add or remove the same instance rather
        /// than stacking new ones.
        /// </summary>
        Frame AutocompleteFrame { get; set; }

        public Label AutocompleteTitle { get; set; }

        public ListView AutocompleteList { get; set; }

        public AutocompletePage(bool isRootLevel = false) : base(isRootLevel)
        {
            AutocompleteTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Padding = 8,
                Margin = 0
            };
            AutocompleteTitle.SetDynamicResource(VisualElement.BackgroundColorProperty, nameof(Constants.Colors.HighlightColor));
            AutocompleteTitle.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.HighlightTextColor));

            // AutocompleteListView
            var AutocompleteListView = new ListView
            {
                ItemTemplate = new ResultsPopupTemplateSelector()
            };

            AutocompleteList = AutocompleteListView;

            var autocompleteStackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    AutocompleteTitle,
                    AutocompleteList
                }
            };

            AutocompleteFrame = new Frame
            {
                Content = autocompleteStackLayout,
                Margin = new Thickness(20),
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 8,
            };

            AutocompleteFrame.SetDynamicResource(Frame.BorderColorProperty, nameof(Constants.Colors.SecondaryTextColor));
        }

        public void SetAutocompleteResults(IEnumerable<dynamic> results, double yOffset, string title = null)
        {
            // A null results sequence counts as empty, so null and an empty sequence both remove
            // the popup.
            bool hasResults = results?.Any() ?? false;

            AutocompleteTitle.IsVisible = !string.IsNullOrWhiteSpace(title);
            AutocompleteTitle.Text = title;

            // The Contains checks stop the frame being added twice. Bounds are set only when
            // adding, so a later call with results keeps the first yOffset even if a new one is
            // passed.
            if (hasResults && !RootLayout.Children.Contains(AutocompleteFrame))
            {
                // X 0 and width 1 are proportional, giving full width from the left edge. yOffset
                // and the height are absolute, so yOffset 120 puts the popup's top 120 units down.
                RootLayout.Children.Add(
                    AutocompleteFrame,
                    new Rectangle(0, yOffset, 1, AutocompleteResultsHeight),
                    AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            }
            else if (!hasResults && RootLayout.Children.Contains(AutocompleteFrame))
            {
                RootLayout.Children.Remove(AutocompleteFrame);
            }

            // This is assigned even for empty or null results, so the list never keeps the
            // previous items.
            AutocompleteList.ItemsSource = results;
        }
    }
}
