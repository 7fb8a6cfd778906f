// Stand-in for the game's analytics server: the HTTP side (HttpListener on 127.0.0.1), one endpoint at any path.
//   GET                          ping -> empty ServerResult
//   POST user_info=..&data=[..]  upload -> stored, empty ServerResult (error if a field is missing or not JSON)
//   POST ..&get=true             viewer query (user_filter, play_filter, transition_filter) -> output = figures JSON
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Dandara.AnalyticsServer
{
    public sealed class Server : IDisposable
    {
        public readonly int port;
        public readonly Store store;
        public Action<string> log = delegate { };

        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public Server(int port, string dataDir)
        {
            this.port = port;
            store = new Store(dataDir);
            _listener.Prefixes.Add(url);
        }

        public string url { get { return "http://127.0.0.1:" + port + "/"; } }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "AnalyticsServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
            if (_thread != null) _thread.Join(2000);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                try { Handle(context); }
                catch (Exception e) { log("[analytics] " + e); try { context.Response.Abort(); } catch (Exception) { } }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var debug = new List<string>();
            var error = new List<string>();
            string output = "";
            HttpListenerRequest request = context.Request;

            if (request.HttpMethod == "GET")
            {
                debug.Add("pong");
            }
            else if (request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
                if (form["get"] == "true")
                {
                    try
                    {
                        var query = new Query(form["user_filter"], form["play_filter"], form["transition_filter"]);
                        output = Figures.Compute(store.Rows(), query);
                        debug.Add("figures from " + store.Count + " stored rows");
                    }
                    catch (Exception e) when (e is JsonException || e is FormatException)
                    {
                        error.Add("bad filter: " + e.Message);
                    }
                }
                else if (form["user_info"] == null || form["data"] == null)
                {
                    error.Add("missing " + (form["user_info"] == null ? "user_info" : "data"));
                }
                else
                {
                    try
                    {
                        int n = store.Add(form["user_info"], form["data"]);
                        debug.Add("stored " + n + " rows");
                    }
                    catch (Exception e) when (e is JsonException || e is FormatException)
                    {
                        error.Add("bad upload: " + e.Message);
                    }
                }
            }
            else
            {
                error.Add("method not allowed: " + request.HttpMethod);
            }

            log("[analytics] " + request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + (error.Count == 0 ? string.Join("; ", debug) : string.Join("; ", error)));
            string reply = JsonSerializer.Serialize(new Dictionary<string, object> { { "debug", debug }, { "error", error }, { "output", output } }, Store.json);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = error.Count == 0 ? 200 : 400;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
