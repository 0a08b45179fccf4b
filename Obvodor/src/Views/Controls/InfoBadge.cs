/*
 * Builds a rounded, shadowless bubble that shows an icon glyph and a short text side by side, both
 * centred vertically.
 */
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    /// <summary>
    /// Highlighted bubble with a Font Awesome icon and a short text, e.g. an onboarding hint.
    /// </summary>
    public class InfoBadge : Frame
    {
        public InfoBadge(string faIcon, string text)
        {
            HasShadow = false;
            CornerRadius = 8;
            Padding = 10;
            // Dynamic resources follow the app's resource dictionary, so the background and both
            // text colours switch together when those keys are replaced.
            SetDynamicResource(BackgroundColorProperty, "HighlightColor");

            // The icon text is drawn in the solid Font Awesome font, so it must be one of that
            // font's glyphs.
            var icon = new Label { Text = faIcon, FontFamily = FontAwesome.FontSolid, VerticalOptions = LayoutOptions.Center };
            icon.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

            var label = new Label { Text = text, VerticalOptions = LayoutOptions.Center };
            label.SetDynamicResource(Label.TextColorProperty, "HighlightTextColor");

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { icon, label }
            };
        }
    }
}
