// Stand-in for the Unity engine (UnityEngine.WWW): real HTTP, done synchronously in the constructor so no frame runs while a request is in flight.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Sends a real HTTP GET or form POST through one shared HttpClient, blocking in the
    /// constructor; the reply body reads as bytes or UTF-8 text, failures as error.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        private byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(postData ?? new byte[0]);
            request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            Send(request);
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        // Null on success; the HTTP status line or the exception's message otherwise.
        public string error { get; private set; }

        public bool isDone
        {
            // Always true, as the constructor blocks; in Unity a WWW starts false and completes
            // over later frames.
            get { return true; }
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        private void Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = s_client.Send(request))
                {
                    _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
