// Stand-in for the Unity engine: downloads. file:// reads the file; http:// goes through HttpClient,
// which takes its proxy from the http_proxy environment variable. A request started in a frame is
// complete at the start of the next one, as on a fast network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly List<WWW> pending = new List<WWW>();
        private static HttpClient client;
        private static string clientProxy;
        private readonly Task fetch;
        private byte[] data;
        private string failure;
        private bool done;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                string path = url.Substring("file://".Length);
                if (File.Exists(path)) data = File.ReadAllBytes(path);
                else failure = "Couldn't open file " + path;
                done = true;
                return;
            }
            fetch = Fetch(url);
            pending.Add(this);
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await Client().GetAsync(url))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.GetBaseException().Message; }
        }

        // One client for each proxy setting, read from http_proxy when a request starts.
        private static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (string.IsNullOrEmpty(proxy)) proxy = null;
            if (client == null || proxy != clientProxy)
            {
                HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != null };
                if (proxy != null) handler.Proxy = new WebProxy(proxy);
                client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };
                clientProxy = proxy;
            }
            return client;
        }

        internal static void CompletePending()
        {
            foreach (WWW w in pending)
            {
                w.fetch.Wait();
                w.done = true;
            }
            pending.Clear();
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                t.name = Path.GetFileName(url);
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // In this stub the clip ignores all three arguments and the downloaded bytes and is
            // only an empty clip named stream, where Unity decodes the downloaded audio into the
            // clip.
            return new AudioClip { name = "stream" };
        }

        /// <summary>
        /// Dispose does nothing here: a request already started keeps running and CompletePending
        /// still waits for it, where Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }
}
