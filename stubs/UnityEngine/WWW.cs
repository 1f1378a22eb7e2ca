// Stand-in for the Unity engine API (UnityEngine): WWW (file:// reads, the streaming assets by their plain path as on Android,
// http(s) through HttpClient), WWWForm and asset bundles holding the host's assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        // One client with the default proxy, so the standard http_proxy setting routes requests.
        static readonly HttpClient client = new HttpClient();
        static readonly List<WWW> inFlight = new List<WWW>();

        readonly Task task;
        byte[] result = new byte[0];
        string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                task = ReadFile(url.Substring("file://".Length));
            else
                task = url.StartsWith(Application.streamingAssetsPath) ? ReadFile(url) : Send(postData, headers);
            inFlight.Add(this);
        }

        public string url { get; private set; }

        // Flips at a frame start once the request has ended.
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); }
        }

        // Real bundle data cannot be read here: the data's text names the bundle, which holds the assets the host
        // registered for it and for every bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && failure == null)
                    bundle = new AssetBundle { name = text.Trim() };
                return bundle;
            }
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        Task ReadFile(string path)
        {
            if (Path.DirectorySeparatorChar == '/')
                path = "/" + path.TrimStart('/');
            try
            {
                result = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                failure = "Couldn't open file " + path + ": " + e.Message;
            }
            return Task.CompletedTask;
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var pair in headers)
                    {
                        if (request.Content != null && pair.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove("Content-Type");
                            request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                        }
                        else
                            request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    result = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        // Called by the engine before each frame: in fixed-step runs it first waits for requests
        // in flight (up to a timeout), so HTTP looks instant on the simulated clock.
        internal static void Settle(bool wait)
        {
            if (wait && inFlight.Count > 0)
                Task.WaitAll(inFlight.ConvertAll(w => w.task).ToArray(), TimeSpan.FromSeconds(15));
            foreach (WWW w in inFlight.ToArray())
                if (w.task.IsCompleted)
                {
                    w.isDone = true;
                    inFlight.Remove(w);
                }
        }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
                body.Append('&');
            body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class AssetBundle : Object
    {
        // A new copy of the asset for each load, as a bundle loaded again gives new objects.
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            if (!EngineHost.bundleAssets.TryGetValue(this.name + "/" + name, out Object asset))
                EngineHost.bundleAssets.TryGetValue(name, out asset);
            return new AssetBundleRequest { isDone = true, asset = asset == null ? null : Object.CloneAsset(asset) };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
