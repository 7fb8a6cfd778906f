// Stand-in for UnityEngine.Networking's UnityWebRequest and its handlers: real HTTP through HttpClient, completed on the main thread by the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends real HTTP requests through one shared HttpClient on a worker task, then finishes them
    /// on the main thread. SendWebRequest builds the message, starts Transfer and adds the request
    /// to a pending list. Poll runs on each player loop update and passes each finished Result to
    /// Complete, which fills responseCode, error and the download handler, then completes the async
    /// operation. A player loop reset cancels every pending transfer and drops it, so those
    /// requests never complete.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] _data;
        internal bool _done;

        public bool isDone { get { return _done; } }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return _data; }
        protected virtual string GetText()
        {
            byte[] d = GetData();
            if (d == null || d.Length == 0) return "";
            int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(d, skip, d.Length - skip);
        }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data { get { return _data; } }
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        private class Result
        {
            public long code;
            public byte[] body;
            public Dictionary<string, string> headers;
            public string networkError;
        }

        private static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> _pending = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private Task<Result> _task;
        private CancellationTokenSource _cancel;
        private UnityWebRequestAsyncOperation _op;
        private bool _aborted, _disposed;

        static UnityWebRequest()
        {
            PlayerLoop.update += Poll;
            PlayerLoop.reset += () =>
            {
                foreach (UnityWebRequest r in _pending.ToArray()) r._cancel?.Cancel();
                _pending.Clear();
            };
        }

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }
        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] body = Encoding.ASCII.GetBytes(WWWForm.UrlEncode(Encoding.UTF8.GetBytes(postData ?? "")));
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var kv in formData.headers) r.SetRequestHeader(kv.Key, kv.Value);
            r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.AbsoluteUri; } }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        [Obsolete("UnityWebRequest.isError has been renamed to isNetworkError for clarity.")] public bool isError { get { return isNetworkError; } }

        public void SetRequestHeader(string name, string value)
        {
            if (_task != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            _requestHeaders[name] = value;
        }

        [Obsolete("Use SendWebRequest.  It returns a UnityWebRequestAsyncOperation which contains a reference to the WebRequest object.")]
        public AsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (_task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            _op = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            HttpRequestMessage message;
            // An unparsable URL or header does not throw here: it turns into an already finished
            // network error, which is reported on the next Poll.
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                _task = Task.FromResult(new Result { networkError = "Cannot resolve destination host" });
                _pending.Add(this);
                return _op;
            }
            CancellationToken token = _cancel.Token;
            _task = Task.Run(() => Transfer(message, token));
            _pending.Add(this);
            return _op;
        }

        private HttpRequestMessage BuildMessage()
        {
            var m = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), new Uri(url, UriKind.Absolute));
            if (uploadHandler != null && uploadHandler.data != null)
            {
                m.Content = new ByteArrayContent(uploadHandler.data);
                string type = _requestHeaders.TryGetValue("Content-Type", out string ct) ? ct : uploadHandler.contentType ?? "application/octet-stream";
                m.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
            }
            foreach (var kv in _requestHeaders)
            {
                if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!m.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) m.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            return m;
        }

        private static async Task<Result> Transfer(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (HttpResponseMessage response = await _client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                    return new Result { code = (long)response.StatusCode, body = body, headers = headers };
                }
            }
            catch (OperationCanceledException) { return new Result { networkError = "Request timeout" }; }
            catch (HttpRequestException e)
            {
                bool unresolved = e.HttpRequestError == HttpRequestError.NameResolutionError
                    || e.InnerException is SocketException s && (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData);
                return new Result { networkError = unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host" };
            }
            catch (Exception e) { return new Result { networkError = e.Message }; }
        }

        // Main thread, after Update: a finished transfer completes its operation, so coroutines waiting on it resume the next frame.
        private static void Poll()
        {
            foreach (UnityWebRequest r in _pending.ToArray())
            {
                if (!r._task.IsCompleted) continue;
                _pending.Remove(r);
                r.Complete(r._task.Result);
            }
        }

        private void Complete(Result result)
        {
            if (_aborted) result = new Result { networkError = "Request aborted" };
            if (result.networkError != null)
            {
                isNetworkError = true;
                error = result.networkError;
                responseCode = 0;
            }
            else
            {
                responseCode = result.code;
                _responseHeaders = result.headers;
                if (downloadHandler != null) downloadHandler._data = result.body;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + ReasonPhrase(responseCode);
            }
            if (downloadHandler != null) downloadHandler._done = true;
            // Upload progress jumps straight from 0 to 1 on completion, while Unity reports
            // intermediate upload progress as the body is sent.
            if (uploadHandler != null) uploadHandler.progress = 1f;
            isDone = true;
            _op.allowSceneActivation = true;
            _op.progress = 0.9f;
            _op.Tick();
        }

        private static string ReasonPhrase(long code)
        {
            string s = ((System.Net.HttpStatusCode)code).ToString();
            var sb = new StringBuilder();
            foreach (char c in s) { if (char.IsUpper(c) && sb.Length > 0) sb.Append(' '); sb.Append(c); }
            return sb.ToString();
        }

        public void Abort()
        {
            if (_task == null || isDone) return;
            _aborted = true;
            _cancel?.Cancel();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
