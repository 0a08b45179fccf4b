/*
 * Shows catechism text in a web view rooted at a fixed base URL, either from a known relative path
 * or, for a paragraph number, after looking up that paragraph's Path asynchronously and then
 * setting the WebView source.
 */
using System;

using Xamarin.Forms;

using Obvodor.Framework;
using Obvodor.Models.Catechism;
using Obvodor.Views.Components;

namespace Obvodor.Views.Catechism
{
    public class EsWebContentPage : WebViewPage
    {
        private const string RootPath = "http://www.intratext.com/IXT/ESL0022/";

        public EsWebContentPage(string path) : base(RootPath + path, "intratext.com")
        {
            Title = Framework.i18n.Catechism;
        }

        public EsWebContentPage(int paragraph) : base("intratext.com")
        {
            FetchPathForParagraph(paragraph);
        }

        async void FetchPathForParagraph(int paragraph)
        {
            var p = await Paragraph.GetAsync(paragraph);
            WebView.Source = new Uri(RootPath + p.Path);
        }
    }
}
