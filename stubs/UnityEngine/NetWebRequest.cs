// Stand-in for Unity's UnityWebRequest family (UnityEngine.Networking): local files are read, only this machine is reached over http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // A local path or file:// URL is read from disk; http(s) to 127.0.0.1/localhost is really sent;
    // any other host ends in ConnectionError without network traffic.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        /// <summary>
        /// Requests to this machine give up after 30 seconds, whereas Unity's timeout is 0 by
        /// default, which means no limit.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private byte[] body;
        private string bodyContentType;
        private UnityWebRequestAsyncOperation operation;
        private Task<(byte[] data, string error)> pending;
        private CancellationTokenSource cancel;
        private Action<float> frameHook;
        private bool disposed;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer());
            request.body = formData?.data ?? Array.Empty<byte>();
            request.bodyContentType = "application/x-www-form-urlencoded";
            return request;
        }

        // A file or a refusal is settled now and reported on the next frame; an HTTP call to this
        // machine is reported on the first frame after it ends.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            operation = new UnityWebRequestAsyncOperation();
            // Unity leaves a request that has no download handler without one and discards the
            // response body; here a buffer is attached, so the data is still kept.
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();

            (byte[] data, string error) settled = default;
            var target = Classify(url, out var localPath);
            switch (target)
            {
                case Target.File:
                    try { settled = (File.ReadAllBytes(localPath), null); }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
                    {
                        settled = (null, "Cannot connect to destination host");
                    }
                    break;
                case Target.ThisMachine:
                    cancel = new CancellationTokenSource();
                    pending = SendHttp(cancel.Token);
                    break;
                default:
                    settled = (null, "Cannot connect to destination host");
                    break;
            }

            frameHook = _ =>
            {
                if (pending != null)
                {
                    if (!pending.IsCompleted) return;
                    settled = pending.IsCompletedSuccessfully ? pending.Result : (null, "Request aborted");
                }
                Finish(settled.data, settled.error);
            };
            PlayerLoop.frameStarted += frameHook;
            return operation;
        }

        private enum Target { File, ThisMachine, Elsewhere }

        private static Target Classify(string url, out string localPath)
        {
            localPath = null;
            if (string.IsNullOrEmpty(url)) return Target.Elsewhere;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { localPath = new Uri(url).LocalPath; }
                catch (UriFormatException) { localPath = Uri.UnescapeDataString(url.Substring(7)); }
                return Target.File;
            }
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return Target.Elsewhere;
                var host = uri.Host.Trim('[', ']').ToLowerInvariant();
                return host == "localhost" || host == "127.0.0.1" || host == "::1" ? Target.ThisMachine : Target.Elsewhere;
            }
            if (url.Contains("://")) return Target.Elsewhere;
            localPath = url;
            return Target.File;
        }

        private async Task<(byte[], string)> SendHttp(CancellationToken token)
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(bodyContentType))
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", bodyContentType);
                    }
                    using (var response = await http.SendAsync(message, token).ConfigureAwait(false))
                    {
                        var data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        var err = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                        return (data, err);
                    }
                }
            }
            catch (Exception)
            {
                return (null, "Cannot connect to destination host");
            }
        }

        private void Finish(byte[] data, string err)
        {
            PlayerLoop.frameStarted -= frameHook;
            frameHook = null;
            if (data == null)
            {
                result = Result.ConnectionError;
            }
            else
            {
                var processError = downloadHandler.Receive(data, url);
                if (err != null)
                {
                    result = Result.ProtocolError;
                }
                else if (processError != null)
                {
                    result = Result.DataProcessingError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            isDone = true;
            operation.MarkDone();
        }

        public void Abort()
        {
            if (isDone || operation == null) return;
            cancel?.Cancel();
            if (frameHook != null) PlayerLoop.frameStarted -= frameHook;
            frameHook = null;
            result = Result.ConnectionError;
            isDone = true;
            operation.MarkDone();
        }

        /// <summary>
        /// The download handler is not disposed here, whereas Unity disposes it by default through
        /// disposeDownloadHandlerOnDispose.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            cancel?.Dispose();
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');

        // Takes the received bytes; returns an error when they cannot be made into the content.
        internal string Receive(byte[] bytes, string url)
        {
            data = bytes;
            return Process(bytes, url);
        }

        protected virtual string Process(byte[] bytes, string url) => null;

        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        protected override string Process(byte[] bytes, string url)
        {
            texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url ?? "") };
            return texture.LoadImage(bytes) ? null : "Failed to decode texture";
        }

        public static Texture2D GetContent(UnityWebRequest www) => Checked<DownloadHandlerTexture>(www).texture;

        internal static T Checked<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new ArgumentNullException(nameof(www));
            if (!(www.downloadHandler is T handler))
                throw new InvalidOperationException("Can't get content from a request whose download handler is not a " + typeof(T).Name);
            return handler;
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly AudioType audioType;

        public AudioClip audioClip { get; private set; }

        public DownloadHandlerAudioClip(string url, AudioType audioType) { this.audioType = audioType; }

        protected override string Process(byte[] bytes, string url)
        {
            try
            {
                // Only Ogg Vorbis and WAV are decoded here, so MPEG and the other types that Unity
                // can load end in DataProcessingError.
                var type = audioType == AudioType.UNKNOWN ? AudioClip.TypeFromExtension(url ?? "") : audioType;
                audioClip = AudioClip.FromBytes(bytes, type, Path.GetFileNameWithoutExtension(url ?? ""));
                return null;
            }
            catch (Exception e)
            {
                return "Failed to decode audio: " + e.Message;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => DownloadHandlerTexture.Checked<DownloadHandlerAudioClip>(www).audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture());
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType));
    }

    // Fields sent url-encoded, as Unity does for a form without binary data.
    public class WWWForm
    {
        private readonly List<(string name, string value)> fields = new List<(string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.name)).Append('=').Append(Uri.EscapeDataString(f.value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
