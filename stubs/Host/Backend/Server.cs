// Stand-in for the web servers the app reaches over HTTP: one small HTTP server on 127.0.0.1. The host points the app's
// https:// base URLs at it and makes it the proxy of the app's http:// requests, which then arrive with their absolute URL.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace Obvodor.Host.Backend
{
    public class Server
    {
        public class Request
        {
            public string Method;
            public Uri Url;

            /// <summary>
            /// The query's parameters and, for a form post, the body's.
            /// </summary>
            public NameValueCollection Params;
        }

        public class Response
        {
            public int Status = 200;
            public string ContentType;
            public byte[] Body;
        }

        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<string, Func<Request, Response>> routes = new Dictionary<string, Func<Request, Response>>();

        /// <summary>
        /// The server's own address, ending with "/".
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// Answers the requests whose host and path start with the prefix ("/path" on this server, "host/path" elsewhere);
        /// the longest prefix wins.
        /// </summary>
        public void Map(string prefix, Func<Request, Response> handle)
        {
            lock (routes)
                routes[prefix] = handle;
        }

        /// <summary>
        /// Starts listening, once; returns BaseUrl.
        /// </summary>
        public string Start()
        {
            if (BaseUrl != null)
                return BaseUrl;
            listener.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
            return BaseUrl;
        }

        public static Response Json(object value, int status = 200) =>
            Text(JsonConvert.SerializeObject(value), "application/json; charset=utf-8", status);

        public static Response Text(string text, string contentType = "text/html; charset=utf-8", int status = 200) =>
            new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };

        public static Response NotFound() => Text("<html><body><h1>404 Not Found</h1></body></html>", status: 404);

        void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var line = reader.ReadLine()?.Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                    headers[header.Substring(0, header.IndexOf(':'))] = header.Substring(header.IndexOf(':') + 1).Trim();
                if (line == null || line.Length < 3)
                    return;
                Response response;
                if (line[0] == "CONNECT")
                {
                    // An https:// request through the proxy: nothing leaves this machine.
                    response = Text("", status: 502);
                }
                else
                {
                    var body = new char[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                    reader.ReadBlock(body, 0, body.Length);
                    var url = new Uri(line[1].StartsWith("http") ? line[1] : $"http://{headers["Host"]}{line[1]}");
                    var request = new Request { Method = line[0], Url = url, Params = HttpUtility.ParseQueryString(url.Query) };
                    if (headers.TryGetValue("Content-Type", out var type) && type.StartsWith("application/x-www-form-urlencoded"))
                        request.Params.Add(HttpUtility.ParseQueryString(new string(body)));
                    var key = (url.IsLoopback ? "" : url.Host) + url.AbsolutePath;
                    Func<Request, Response> handle;
                    lock (routes)
                        handle = routes.Where(r => key.StartsWith(r.Key, StringComparison.OrdinalIgnoreCase)).OrderByDescending(r => r.Key.Length).FirstOrDefault().Value;
                    try
                    {
                        response = handle?.Invoke(request) ?? NotFound();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        response = Json(new { error = e.Message }, 500);
                    }
                }
                var head = $"HTTP/1.1 {response.Status} {(HttpStatusCode)response.Status}\r\nContent-Type: {response.ContentType}\r\n" +
                    $"Content-Length: {response.Body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(response.Body);
            }
        }
    }
}
