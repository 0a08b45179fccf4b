// Stand-in for everything the app reaches beyond the phone (Google's web services, the cloud functions, the search
// backend, the short-link domain, the mass-times service, the catechism sites, the Bible download), started by the host
// with one call.
using System.Net;
using System.Net.Http;
using Obvodor.Host.Firebase;

namespace Obvodor.Host.Backend
{
    public static class LocalBackend
    {
        /// <summary>
        /// One server for the process: the app's HTTP client keeps the proxy it first saw.
        /// </summary>
        static readonly Server server = new Server();

        /// <summary>
        /// Builds the Bible database, starts the server and the search responder, points the app's server settings at the
        /// server and makes it the proxy of every http:// request (before the app's first request); returns its base URL. A
        /// second start (a new phone) points the server at the new stores.
        /// </summary>
        public static string Start(string dataDir, string stateDir, Firestore firestore, Storage storage, DynamicLinks dynamicLinks)
        {
            BibleBuilder.Build(dataDir, stateDir);
            var search = new Search(firestore);
            new Places(dataDir).MapTo(server);
            new Functions(firestore) { OfficialUid = () => Obvodor.Environment.ObvodorUid }.MapTo(server, "/functions/");
            new WebSites(dataDir, firestore, storage, dynamicLinks, search).MapTo(server, "/links/", "/Churchs/");
            var url = server.Start();
            HttpClient.DefaultProxy = new WebProxy(url);
            Obvodor.Framework.Google.Places.BaseUrl = url + "maps/api/";
            Obvodor.Environment.CloudFunctionDomain = url + "functions/";
            Obvodor.Environment.DynamicLinkDomain = url + "links";
            Obvodor.Views.Discover.MassTimesFinderPage.ChurchesUrl = url + "Churchs/";
            storage.DownloadBaseUrl = url.TrimEnd('/');
            return url;
        }
    }
}
