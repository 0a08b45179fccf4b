/*
 * Sends HTTP requests through one shared HttpClient and can deserialize the JSON reply. The
 * generic MakeRequest calls the string overload, which puts parameters in the query string for GET
 * or in a form body for POST; other methods send none. Failures come back as a message string or a
 * default value rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace Obvodor.Framework
{
    public static class API
    {
        #region objects
        /// <summary>
        /// One client is shared by every call rather than created per request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        #endregion

        #region methods
        public static async Task<T> MakeRequest<T>(string url, HttpMethod method = null, Dictionary<string, string> reqParams = null)
        {
            try
            {
                // If sending failed, this holds the exception message, whose JSON parse then fails
                // and ends in the default return.
                string content = await MakeRequest(url, method, reqParams);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    return JsonConvert.DeserializeObject<T>(content);
                }
                else
                {
                    throw new Exception("Failed to Deserialize object");
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }

            // Reached on empty content or any exception, giving null for reference types.
            return default;
        }

        public static async Task<string> MakeRequest(string url, HttpMethod method = null, Dictionary<string, string> reqParams = null)
        {
            var uri = new UriBuilder(url);
            // Parsing the existing query lets caller parameters merge with any already in the URL.
            var queryStr = HttpUtility.ParseQueryString(uri.Query);

            // -1 drops a default port from the rebuilt URI; an explicit non-default port is kept.
            if (uri.Uri.IsDefaultPort) { uri.Port = -1; }
            if (method == null) { method = HttpMethod.Get; }
            HttpRequestMessage requestMessage;

            if (reqParams != null && method == HttpMethod.Get)
            {
                foreach (KeyValuePair<string, string> item in reqParams)
                {
                    // The indexer overwrites a same-named key already in the URL, so the caller's
                    // value wins.
                    queryStr[item.Key] = item.Value;
                }
            }
            uri.Query = queryStr.ToString();
            requestMessage = new HttpRequestMessage(method, uri.Uri);

            if (reqParams != null && method == HttpMethod.Post)
            {
                requestMessage.Content = new FormUrlEncodedContent(reqParams);
            }

            try
            {
                var response = await Client.SendAsync(requestMessage);
                // The body is returned whatever the status code, so error pages reach callers as
                // content.
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex) { return ex.Message; }
        }
        #endregion
    }

    public class UserArgs : EventArgs
    {
        public Models.User User { get; set; }
    }
}
