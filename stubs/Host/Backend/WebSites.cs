// Stand-in for the web sites the app reads: the catechism site www.scborromeo.org (paragraph and content pages, built
// from the catechism/en/paragraphs documents) and its search engine ccc.scborromeo.org.master.com, the short-link pages
// of the dynamic-link domain (GET {short link}?d=1), the mass-times service (data/masstimes.json), Storage's download
// URLs, and any other http:// page from data/web/{host}/{path} (as www.intratext.com).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obvodor.Host.Firebase;

namespace Obvodor.Host.Backend
{
    public class WebSites
    {
        const string Catechism = "www.scborromeo.org/ccc/";
        const int PageSize = 10;

        readonly string dataDir;
        readonly Firestore firestore;
        readonly Storage storage;
        readonly DynamicLinks dynamicLinks;
        readonly Search search;

        public WebSites(string dataDir, Firestore firestore, Storage storage, DynamicLinks dynamicLinks, Search search)
        {
            this.dataDir = dataDir;
            this.firestore = firestore;
            this.storage = storage;
            this.dynamicLinks = dynamicLinks;
            this.search = search;
        }

        public void MapTo(Server server, string linksPath, string churchesPath)
        {
            server.Map("", StaticPage);
            server.Map(Catechism, r => CatechismPage(r.Url.AbsolutePath.Substring("/ccc/".Length).TrimStart('/')));
            server.Map(Catechism + "para/", r => ParagraphPage(Path.GetFileNameWithoutExtension(r.Url.AbsolutePath)));
            server.Map("ccc.scborromeo.org.master.com/texis/master/search/", r => SearchPage(r.Params["q"] ?? "", int.TryParse(r.Params["page"], out var page) ? page : 1));
            server.Map(linksPath, ShortLinkPage);
            server.Map(churchesPath, r => Churches(r.Params["lat"], r.Params["long"], r.Params["pg"]));
            server.Map("/v0/b/", r => storage.LocalFile(storage.PathFromUrl(r.Url.AbsoluteUri)) is string file
                ? new Server.Response { ContentType = "application/octet-stream", Body = File.ReadAllBytes(file) } : null);
        }

        Server.Response StaticPage(Server.Request request)
        {
            var file = Path.Combine(dataDir, "web", request.Url.Host + Uri.UnescapeDataString(request.Url.AbsolutePath));
            return !request.Url.IsLoopback && File.Exists(file) ? Server.Text(File.ReadAllText(file)) : null;
        }

        /// <summary>
        /// The English paragraphs by number, with their page ("p1s1c1.htm#27" is on p1s1c1.htm).
        /// </summary>
        List<(int Number, string File, string Path, string Text)> Paragraphs() =>
            firestore.List("catechism/en/paragraphs")
                .Select(p => (Number: int.Parse(p.Key.Split('/').Last()), File: ((string)p.Value["path"]).Split('#')[0], Path: (string)p.Value["path"], Text: (string)p.Value["text"]))
                .OrderBy(p => p.Number).ToList();

        /// <summary>
        /// A content page: the table-of-contents link, its paragraphs, the (empty) footnotes and the previous and next
        /// links, each part after an &lt;hr&gt; as on the site.
        /// </summary>
        Server.Response CatechismPage(string file)
        {
            var paragraphs = Paragraphs();
            var files = paragraphs.Select(p => p.File).Distinct().ToList();
            var at = files.IndexOf(file);
            if (at < 0)
                return null;
            var body = string.Join("\n", paragraphs.Where(p => p.File == file).Select(p => $"<p><a name=\"{p.Number}\"></a><b>{p.Number}</b> {WebUtility.HtmlEncode(p.Text)}</p>"));
            var previous = at > 0 ? files[at - 1] : "ccc_toc.htm";
            var next = at + 1 < files.Count ? $"\n<a href=\"{files[at + 1]}\">Next</a>" : "";
            return Server.Text("<html>\n<head>\n<title>Catechism of the Catholic Church</title>\n" +
                "<link href=\"../css/mobile.css\" rel=\"stylesheet\" type=\"text/css\" />\n</head>\n<body>\n" +
                $"<p><a href=\"ccc_toc.htm\">Table of Contents</a></p>\n<hr>\n{body}\n<hr>\n<hr>\n<a href=\"{previous}\">Previous</a>{next}\n<hr>\n</body>\n</html>");
        }

        /// <summary>
        /// The paragraph-number page, linking into the content page.
        /// </summary>
        Server.Response ParagraphPage(string number)
        {
            var paragraph = Paragraphs().FirstOrDefault(p => p.Number.ToString() == number);
            return paragraph.Path == null ? null : Server.Text($"<html><body>\n<p><b>{paragraph.Number}</b></p>\n" +
                $"<p><a href=\"../{paragraph.Path}\">Enter the Catechism</a> at paragraph {paragraph.Number}</p>\n</body></html>");
        }

        /// <summary>
        /// A page of the site search's results: "paragraph # N" and the snippet between &lt;BR&gt;s, then the next link.
        /// </summary>
        Server.Response SearchPage(string query, int page)
        {
            var response = search.Answer(new JObject { ["index"] = "catechism-en", ["q"] = query, ["from"] = (page - 1) * PageSize, ["size"] = PageSize });
            var results = response["hits"]["hits"].Select(h => $"<p>paragraph # {h["_id"]}<BR>{WebUtility.HtmlEncode((string)h["_source"]["text"])}<BR></p>");
            var next = (int)response["hits"]["total"]["value"] > page * PageSize
                ? $"\n<a href=\"/texis/master/search/?s=SS&q={HttpUtility.UrlEncode(query)}&page={page + 1}\"><font>next</font>&gt;&gt;</a>" : "";
            return Server.Text($"<html><body>\n<p>Results for {WebUtility.HtmlEncode(query)}</p>\n{string.Join("\n", results)}{next}\n</body></html>");
        }

        /// <summary>
        /// The short link's debug page, which names the deep link the long link carries.
        /// </summary>
        Server.Response ShortLinkPage(Server.Request request)
        {
            var longLink = dynamicLinks.Resolve(request.Url.GetLeftPart(UriPartial.Path));
            var link = longLink == null ? null : HttpUtility.ParseQueryString(new Uri(longLink).Query)["link"];
            return link == null ? null : Server.Text($"<html><body>\n<p>Link: <a href=\"{link}\">{WebUtility.HtmlEncode(link)}</a></p>\n</body></html>");
        }

        /// <summary>
        /// The churches within 50 miles of the point, nearest first, with their distance in miles (one page).
        /// </summary>
        Server.Response Churches(string latitude, string longitude, string page)
        {
            var file = Path.Combine(dataDir, "masstimes.json");
            if (!File.Exists(file) || page != "1" || !double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                return Server.Json(new JArray());
            var churches = JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(file));
            foreach (var church in churches)
                church["distance"] = Math.Round(Places.DistanceKm(lat, lon, double.Parse((string)church["latitude"], CultureInfo.InvariantCulture),
                    double.Parse((string)church["longitude"], CultureInfo.InvariantCulture)) / 1.609344, 2);
            return Server.Json(new JArray(churches.Where(c => (double)c["distance"] <= 50).OrderBy(c => (double)c["distance"])));
        }
    }
}
