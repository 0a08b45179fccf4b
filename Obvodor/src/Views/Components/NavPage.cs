/*
 * Navigation page whose bar colours follow the "PrimaryBackgroundColor" and "PrimaryTextColor"
 * resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.ViewModels;
using Obvodor.Resources;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Navigation page that auto dispoes of the child page on pop
    /// </summary>
    public class NavPage : NavigationPage
    {
        public NavPage(Page root) : base(root)
        {
            SetDynamicResource(BarBackgroundColorProperty, "PrimaryBackgroundColor");
            SetDynamicResource(BarTextColorProperty, "PrimaryTextColor");
            // Each page popped from this stack is disposed through this handler if it implements
            // IDisposable. Pages that do not implement it are left untouched.
            Popped += NavPage_Popped;
        }

        void NavPage_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
