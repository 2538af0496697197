// Stands in for the Unity engine: WWW and WWWForm as real HTTP (HttpClient), yieldable in coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
        readonly string boundary = "----brirario" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        /// <summary>
        /// The encoding argument is ignored in this stub and every field is later written as UTF-8,
        /// whereas Unity's WWWForm encodes the value with the given encoding.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add(Tuple.Create(fieldName, contents, fileName, mimeType)); }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" } };
            }
        }
        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    var sb = new StringBuilder();
                    foreach (var kv in fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var kv in fields) W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + kv.Value + "\r\n");
                foreach (var f in files)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
                    ms.Write(f.Item2, 0, f.Item2.Length); W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>An HTTP request started at construction; done when the reply (or the failure) is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // The body comes as sent: the game unzips its server's replies itself.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None }) { Timeout = TimeSpan.FromSeconds(60) };
        readonly Task task;
        byte[] body = new byte[0];
        string err;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        AssetBundle bundle;
        volatile bool finished;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string address, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                var uri = new Uri(address, UriKind.Absolute);
                if (uri.IsFile) { body = File.ReadAllBytes(uri.LocalPath); return; }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (requestHeaders != null)
                    foreach (var kv in requestHeaders)
                    {
                        if (req.Content != null && kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); }
                        else if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) req.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    h["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var kv in resp.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    foreach (var kv in resp.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    headers = h;
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message; }
            finally { finished = true; }
        }

        public string url { get; private set; }
        public bool isDone { get { return finished; } }
        public override bool keepWaiting { get { return !finished; } }
        /// <summary>
        /// Progress only jumps from 0 to 1 when the request ends in this stub, whereas Unity
        /// reports download progress between those values.
        /// </summary>
        public float progress { get { return finished ? 1f : 0f; } }
        public float uploadProgress { get { return finished ? 1f : 0f; } }
        public int bytesDownloaded { get { return finished ? body.Length : 0; } }
        public string error { get { return finished ? err : null; } }
        public byte[] bytes { get { Wait(); return body; } }
        public int size { get { return bytes.Length; } }
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Dictionary<string, string> responseHeaders { get { return finished ? headers : new Dictionary<string, string>(); } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// No bundle data is read here: a request without error yields an empty AssetBundle named
        /// after the last URL segment, unlike Unity, which builds the bundle from the downloaded
        /// bytes.
        /// </summary>
        public AssetBundle assetBundle { get { Wait(); return err == null ? bundle ?? (bundle = new AssetBundle { name = Path.GetFileName(url) }) : null; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        void Wait() { if (!finished) task.Wait(); }
        /// <summary>
        /// Dispose does nothing in this stub, while Unity's Dispose stops a running download and
        /// frees its data.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
        /// <summary>
        /// Version and CRC are ignored and nothing is cached, so each call starts a fresh request,
        /// unlike Unity, which serves an already cached bundle of that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
    }
}
