/*
 * A toggle-style button whose bindable Selected property switches it between a filled highlight
 * look and a transparent, highlight-bordered look.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class SelectableButton : BaseButton
    {
        public static readonly BindableProperty SelectedProperty = 
			BindableProperty.Create("Selected", typeof(bool), typeof(SelectableButton), false, propertyChanged: OnSelectedChanged);

		public bool Selected
		{
			get { return (bool)GetValue(SelectedProperty); }
			// Setting through this property restyles here and again in OnSelectedChanged when the
			// value changes. Bindings call SetValue directly and rely on the callback alone.
			set
            {
                UpdateSelection(this, value);
                SetValue(SelectedProperty, value);
            }
		}

        public SelectableButton()
        {
            // The default of false does not fire the changed callback, so the unselected look must
            // be applied here.
            UpdateSelection(this, false);
        }

        private static void OnSelectedChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var thisSelectableButton = (SelectableButton)bindable;
            var selected = (bool)newValue;

            UpdateSelection(thisSelectableButton, selected);
        }

        /// <summary>
        /// Both states share the highlight text colour; only the background and border swap.
        /// </summary>
        static void UpdateSelection(SelectableButton button, bool selected)
        {
            if (selected)
            {
                button.SetDynamicResource(BackgroundColorProperty, "HighlightColor");
                button.SetDynamicResource(TextColorProperty, "HighlightTextColor");
                button.RemoveDynamicResource(BorderColorProperty);
                button.BorderColor = Color.Transparent;
            }
            else
            {
                button.SetDynamicResource(BorderColorProperty, "HighlightColor");
                button.SetDynamicResource(TextColorProperty, "HighlightTextColor");
                button.BackgroundColor = Color.Transparent;
            }
        }
    }
}
