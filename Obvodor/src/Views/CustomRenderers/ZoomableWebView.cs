/*
 * A web view that adds AssetPath as a bindable string property, so it can be set from XAML,
 * bindings or styles. Its default value is null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Obvodor.Views.CustomRenderers
{
    public class ZoomableWebView : WebView
    {

        /// <summary>
        /// The registered name "AssetPath" must match the wrapper property below for XAML bindings
        /// to resolve.
        /// </summary>
        public static readonly BindableProperty AssetPathProperty =
            BindableProperty.Create(
                propertyName: "AssetPath",
                returnType: typeof(string),
                declaringType: typeof(ZoomableWebView),
                defaultValue: default(string));

        public string AssetPath
        {
            get
            {
                return (string)GetValue(AssetPathProperty);
            }
            set
            {
                // Setting the value through SetValue fires change notification and keeps bindings
                // working.
                SetValue(AssetPathProperty, value);

            }
        }

    }
}
