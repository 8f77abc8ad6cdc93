// Stand-in for the Unity engine's WWW and AssetBundle. Requests are real HTTP; the SHOP_SERVER
// setting (for example http://127.0.0.1:8090) points every http/https URL at this machine, keeping
// the path. file:// URLs read the file. A bundle's main asset is a blank placeholder GameObject with
// a Renderer, named after the bundle file; bytes that are not a placeholder bundle give no bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(byte[] body, string error)> request;
        readonly string url;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            request = Fetch(Redirect(url), postData, headers);
        }

        /// <summary>
        /// The version is ignored and nothing is cached: each call starts a new download, while
        /// Unity reuses a cached bundle whose version matches.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("SHOP_SERVER");
            if (string.IsNullOrEmpty(server) || !(url.StartsWith("http://") || url.StartsWith("https://"))) return url;
            return server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        static async Task<(byte[], string)> Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://")) return (await File.ReadAllBytesAsync(url.Substring("file://".Length)), null);
                var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                message.Headers.ConnectionClose = true;
                if (postData != null) message.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.InnerException?.Message ?? e.Message);
            }
        }

        internal void WaitDone() => request.Wait(TimeSpan.FromSeconds(30));

        public bool isDone => request.IsCompleted;
        public string error => isDone ? request.Result.error : null;
        public byte[] bytes => isDone ? request.Result.body : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        string FileName => Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes, UnEscapeURL(FileName));
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes, UnEscapeURL(FileName));

        AssetBundle bundle;

        /// <summary>As in Unity, one download holds one bundle, however often it is read.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle != null || !isDone || error != null || !System.Text.Encoding.ASCII.GetString(bytes).StartsWith("placeholder asset bundle")) return bundle;
                var go = new GameObject(Path.GetFileNameWithoutExtension(UnEscapeURL(FileName)), false);
                go.AddComponent<MeshRenderer>();
                return bundle = new AssetBundle { mainAsset = go };
            }
        }

        /// <summary>
        /// Dispose does nothing here, unlike Unity's WWW, which aborts the request and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        /// <summary>
        /// Unload does nothing in this stub, unlike Unity, which frees the bundle's data and, when
        /// the argument is true, destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
