// The HTTP server the API stand-ins share (compiled into each): it listens on 127.0.0.1 at a port,
// asks the stand-in for each request's status and JSON answer, and writes them back.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIns
{
    public abstract class JsonStandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        protected JsonStandInServer(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        /// <summary>
        /// Starts the server and serves until the process ends, after printing what it is.
        /// </summary>
        protected static void Serve(JsonStandInServer server, string description)
        {
            using (server)
            {
                server.Start();
                Console.WriteLine(description);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try { Handle(_listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// The status of the answer to a request, with its JSON body (null for none).
        /// </summary>
        protected abstract int Respond(HttpListenerRequest request, out JToken answer);

        private void Handle(HttpListenerContext context)
        {
            var status = Respond(context.Request, out var answer);
            var bytes = Encoding.UTF8.GetBytes(answer?.ToString(Formatting.None) ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
            _thread?.Join();
        }
    }
}
