/*
 * Disables both scroll bars of the native view inside a Xamarin.Forms ScrollView on Android. The
 * renderer subscribes to the element's PropertyChanged when an element is attached, and each
 * change turns the bars off again on the first native child.
 */
using Android.Content;
using Obvodor.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Obvodor.Droid.Renderers
{
    public class ScrollBarDisabledRenderer : ScrollViewRenderer
    {
        public ScrollBarDisabledRenderer(Context context)
            : base(context)
        {

        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null || Element == null)
                return;
            // Unhooks the replaced element so it no longer calls into this renderer.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            e.NewElement.PropertyChanged += OnElementPropertyChanged;
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The scroll view has no child until its content is set, so GetChildAt(0) is only used
            // when one exists.
            if (ChildCount > 0)
            {
                this.GetChildAt(0).HorizontalScrollBarEnabled = false;
                this.GetChildAt(0).VerticalScrollBarEnabled = false;
            }
        }
    }
}
