// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle: a plain HTTP GET/POST (or a file:// read) on a background task;
// isDone turns true when it ends and a failure sets error. No asset bundle can be decoded here, so assetBundle is null.
// Hosts is the device's name lookup: a request to a host:port named there goes to the address it gives instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;

        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

        public WWW(string url)
        {
            this.url = url;
            Interlocked.Increment(ref Engine.requestsInFlight);
            Task.Run(() => Fetch(null, null));
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var data = form.data;
            var headers = form.headers;
            Interlocked.Increment(ref Engine.requestsInFlight);
            Task.Run(() => Fetch(data, headers));
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Only 0 before the request ends and 1 after, unlike Unity, whose progress rises with the
        /// share downloaded.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public AssetBundle assetBundle { get { return null; } }

        public string text
        {
            get
            {
                var b = bytes;
                var skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                var uri = new Uri(url);
                string address;
                if (Hosts.TryGetValue(uri.Authority, out address))
                {
                    uri = new Uri(uri.Scheme + "://" + address + uri.PathAndQuery);
                }
                using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        foreach (var h in headers.Where(h => h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
                        {
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        foreach (var h in headers.Where(h => !h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
                        {
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (var response = _client.SendAsync(request).GetAwaiter().GetResult())
                    {
                        _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.GetBaseException().Message;
            }
            finally
            {
                _done = true;
                Interlocked.Decrement(ref Engine.requestsInFlight);
            }
        }

        /// <summary>
        /// Empty here, unlike Unity, where disposing a WWW aborts a request still running; this
        /// one's task runs on and still decrements Engine.requestsInFlight when it ends.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Always null here, unlike Unity, which returns the bundle's asset of that name when it
        /// holds one.
        /// </summary>
        public Object LoadAsset(string name)
        {
            return null;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which frees the bundle and, when the argument is true, its
        /// loaded objects too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
