/*
 * Holds a single Label or Editor and sizes its font so the current text roughly fills the
 * container, capped at the platform's Large named size. The font is refitted when the allocated
 * size, the height override or the child's text changes. The last allocated width and height are
 * zero until the first layout pass.
 */
using System;
using System.ComponentModel;
using Obvodor.Extensions;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    /// <summary>
    /// Ensures that the font in the bound label will fit in the space provided.
    /// </summary>
    public class FontFitContainer : ContentView
    {
        double LastHeight { get; set; }

        double LastWidth { get; set; }

        double heightOverride;

        /// <summary>
        /// A positive value replaces the allocated height in the fitting formula, and zero or less
        /// falls back to it. A refit runs only when the value actually changes.
        /// </summary>
        public double HeightOverride
        {
            get { return heightOverride; }
            set
            {
                if (!heightOverride.IsApproximatelyEqualTo(value))
                {
                    heightOverride = value;
                    UpdateLabelFontSize();
                    UpdateEditorFontSize();
                }
            }
        }

        int MaxFontSize(int length)
        {
            // Uses the assumption that letters/numbers are on average twice as tall as they are wide
            const double LineHeight = 1.2;
            const double CharWidth = 0.5;
            // Treats the text as length glyphs of width 0.5f on lines of height 1.2f, so
            // 0.6·length·f² equals width·height. For example, 200×60 with 10 characters gives
            // sqrt(12000/6) ≈ 44.7, truncated to 44. Before layout, a width of 0 yields 0.
            return (int)Math.Sqrt(LastWidth * (HeightOverride > 0 ? HeightOverride : LastHeight) / (length * LineHeight * CharWidth));
        }

        Label ThisLabel { get; set; }
        Editor ThisEditor { get; set; }

        /// <summary>
        /// Hides ContentView.Content so that only a Label or Editor is accepted; any other view
        /// throws. Setting Content through a ContentView-typed reference skips this check.
        /// </summary>
        public new View Content
        {
            get => base.Content;
            set
            {
                if (value is Label label)
                {
                    // Detaches the previous label's handler so that a replaced label no longer
                    // triggers refits.
                    if (ThisLabel != null)
                        ThisLabel.PropertyChanged -= Label_PropertyChanged;

                    base.Content = value;
                    ThisLabel = label;
                    ThisLabel.PropertyChanged += Label_PropertyChanged;
                    UpdateLabelFontSize();
                }
                else if (value is Editor editor)
                {
                    if (ThisEditor != null)
                        ThisEditor.TextChanged -= Editor_TextChanged;

                    base.Content = value;
                    ThisEditor = editor;
                    ThisEditor.TextChanged += Editor_TextChanged;
                    UpdateEditorFontSize();
                }
                else
                    throw new Exception("Content may only be a Label or Editor!");
            }
        }

        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateEditorFontSize();
        }

        void Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only text changes trigger a refit. The FontSize change made by the refit raises a
            // different property name, so no loop occurs.
            if (e.PropertyName == "Text")
                UpdateLabelFontSize();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (!(LastWidth.IsApproximatelyEqualTo(width) && LastHeight.IsApproximatelyEqualTo(height)))
            {
                LastHeight = height;
                LastWidth = width;
                UpdateLabelFontSize();
                UpdateEditorFontSize();
            }
        }

        void UpdateLabelFontSize()
        {
            if (ThisLabel?.Text?.Length > 0)
            {
                var fontSize = MaxFontSize(ThisLabel.Text.Length);
                ThisLabel.FontSize = Math.Min(fontSize, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            }
        }

        void UpdateEditorFontSize()
        {
            if (ThisEditor?.Text?.Length > 0)
            {
                var fontSize = MaxFontSize(ThisEditor.Text.Length);
                ThisEditor.FontSize = Math.Min(fontSize, Device.GetNamedSize(NamedSize.Large, typeof(Editor)));
            }
        }
    }
}
