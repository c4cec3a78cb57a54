// Stand-in for Unity's WWW: a web request fetched on a background task (file:// at once); with no answer in time it ends with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Seconds a request may wait for an answer before it fails.
        const float TimeoutSeconds = 10f;

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url) : this(url, null, null)
        {
        }

        // A request with a body is a POST, one without a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile();
                return;
            }
            cancel.CancelAfter(TimeSpan.FromSeconds(TimeoutSeconds));
            Task.Run(() => Fetch(postData, headers));
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : 0f;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // The answer as a picture: images are not decoded here, so it is a blank texture.
        public Texture2D texture => new Texture2D(1, 1);

        // There are no asset bundles here.
        public AssetBundle assetBundle => null;

        public override bool keepWaiting => !done;

        void ReadFile()
        {
            string path = Uri.UnescapeDataString(url.Substring("file:".Length));
            if (path.StartsWith("/"))
                path = "/" + path.TrimStart('/');
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                failure = "Couldn't open file " + path + ": " + e.Message;
            }
            done = true;
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                failure = "Request timeout";
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
            done = true;
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        // Escapes a text for a URL as a form does: a space becomes '+'.
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
