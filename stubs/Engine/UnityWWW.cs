// Stand-in for Unity's engine API: WWW (HTTP through HttpClient, file:// from disk) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        byte[] _bytes;
        string _error;
        volatile bool done;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile();
                return;
            }
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                _error = "<url> malformed";
                done = true;
                return;
            }
            EngineHost.RequestStarted();
            Task.Run(() => Download(postData, headers, cacheFile));
        }

        void ReadFile()
        {
            try { _bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
            catch (Exception e) { _error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + new Uri(url).LocalPath : e.Message; }
            done = true;
        }

        async Task Download(byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    if (headers != null && headers.TryGetValue("Content-Type", out var type))
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                }
                using (var response = await http.SendAsync(request))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, _bytes);
                    }
                }
            }
            catch (Exception e) { _error = e.Message; }
            finally
            {
                done = true;
                EngineHost.RequestEnded();
            }
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Progress is only 0 or 1 in this stub, unlike Unity, which reports the fraction
        /// downloaded so far.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public override bool keepWaiting => !done;
        public string error => done ? _error : null;

        void CheckDone()
        {
            if (!done) throw new UnityException("WWW is not ready downloading yet");
        }

        public byte[] bytes { get { CheckDone(); return _bytes ?? new byte[0]; } }

        public string text
        {
            get
            {
                var b = bytes;
                bool bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
            }
        }

        // A new texture each time; like Unity, data that is not an image gives a small placeholder picture.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(bytes))
                {
                    tex = new Texture2D(8, 8);
                    var red = new Color[64];
                    for (int i = 0; i < red.Length; i++) red[i] = new Color(1, 0, 0, 1);
                    tex.SetPixels(red);
                }
                return tex;
            }
        }

        public static string EscapeURL(string s) => HttpUtility.UrlEncode(s ?? string.Empty);

        // http(s) downloads are kept under persistentDataPath/WWWCache per url and version.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return new WWW(url);
            string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
            string cacheFile = Path.Combine(Application.persistentDataPath, "WWWCache", key + "_" + version);
            if (File.Exists(cacheFile)) return new WWW(new Uri(cacheFile).AbsoluteUri);
            return new WWW(url, null, null, cacheFile);
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}
