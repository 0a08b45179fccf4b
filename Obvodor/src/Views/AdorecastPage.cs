/*
 * Builds the adoration page, with a preview area above a notice text inside a scroll view. On iOS
 * the preview is a web view showing embed HTML from app globals. On Android it is a still image
 * with a play icon, and tapping it pushes a modal landscape page holding the same embed. Both web
 * views wrap the embed in the one HTML template. On the inline iOS web view, the first web
 * navigation is allowed and later ones open in the external browser.
 */
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Components;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views
{
    public class AdorecastPage : ObvodorPage
    {

        #region Private Fields

        /// <summary>
        /// Properties used by the ObvodorPage base class.
        /// </summary>
        protected override string AppActivity => "adoration";
        protected override PrayResource CurrentResource => new PrayResource.Adoration();
        private Label NoticeLabel { get; set; }
        private AbsoluteLayout PreviewLayout { get; set; }

        const double PreviewHeight = 200;
        private bool FetchReady { get; set; } = false;


        #endregion

        #region Constructors

        public AdorecastPage() : base(false)
        {
            Title = "Adorecast";

            // An analytics event is sent each time the page is constructed, before any layout is
            // built.
            Framework.Analytics.TrackEvent("adorecast_adored");

            // Preview
            PreviewLayout = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            PreviewLayout.SetDynamicResource(BackgroundColorProperty, "SecondaryBackgroundColor");
            // Only iOS and Android get preview content. On any other platform the layout stays
            // empty but still fills and expands vertically.
            if (Device.RuntimePlatform == "iOS")
            {
                PreviewLayout.Children.Add(MakeWebView(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }
            if (Device.RuntimePlatform == "Android")
            {
                var playImage = new Image()
                {
                    Source = "adorecast_preview",
                    Opacity = 0.8,
                    Aspect = Aspect.AspectFill,
                };
                var playLabel = new Label
                {
                    FontFamily = Obvodor.Resources.FontAwesome.Font,
                    Text = Obvodor.Resources.FontAwesome.PlayCircle,
                    FontSize = 60,
                    Opacity = 0.9,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                PreviewLayout.Children.Add(playImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                // With all flags proportional, the label spans the whole layout, and its centered
                // text puts the icon in the middle of the image.
                PreviewLayout.Children.Add(playLabel, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The push is not awaited.
                tapGestureRecognizer.Tapped += (sender, e) => Navigation.PushModalAsync(new AdorecastViewPage());
                PreviewLayout.GestureRecognizers.Add(tapGestureRecognizer);
            }

            // Info
            NoticeLabel = new Label
            {
                Text = i18n.AdorecastNotice,
                Margin = 8
            };

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(PreviewLayout);
            stackLayout.Children.Add(NoticeLabel);
            Content = new ScrollView
            {
                Content = stackLayout,
            };
        }

        #endregion

        #region Private Methods

        private WebView MakeWebView()
        {
            // The embed HTML goes into the {0} slot of HtmlWrapper, which sets a device-width
            // viewport and zero body margin and padding.
            var htmlSource = new HtmlWebViewSource { Html = string.Format(HtmlWrapper, App.State.Globals.AdorecastEmbed) };
            var webView = new WebView { Source = htmlSource };
            webView.Navigating += WebView_Navigating;
            return webView;
        }

        private const string HtmlWrapper = "<html><head><meta name='viewport' content='width=device-width, initial-scale=1.0'/></head><body style='margin:0 !important;padding:0 !important;'>{0}</body></html>";
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing "http" counts, which includes https. The first such navigation
            // only sets FetchReady and proceeds in the web view. Each later one is cancelled there
            // and opened with Browser instead. FetchReady is never reset, so this holds for the
            // page's lifetime.
            if (e.Url.Contains("http"))
            {
                if (FetchReady)
                {
                    Browser.OpenAsync(new Uri(e.Url));
                    e.Cancel = true;
                }
                else
                {
                    FetchReady = true;
                }
            }
        }

        #endregion

        #region Landscape Page

        /// <summary>
        /// Shows the embed filling the page. It has no Navigating handler, so navigations proceed
        /// inside this web view.
        /// </summary>
        private class AdorecastViewPage : LandscapePage
        {
            public AdorecastViewPage()
            {
                var htmlSource = new HtmlWebViewSource { Html = string.Format(AdorecastPage.HtmlWrapper, App.State.Globals.AdorecastEmbed) };
                var webView = new WebView { Source = htmlSource };
                Content = webView;
            }
        }
        #endregion

    }
}
