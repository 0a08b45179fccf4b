/*
 * Exposes Firebase services as static properties resolved through the Xamarin.Forms
 * DependencyService, and adds two dynamic-link helpers. One builds a link with localized social
 * preview defaults and Environment.AppId for both platforms. The other fetches a short link's page
 * and pulls the invite URL out of it.
 */
using Mivitor.Xampfire.Injections.Firebase;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Mivitor.Xampfire.Injections.Firebase.Storage;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace Obvodor.Framework.Google
{
    public static class Firebase
    {
        /// <summary>
        /// Each property is resolved on every access rather than kept in a field; Places and
        /// StorageHelper reach the services through these properties.
        /// </summary>
        public static IAnalytics Analytics => DependencyService.Get<IAnalytics>();
        public static IAuth Auth => DependencyService.Get<IAuth>();
        public static IInstanceId InstanceId => DependencyService.Get<IInstanceId>();
        public static IFirestore Firestore => DependencyService.Get<IFirestore>();
        public static IMessaging Messaging => DependencyService.Get<IMessaging>();
        public static IStorage Storage => DependencyService.Get<IStorage>();
        public static IDynamicLinks DynamicLinks => DependencyService.Get<IDynamicLinks>();

        public static async Task<string> DynamicLinkCreate(string link, bool shortenUrl, bool skipPreviewPage,
            SocialMetaTagParameters socialMeta = null)
        {
            string domain = Environment.DynamicLinkDomain;

            // A socialMeta object passed by the caller is changed in place: any blank Title,
            // Description or ImageUrl is replaced by the i18n default.
            socialMeta = socialMeta ?? new SocialMetaTagParameters();
            socialMeta.Title = string.IsNullOrWhiteSpace(socialMeta.Title) ? i18n.SocialMetaTitle : socialMeta.Title;
            socialMeta.Description = string.IsNullOrWhiteSpace(socialMeta.Description) ? i18n.SocialMetaDescription : socialMeta.Description;
            socialMeta.ImageUrl = string.IsNullOrWhiteSpace(socialMeta.ImageUrl) ? i18n.SocialMetaImageUrl : socialMeta.ImageUrl;

            return await DynamicLinks.Create(new DynamicLinkParameters(link, domain)
            {
                AndroidParameters = new AndroidParameters(Environment.AppId, null),
                IOSParameters = new IOSParameters(Environment.AppId, null) { AppStoreID = "YOUR_APP_STORE_ID" },
                SocialMetaTagParameters = socialMeta
            }, shortenUrl, skipPreviewPage);
        }

        public static async Task<string> DynamicLinkResolve(string shortDynamicLink)
        {
            var builder = new UriBuilder(shortDynamicLink);
            var query = HttpUtility.ParseQueryString(builder.Query);
            // Sets d to 1, replacing any value already in the query, before the page is fetched.
            query["d"] = "1";
            builder.Query = query.ToString();
            string html = await API.MakeRequest(builder.ToString(), null, null);
            // The lazy .*? stops at the first closing quote, and Groups[1] leaves the quotes out.
            // Only the first match is used, and a page with no match makes matches[0] throw
            // ArgumentOutOfRangeException.
            var matches = Regex.Matches(html, @"""(https://(?:app|obvodor).example/invite.*?)""");
            return matches[0].Groups[1].Value;
        }
    }
}
