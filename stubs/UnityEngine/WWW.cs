// Stand-in for Unity's UnityEngine.WWW: a real HTTP GET (or POST of form bytes) on a background task;
// the setting WWW_ORIGIN sends every request to that origin instead, keeping the path and query.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false })
            { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        volatile bool done;

        public WWW(string url) : this(url, null) { }

        // With postData: a POST of those bytes as application/x-www-form-urlencoded.
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            var target = new Uri(url);
            string origin = Environment.GetEnvironmentVariable("WWW_ORIGIN");
            if (!string.IsNullOrEmpty(origin))
                target = new Uri(new Uri(origin), target.PathAndQuery);
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            Task.Run(() => Send(request));
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public byte[] bytes { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        // Null on success; otherwise Unity's wording ("404 Not Found", "Could not resolve host: x", ...).
        public string error { get; private set; }

        public void Dispose() { }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using var response = await http.SendAsync(request);
                bytes = await response.Content.ReadAsByteArrayAsync();
                if ((int)response.StatusCode >= 400)
                    error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                Uri uri = request.RequestUri;
                error = (e.InnerException as SocketException)?.SocketErrorCode switch
                {
                    SocketError.HostNotFound or SocketError.TryAgain or SocketError.NoData => "Could not resolve host: " + uri.Host,
                    SocketError.ConnectionRefused => $"Failed to connect to {uri.Host} port {uri.Port}: Connection refused",
                    _ => e.Message
                };
            }
            done = true;
        }
    }
}
