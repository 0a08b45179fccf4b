using System;
using Xamarin.Forms;

namespace Obvodor.Views.Groups
{
    /// <summary>
    /// Chainable helpers for views built in code (GroupProfileHeaderCell); each returns the view.
    /// </summary>
    public static class FluentViewExtensions
    {
        public static T Bind<T>(this T view, BindableProperty property, string path, IValueConverter converter = null) where T : BindableObject
        {
            view.SetBinding(property, path, converter: converter);
            return view;
        }

        public static T DynamicResource<T>(this T view, BindableProperty property, string key) where T : Element
        {
            view.SetDynamicResource(property, key);
            return view;
        }

        public static T Invoke<T>(this T view, Action<T> action)
        {
            action(view);
            return view;
        }

        public static T Reference<T>(this T view, out T reference)
        {
            reference = view;
            return view;
        }
    }
}
