// Stand-in for UnityEngine.Networking: real HTTP through HttpClient on a worker thread; coroutines wait
// on the returned operation as they do in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Requests use HttpClient's default 100-second timeout, whereas a UnityWebRequest has no
        /// timeout unless one is set.
        /// </summary>
        static HttpClient s_client = new HttpClient();
        readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string url, method;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler = null, UploadHandler uploadHandler = null)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;
        public string GetResponseHeader(string name) => _responseHeaders.TryGetValue(name, out var value) ? value : null;
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var client = s_client;
            return new UnityWebRequestAsyncOperation { webRequest = this, _task = Task.Run(() => Send(client)) };
        }

        /// <summary>Ends the requests still under way and their connections, as the end of the player's process does.</summary>
        internal static void CancelAll()
        {
            s_client.Dispose();
            s_client = new HttpClient();
        }

        /// <summary>
        /// Empty here, so the request goes on and its handlers stay, while Unity's Dispose releases
        /// the request and its handlers.
        /// </summary>
        public void Dispose() { }

        async Task Send(HttpClient client)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var header in _requestHeaders)
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                responseCode = (long)response.StatusCode;
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    _responseHeaders[header.Key] = string.Join(",", header.Value);
                if (downloadHandler != null)
                {
                    long total = response.Content.Headers.ContentLength ?? -1, read = 0;
                    using var body = await response.Content.ReadAsStreamAsync();
                    using var sink = downloadHandler.Open();
                    var buffer = new byte[65536];
                    for (int n; (n = await body.ReadAsync(buffer, 0, buffer.Length)) > 0;)
                    {
                        sink.Write(buffer, 0, n);
                        read += n;
                        if (total > 0) downloadProgress = (float)read / total;
                    }
                    downloadHandler.Complete(sink);
                }
                downloadProgress = 1;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result != Result.Success) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; protected set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual Stream Open() => new MemoryStream();
        internal virtual void Complete(Stream sink) => data = ((MemoryStream)sink).ToArray();
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        public DownloadHandlerFile(string path) => _path = path;
        internal override Stream Open() => File.Create(_path);
        internal override void Complete(Stream sink) { }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;

        internal override void Complete(Stream sink)
        {
            base.Complete(sink);
            _texture = new Texture2D(2, 2);
            _texture.LoadImage(data);
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler)._texture;
    }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
    }
}
