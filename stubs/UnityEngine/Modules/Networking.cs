// Stand-in for the engine's web requests (UnityEngine.Networking) and for WWWForm and Caching
// (UnityEngine): real HTTP through HttpClient, run off the main thread. The frame loop notices
// when a request has ended and marks its operation done, so a coroutine that yields it, or code
// that polls isDone, goes on as in the engine. A request to a host ending in ".example" goes to
// the stand-in server named by the setting LAB_SERVER_URL (e.g. http://127.0.0.1:5080), keeping
// path and query; without the setting, or when nothing answers, it ends as a connection error, as
// an unreachable host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>The engine's download cache; there is nothing to prepare here.</summary>
        public static bool ready => true;
    }

    /// <summary>Form fields, sent URL-encoded.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        internal byte[] Encoded() =>
            Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Keeps the body of the answer in memory.</summary>
    public class DownloadHandler : IDisposable
    {
        private readonly MemoryStream _kept = new MemoryStream();

        /// <summary>The body as UTF-8 text.</summary>
        public virtual string text => Encoding.UTF8.GetString(_kept.ToArray());

        // Called off the main thread while the body arrives; Finish once it is all there.
        internal virtual void Write(byte[] buffer, int count) => _kept.Write(buffer, 0, count);
        internal virtual void Finish() { }
        internal virtual void Fail() { }

        public virtual void Dispose() { }
    }

    /// <summary>Writes the body of the answer into a file (its folder is made if missing).</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;
        private FileStream _file;

        public DownloadHandlerFile(string path) { _path = path; }

        public override string text => throw new NotSupportedException("A file download keeps no text.");

        internal override void Write(byte[] buffer, int count)
        {
            if (_file == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
                _file = new FileStream(_path, FileMode.Create, FileAccess.Write);
            }
            _file.Write(buffer, 0, count);
        }

        internal override void Finish()
        {
            // An empty body still makes the file.
            if (_file == null) Write(new byte[0], 0);
            Dispose();
        }

        internal override void Fail() => Dispose();

        public override void Dispose()
        {
            _file?.Dispose();
            _file = null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private const string ServerSetting = "LAB_SERVER_URL";
        private const string Unreachable = "Cannot connect to destination host";

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        // Requests sent and not yet seen to end by the frame loop.
        private static readonly List<UnityWebRequest> Running = new List<UnityWebRequest>();

        private readonly string _url;
        private readonly string _method;
        private byte[] _body;
        private string _contentType;
        private AsyncOperation _operation;
        private Task _work;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private long _received;
        private long _expected = -1;
        // How it ended, written by the background work before it completes.
        private bool _connectionFailed;
        private long _status;
        private string _failure;

        static UnityWebRequest() => Engine.LateFrame += CompleteEnded;

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => _operation != null && _operation.isDone;
        public bool isNetworkError => isDone && _connectionFailed;
        public bool isHttpError => isDone && !_connectionFailed && _status >= 400;
        public string error => isDone ? _failure : null;

        /// <summary>The share of the body received so far (0 while its length is unknown).</summary>
        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                var expected = Interlocked.Read(ref _expected);
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _received) / expected) : 0f;
            }
        }

        /// <summary>How many requests have not yet ended on the frame loop (the player waits for them).</summary>
        public static int InFlight
        {
            get { lock (Running) return Running.Count; }
        }

        /// <summary>Whether a request is still talking to its server (the player holds the frame).</summary>
        public static bool Working
        {
            get { lock (Running) return Running.Any(r => !r._work.IsCompleted); }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST")
            {
                downloadHandler = new DownloadHandler(),
                _body = formData.Encoded(),
                _contentType = "application/x-www-form-urlencoded"
            };

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var field in formFields) form.AddField(field.Key, field.Value);
            return Post(uri, form);
        }

        /// <summary>Starts the request; the operation is done on the first frame after it has ended.</summary>
        public AsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("The request has already been sent.");
            _operation = new AsyncOperation();
            var target = Destination(_url);
            _work = target == null ? Task.CompletedTask : Task.Run(() => Exchange(target));
            if (target == null) Fail(Unreachable);
            lock (Running) Running.Add(this);
            return _operation;
        }

        /// <summary>Where the request really goes: ".example" hosts to the stand-in server; null when nowhere.</summary>
        private static Uri Destination(string address)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri) || uri.Scheme != "http" && uri.Scheme != "https") return null;
            if (!uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase)) return uri;
            var server = Environment.GetEnvironmentVariable(ServerSetting);
            if (string.IsNullOrWhiteSpace(server) || !Uri.TryCreate(server.Trim(), UriKind.Absolute, out var root)) return null;
            return new Uri(root.GetLeftPart(UriPartial.Authority) + root.AbsolutePath.TrimEnd('/') + uri.PathAndQuery);
        }

        // Runs on the thread pool: sends, reads the body into the handler, notes how it ended. What
        // it writes is guarded by _cancel, so nothing lands after an abort.
        private async Task Exchange(Uri target)
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(_method), target))
                {
                    if (_body != null)
                    {
                        message.Content = new ByteArrayContent(_body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", _contentType);
                    }
                    using (var answer = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                    {
                        Interlocked.Exchange(ref _expected, answer.Content.Headers.ContentLength ?? -1);
                        using (var body = await answer.Content.ReadAsStreamAsync(_cancel.Token))
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await body.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                                lock (_cancel)
                                {
                                    _cancel.Token.ThrowIfCancellationRequested();
                                    downloadHandler?.Write(buffer, n);
                                    Interlocked.Add(ref _received, n);
                                }
                        }
                        lock (_cancel)
                        {
                            _cancel.Token.ThrowIfCancellationRequested();
                            downloadHandler?.Finish();
                            _status = (long)answer.StatusCode;
                            if (_status >= 400) _failure = $"HTTP/{answer.Version} {_status} {answer.ReasonPhrase}";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An abort has already said how the request ended.
                lock (_cancel)
                    if (!_cancel.IsCancellationRequested)
                        Fail(e is OperationCanceledException ? "Request timeout" : e is HttpRequestException ? Unreachable : e.Message);
            }
        }

        private void Fail(string failure)
        {
            downloadHandler?.Fail();
            _connectionFailed = true;
            _failure = failure;
        }

        // On the frame loop: the requests whose work has ended are done.
        private static void CompleteEnded()
        {
            List<UnityWebRequest> ended;
            lock (Running)
            {
                ended = Running.Where(r => r._work.IsCompleted).ToList();
                Running.RemoveAll(ended.Contains);
            }
            foreach (var r in ended) r._operation.Complete();
        }

        /// <summary>Stops a running request; it ends as a connection error at once.</summary>
        public void Abort()
        {
            if (_operation == null || _operation.isDone) return;
            lock (_cancel)
            {
                _cancel.Cancel();
                Fail("Request aborted");
            }
            lock (Running) Running.Remove(this);
            _operation.Complete();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
        }
    }
}
