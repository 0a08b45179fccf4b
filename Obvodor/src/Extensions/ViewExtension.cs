/*
 * Helpers for Xamarin.Forms views: a cancellable colour animation that reports each interpolated
 * colour through a callback, an absolute position summed up the parent chain, and fluent helpers
 * for building views in code.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Obvodor.Extensions
{
    public static class ViewExtension
    {

        public static Task<bool> ColorTo (this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            // Interpolates each RGBA channel linearly in t; halfway from black to white (t = 0.5)
            // gives grey with R, G and B at 0.5.
            Func<double, Color> transform = (t) =>
                Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                               fromColor.G + t * (toColor.G - fromColor.G),
                               fromColor.B + t * (toColor.B - fromColor.B),
                               fromColor.A + t * (toColor.A - fromColor.A));

            // AbortColorTo cancels the animation by this fixed name, "ColorTo".
            return ColorAnimation (self, "ColorTo", transform, callback, length, easing);
        }

        public static void AbortColorTo (this VisualElement self)
        {
            self.AbortAnimation ("ColorTo");
        }

        /// <summary>
        /// Wraps Animate in a task that is completed from the finished callback with the boolean
        /// that callback receives; the easing defaults to linear.
        /// </summary>
        static Task<bool> ColorAnimation (this VisualElement self, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool> ();

            self.Animate (name, transform, callback, length: length, easing: easing, finished: (v, c) => taskCompletionSource.SetResult (c));
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Adds the X and Y of each VisualElement ancestor to the element's own. An element at (10,
        /// 5) inside a layout at (20, 30) gives (30, 35). The walk stops at the first parent that
        /// is not a VisualElement.
        /// </summary>
        public static Point ScreenPosition(this VisualElement self)
        {
            double x = self.X, y = self.Y;
            for (var parent = self.Parent as VisualElement; parent != null; parent = parent.Parent as VisualElement)
            {
                x += parent.X;
                y += parent.Y;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Fluent forms of SetBinding, SetDynamicResource and assignment, each returning the view so
        /// calls can be chained in an initializer.
        /// </summary>
        public static T Bind<T>(this T self, BindableProperty property, string path, IValueConverter converter = null) where T : BindableObject
        {
            self.SetBinding(property, path, converter: converter);
            return self;
        }

        public static T DynamicResource<T>(this T self, BindableProperty property, string key) where T : Element
        {
            self.SetDynamicResource(property, key);
            return self;
        }

        public static T Invoke<T>(this T self, Action<T> action) where T : BindableObject
        {
            action(self);
            return self;
        }

        /// <summary>
        /// Hands the view out through reference so that a chained initializer can keep it in a
        /// field.
        /// </summary>
        public static T Reference<T>(this T self, out T reference) where T : BindableObject
        {
            reference = self;
            return self;
        }
    }
}
