// Stand-in for the engine's web requests (UnityEngine.Networking) and WWWForm/Caching
// (UnityEngine): real HTTP through HttpClient, run off the main thread; the frame loop observes
// the end of each request and completes its UnityWebRequestAsyncOperation there, so coroutines
// that yield it and code that polls isDone go on as in the engine. The setting LAB_SERVER_URL
// (e.g. http://127.0.0.1:5080) sends every request for a host ending in ".example" to that server,
// keeping path and query; without the setting, or when the server cannot be reached, such a
// request ends as a connection error, as an unreachable host does in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>The asset cache: there is nothing to prepare here.</summary>
        public static bool ready => true;
        public static bool compressionEnabled { get; set; } = true;
        public static bool ClearCache() => true;
    }

    // A form as the engine's WWWForm builds it: url-encoded fields, or multipart/form-data as soon
    // as binary data is added.
    public class WWWForm
    {
        private readonly List<(string name, byte[] data, string fileName, string mimeType)> _fields =
            new List<(string, byte[], string, string)>();
        private readonly string _boundary;
        private bool _containsFiles;

        public WWWForm()
        {
            var random = new System.Random();
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            _boundary = new string(Enumerable.Range(0, 40).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e) =>
            _fields.Add((fieldName, (e ?? Encoding.UTF8).GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _containsFiles = true;
            var isPng = contents != null && contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50;
            _fields.Add((fieldName, contents ?? new byte[0], fileName ?? (fieldName + (isPng ? ".png" : ".dat")),
                mimeType ?? (isPng ? "image/png" : "application/octet-stream")));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = _containsFiles
                ? "multipart/form-data; boundary=\"" + _boundary + "\""
                : "application/x-www-form-urlencoded"
        };

        /// <summary>The body the form sends.</summary>
        public byte[] data
        {
            get
            {
                if (!_containsFiles)
                {
                    var text = string.Join("&", _fields.Select(f =>
                        Networking.UnityWebRequest.EscapeURL(f.name) + "=" + Networking.UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(f.data))));
                    return Encoding.UTF8.GetBytes(text);
                }
                using (var body = new MemoryStream())
                {
                    void Write(string s)
                    {
                        var b = Encoding.UTF8.GetBytes(s);
                        body.Write(b, 0, b.Length);
                    }
                    foreach (var f in _fields)
                    {
                        Write("--" + _boundary + "\r\n");
                        if (f.fileName == null)
                        {
                            Write("Content-Type: " + f.mimeType + "\r\n");
                            Write("Content-Disposition: form-data; name=\"" + f.name + "\"\r\n\r\n");
                        }
                        else
                        {
                            Write("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n");
                            Write("Content-Type: " + f.mimeType + "\r\n\r\n");
                        }
                        body.Write(f.data, 0, f.data.Length);
                        Write("\r\n");
                    }
                    Write("--" + _boundary + "--\r\n");
                    return body.ToArray();
                }
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        private readonly object _lock = new object();
        private volatile bool _isDone;

        public bool isDone => _isDone;

        /// <summary>The received bytes (null for handlers that do not keep them).</summary>
        public byte[] data => GetData();
        /// <summary>The received bytes as UTF-8 text.</summary>
        public string text => GetText();
        public string error { get; internal set; }

        protected virtual byte[] GetData() => null;
        protected virtual string GetText()
        {
            var d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }

        protected virtual float GetProgress() => 0f;

        // Called off the main thread while the response arrives.
        protected virtual bool ReceiveData(byte[] buffer, int dataLength) => true;
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual void CompleteContent() { }
        internal virtual void Aborted() { }

        internal bool Receive(byte[] buffer, int length) { lock (_lock) return ReceiveData(buffer, length); }
        internal void ContentLength(ulong length) { lock (_lock) ReceiveContentLengthHeader(length); }
        internal void Complete()
        {
            lock (_lock)
            {
                if (_isDone) return;
                CompleteContent();
                _isDone = true;
            }
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        protected override byte[] GetData() { lock (_buffer) return _buffer.ToArray(); }

        protected override bool ReceiveData(byte[] buffer, int dataLength)
        {
            lock (_buffer) _buffer.Write(buffer, 0, dataLength);
            return true;
        }

        public static string GetContent(UnityWebRequest www) => www?.downloadHandler?.text;
    }

    // Writes the response body straight into a file (the folder is made if missing).
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;
        private FileStream _file;

        public DownloadHandlerFile(string path) : this(path, false) { }

        public DownloadHandlerFile(string path, bool append)
        {
            _path = path ?? throw new ArgumentNullException(nameof(path));
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            _file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public bool removeFileOnAbort { get; set; }

        protected override bool ReceiveData(byte[] buffer, int dataLength)
        {
            _file?.Write(buffer, 0, dataLength);
            return true;
        }

        protected override void CompleteContent() => Close();

        protected override string GetText() => throw new NotSupportedException("Raw data access is not supported");

        internal override void Aborted()
        {
            Close();
            if (removeFileOnAbort && File.Exists(_path)) File.Delete(_path);
        }

        private void Close()
        {
            _file?.Dispose();
            _file = null;
        }

        public override void Dispose() => Close();
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data ?? new byte[0]; }
    }

    public sealed class CertificateHandler : IDisposable
    {
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        /// <summary>Lets code await the request: it goes on once the frame loop has seen it end.</summary>
        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly UnityWebRequestAsyncOperation _op;
            internal Awaiter(UnityWebRequestAsyncOperation op) { _op = op; }
            public bool IsCompleted => _op.isDone;
            public void OnCompleted(Action continuation)
            {
                if (_op.isDone) { continuation(); return; }
                _op.completed += _ => continuation();
            }
            public UnityWebRequest GetResult() => _op.webRequest;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        /// <summary>The setting naming the stand-in server for the ".example" hosts.</summary>
        public const string ServerSetting = "LAB_SERVER_URL";

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> Running = new List<UnityWebRequest>();
        private static bool _hooked;

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private UnityWebRequestAsyncOperation _operation;
        private CancellationTokenSource _cancel;
        private Task _task;
        private long _received;
        private long _expected = -1;
        private long _uploaded;
        private bool _disposed;
        private bool _aborted;

        // What the background task found, copied over on the main thread.
        private long _resultCode;
        private Result _resultKind = Result.InProgress;
        private string _resultError;
        private bool _outcomeSet;

        public UnityWebRequest() : this((string)null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri?.ToString(), kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(Uri uri, string method) : this(uri?.ToString(), method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method ?? kHttpVerbGET;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url); set => url = value?.ToString(); }
        public string method { get; set; }
        /// <summary>Seconds before the request is given up (0: no limit of its own).</summary>
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public bool isModifiable => _operation == null;
        public bool isDone => _operation != null && _operation.isDone;
        public Result result => _operation == null || !_operation.isDone ? Result.InProgress : _resultKind;
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error => isDone ? _resultError : null;
        public long responseCode => isDone ? _resultCode : 0;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref _received);
        public ulong uploadedBytes => (ulong)Interlocked.Read(ref _uploaded);

        public float downloadProgress
        {
            get
            {
                if (_operation == null) return -1f;
                if (isDone) return 1f;
                var expected = Interlocked.Read(ref _expected);
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _received) / expected) : 0f;
            }
        }

        public float uploadProgress
        {
            get
            {
                if (_operation == null) return -1f;
                if (isDone) return 1f;
                var size = uploadHandler?.data?.Length ?? 0;
                return size > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _uploaded) / size) : 0f;
            }
        }

        /// <summary>How many requests are still running (the player may wait for them).</summary>
        public static int InFlight
        {
            get { lock (Running) return Running.Count; }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (!isModifiable) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            _requestHeaders[name] = value ?? "";
        }

        public string GetRequestHeader(string name) => _requestHeaders.TryGetValue(name, out var v) ? v : null;

        public string GetResponseHeader(string name) =>
            _responseHeaders != null && isDone && _responseHeaders.TryGetValue(name, out var v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() =>
            _responseHeaders != null && isDone ? new Dictionary<string, string>(_responseHeaders) : null;

        // --- sending ------------------------------------------------------------------------

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Hook();
            lock (Running) Running.Add(this);

            var target = Target(url, out var failure);
            if (target == null)
            {
                // Ends at the next frame, like an unreachable host.
                _task = Task.CompletedTask;
                Outcome(Result.ConnectionError, failure, 0, null);
                return _operation;
            }

            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            else _cancel.CancelAfter(TimeSpan.FromSeconds(100));
            var token = _cancel.Token;
            var body = uploadHandler?.data;
            var contentType = uploadHandler?.contentType;
            var headers = _requestHeaders.ToList();
            var verb = method;
            var handler = downloadHandler;
            // Run on the thread pool: no continuation of it may land on the frame loop's context.
            _task = Task.Run(() => Run(target, verb, body, contentType, headers, handler, token));
            return _operation;
        }

        /// <summary>The address actually requested: ".example" hosts go to the stand-in server.</summary>
        internal static Uri Target(string address, out string failure)
        {
            failure = null;
            if (string.IsNullOrEmpty(address) || !Uri.TryCreate(address, UriKind.Absolute, out var u) ||
                u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps)
            {
                failure = "Cannot resolve destination host";
                return null;
            }
            if (!u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase) &&
                !u.Host.Equals("example", StringComparison.OrdinalIgnoreCase))
                return u;
            var server = Environment.GetEnvironmentVariable(ServerSetting);
            if (string.IsNullOrWhiteSpace(server) || !Uri.TryCreate(server.Trim(), UriKind.Absolute, out var s))
            {
                failure = "Cannot resolve destination host";
                return null;
            }
            var basePath = s.AbsolutePath.TrimEnd('/');
            return new Uri(s.GetLeftPart(UriPartial.Authority) + basePath + u.PathAndQuery);
        }

        private async Task Run(Uri target, string verb, byte[] body, string contentType, List<KeyValuePair<string, string>> headers,
            DownloadHandler handler, CancellationToken token)
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(verb), target))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType))
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers)
                    {
                        if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                        if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        Interlocked.Exchange(ref _uploaded, body?.Length ?? 0);
                        var responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var h in response.Headers.Concat(response.Content.Headers))
                            responseHeaders[h.Key] = string.Join(", ", h.Value);
                        var length = response.Content.Headers.ContentLength;
                        if (length != null)
                        {
                            Interlocked.Exchange(ref _expected, length.Value);
                            handler?.ContentLength((ulong)length.Value);
                        }
                        using (var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                            {
                                Interlocked.Add(ref _received, n);
                                if (handler != null && !handler.Receive(buffer, n))
                                    throw new InvalidDataException("Download handler refused the data");
                            }
                        }
                        handler?.Complete();
                        var code = (long)response.StatusCode;
                        if (code >= 400)
                            Outcome(Result.ProtocolError,
                                $"HTTP/{response.Version.Major}.{response.Version.Minor} {code} {response.ReasonPhrase}", code, responseHeaders);
                        else
                            Outcome(Result.Success, null, code, responseHeaders);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                handler?.Aborted();
                Outcome(Result.ConnectionError, _aborted ? "Request aborted" : "Request timeout", 0, null);
            }
            catch (InvalidDataException e)
            {
                handler?.Aborted();
                Outcome(Result.DataProcessingError, e.Message, 0, null);
            }
            catch (IOException e) when (!(e.InnerException is System.Net.Sockets.SocketException))
            {
                handler?.Aborted();
                Outcome(Result.DataProcessingError, "Failed to write data: " + e.Message, 0, null);
            }
            catch (Exception e)
            {
                handler?.Aborted();
                var socket = e.InnerException as System.Net.Sockets.SocketException ?? e as System.Net.Sockets.SocketException;
                Outcome(Result.ConnectionError,
                    socket != null && socket.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host", 0, null);
            }
        }

        // Records how the request ended, once: an abort on the main thread wins over a late
        // answer from the background.
        private void Outcome(Result kind, string failure, long code, Dictionary<string, string> headers)
        {
            lock (_requestHeaders)
            {
                if (_outcomeSet) return;
                _outcomeSet = true;
                _resultKind = kind;
                _resultError = failure;
                _resultCode = code;
                _responseHeaders = headers;
            }
        }

        // The frame loop: requests whose work has ended are completed on the main thread.
        private static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            Engine.LateFrame += Pump;
        }

        private static void Pump()
        {
            List<UnityWebRequest> done;
            lock (Running)
            {
                done = Running.Where(r => r._task != null && r._task.IsCompleted).ToList();
                foreach (var r in done) Running.Remove(r);
            }
            foreach (var r in done) r.Finish();
        }

        private void Finish()
        {
            if (_operation == null || _operation.isDone) return;
            _operation.progress = 1f;
            _operation.Complete();
        }

        public void Abort()
        {
            if (_operation == null || _operation.isDone) return;
            _aborted = true;
            _cancel?.Cancel();
            lock (Running) Running.Remove(this);
            Outcome(Result.ConnectionError, "Request aborted", 0, null);
            Finish();
        }

        public void Dispose()
        {
            if (_disposed) return;
            if (_operation != null && !_operation.isDone)
            {
                _aborted = true;
                _cancel?.Cancel();
                lock (Running) Running.Remove(this);
            }
            _disposed = true;
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        // --- the engine's shortcuts ---------------------------------------------------------

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        /// <summary>Posts the text URL-escaped as a form body, as the engine does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var body = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(EscapeURL(postData));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                body == null ? null : new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                var body = formData.data;
                if (body.Length > 0)
                    request.uploadHandler = new UploadHandlerRaw(body) { contentType = formData.headers["Content-Type"] };
            }
            return request;
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = SerializeSimpleForm(formFields);
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                body.Length == 0 ? null : new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields) =>
            Encoding.UTF8.GetBytes(string.Join("&", (formFields ?? new Dictionary<string, string>())
                .Select(p => EscapeURL(p.Key) + "=" + EscapeURL(p.Value ?? ""))));

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace("+", "%20"));
    }
}
