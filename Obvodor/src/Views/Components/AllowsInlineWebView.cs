/*
 * Subclasses WebView without adding any members, so it behaves exactly like a plain WebView.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class AllowsInlineWebView : WebView
    {
        public AllowsInlineWebView()
        {
        }
    }
}
