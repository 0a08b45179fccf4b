/*
 * Turns platform-neutral DynamicLinkParameters into a Firebase Dynamic Links request on Android
 * and returns the finished link as a string. Create puts the target link and domain prefix on one
 * builder. It then adds the optional Android, iOS and social-tag sections and always adds
 * navigation info. Finally it either returns the long link or awaits a shortened one through
 * TaskListener. The Android, iOS and social sub-builders are disposed as soon as their built
 * values are handed to the main builder.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Net;
using Firebase.DynamicLinks;
using Mivitor.Xampfire;
using Mivitor.Xampfire.Android.Utils;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;

namespace Mivitor.Xampfire.Android.Injections.Firebase
{
    public class DynamicLinksImpl : IDynamicLinks
    {
        /// <summary>
        /// Passed unchanged to BuildShortDynamicLink as its suffix argument when a short link is
        /// requested.
        /// </summary>
        private const int ShortLinkSuffix = 2;

        /// <summary>
        /// Passes null through instead of parsing it, so an absent optional URL reaches the builder
        /// setters as null.
        /// </summary>
        private Uri ToUri(string url)
        {
            if(url != null) return Uri.Parse(url);
            return null;
        }

        /// <summary>
        /// Example: with shortenUrl false the long link's Uri is returned as text. With true, that
        /// same long Uri is set back on the builder and the short link from the awaited request is
        /// returned instead.
        /// </summary>
        public async Task<string> Create(DynamicLinkParameters parameters, bool shortenUrl = false, bool skipPreviewPage = true)
        {                    
            var builder = FirebaseDynamicLinks.Instance.CreateDynamicLink();
            builder.SetLink(ToUri(parameters.Link)).SetDomainUriPrefix(parameters.DomainUriPrefix);

            if (parameters.AndroidParameters != null)
            {
                // Only the package name is required up front; the fallback URL and minimum version
                // are applied as given.
                var ap = new DynamicLink.AndroidParameters.Builder(parameters.AndroidParameters.PackageName).SetFallbackUrl(ToUri(parameters.AndroidParameters.FallbackUrl)).SetMinimumVersion(parameters.AndroidParameters.MinimumVersion);
                builder.SetAndroidParameters(ap.Build());
                ap.Dispose();
            }            

            if (parameters.IOSParameters != null)
            {
                var ip = new DynamicLink.IosParameters.Builder(parameters.IOSParameters.BundleID)
                .SetAppStoreId(parameters.IOSParameters.AppStoreID)                
                .SetFallbackUrl(ToUri(parameters.IOSParameters.FallbackUrl))
                .SetCustomScheme(parameters.IOSParameters.CustomScheme)
                .SetIpadBundleId(parameters.IOSParameters.IPadBundleID)
                .SetIpadFallbackUrl(ToUri(parameters.IOSParameters.IPadFallbackUrl))
                .SetMinimumVersion(parameters.IOSParameters.MinimumVersion);

                builder.SetIosParameters(ip.Build());    
                ip.Dispose();            
            }

            if (parameters.SocialMetaTagParameters != null)
            {
                var smtp = new DynamicLink.SocialMetaTagParameters.Builder()
                .SetTitle(parameters.SocialMetaTagParameters.Title)
                .SetDescription(parameters.SocialMetaTagParameters.Description)
                .SetImageUrl(ToUri(parameters.SocialMetaTagParameters.ImageUrl));
                    
                builder.SetSocialMetaTagParameters(smtp.Build());
                smtp.Dispose();
            }

            // Set on every call, so the forced-redirect flag always follows skipPreviewPage, even
            // when no platform sections were supplied.
            var builder2 = new DynamicLink.NavigationInfoParameters.Builder().SetForcedRedirectEnabled(skipPreviewPage);
            builder.SetNavigationInfoParameters(builder2.Build());

            var link = builder.BuildDynamicLink();
            string returnVal;

            if (shortenUrl)
            {
                // Feeds the already-built long link back in, so the short link is generated for
                // exactly that URI.
                builder.SetLongLink(link.Uri);
                using var shortLink = await new TaskListener<IShortDynamicLink>(builder.BuildShortDynamicLink(ShortLinkSuffix)).ListenAsync();
                returnVal = shortLink.ShortLink.ToString();
            }
            else returnVal = link.Uri.ToString();

            builder.Dispose();
            return returnVal;
        }
    }
}
