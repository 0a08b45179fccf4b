/*
 * Hosts a web view page that keeps one domain's links inside the view only until the first page
 * finishes loading. Before that point, a navigation whose URL contains Domain shows the loading
 * state; after it, such links open in the system browser. Other URLs load in the view as usual.
 */
using System;
using Obvodor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Obvodor.Views.Components
{
    public class WebViewPage : ObvodorPage
    {
        string Domain { get; set; }
        public Xamarin.Forms.WebView WebView { get; set; }
        bool PageLoaded = false;
        const int PageLoadedAfterDelay = 3000;
        bool PageLoadCountdownStarted = false;

        /// <summary>
        /// Chaining to the domain constructor first ensures WebView exists before its Source is
        /// set; path must be an absolute URI for the Uri constructor.
        /// </summary>
        public WebViewPage(string path, string domain = null) : this(domain)
        {
            WebView.Source = new Uri(path);
        }

        public WebViewPage(string domain = null) : base(false)
        {
            Domain = domain;

            WebView = new Xamarin.Forms.WebView();
            WebView.SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

            WebView.Navigating += (object sender, WebNavigatingEventArgs e) =>
            {
                // The match is a plain substring test, so the domain text anywhere in the URL
                // counts.
                if(!string.IsNullOrWhiteSpace(Domain) && e.Url.Contains(Domain))
                {
                    if(!PageLoaded)
                    {
                        IsLoading = true;
                    }
                    //Open in browser
                    else
                    {
                        Xamarin.Essentials.Browser.OpenAsync(new Uri(e.Url));
                        e.Cancel = true;
                        IsLoading = false;
                    }
                }
            };

            // Every completed navigation clears the loading state and marks the page loaded, so
            // links that match the domain open in the external browser from then on.
            WebView.Navigated += (object sender, WebNavigatedEventArgs e) =>
            {
                IsLoading = false;
                PageLoaded = true;
            };

            Content = WebView;
        }
    }
}
