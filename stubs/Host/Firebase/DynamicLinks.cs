// Stand-in for Google Firebase Dynamic Links: long links built from the parameters as the service does, short links
// kept in the state folder so they resolve back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase.DynamicLinks;

namespace Obvodor.Host.Firebase
{
    public class DynamicLinks : IDynamicLinks
    {
        readonly string file;
        readonly Dictionary<string, string> shortLinks;

        public DynamicLinks(string stateDir)
        {
            file = Path.Combine(stateDir, "dynamic-links.json");
            shortLinks = StandIn.Load<Dictionary<string, string>>(file);
        }

        public Task<string> Create(DynamicLinkParameters parameters, bool shortenUrl = false, bool skipPreviewPage = true)
        {
            var domain = parameters.DomainUriPrefix.TrimEnd('/');
            domain = domain.Contains("://") ? domain : "https://" + domain;
            var android = parameters.AndroidParameters;
            var ios = parameters.IOSParameters;
            var social = parameters.SocialMetaTagParameters;
            var query = new List<(string, object)>
            {
                ("link", parameters.Link),
                ("apn", android?.PackageName), ("afl", android?.FallbackUrl), ("amv", android?.MinimumVersion > 0 ? (object)android.MinimumVersion : null),
                ("ibi", ios?.BundleID), ("ifl", ios?.FallbackUrl), ("ius", ios?.CustomScheme), ("ipbi", ios?.IPadBundleID),
                ("ipfl", ios?.IPadFallbackUrl), ("isi", ios?.AppStoreID), ("imv", ios?.MinimumVersion),
                ("st", social?.Title), ("sd", social?.Description), ("si", social?.ImageUrl),
                ("efr", skipPreviewPage ? 1 : 0),
            };
            var link = $"{domain}/?" + string.Join("&", query.Where(q => q.Item2 != null).Select(q => $"{q.Item1}={Uri.EscapeDataString(q.Item2.ToString())}"));
            if (!shortenUrl)
                return Task.FromResult(link);
            lock (shortLinks)
            {
                // Short links are made locally with a random four-character code, and an identical
                // long link reuses its code; the real service issues short links from its servers.
                var code = shortLinks.FirstOrDefault(s => s.Value == link).Key;
                if (code == null)
                {
                    code = StandIn.RandomId(4);
                    shortLinks[code] = link;
                    StandIn.Save(file, shortLinks);
                }
                return Task.FromResult($"{domain}/{code}");
            }
        }

        /// <summary>
        /// The long link a short link (or its code) stands for, or null; the host serves it.
        /// </summary>
        public string Resolve(string shortLink)
        {
            lock (shortLinks)
            {
                return shortLinks.TryGetValue(shortLink.TrimEnd('/').Split('?')[0].Split('/').Last(), out var link) ? link : null;
            }
        }
    }
}
