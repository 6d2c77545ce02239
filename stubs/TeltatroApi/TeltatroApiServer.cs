// Stand-in for the Teltatro online payroll API, which can't be had here: a small HTTP server on
// 127.0.0.1 that checks the API key, stores what is posted and put, and answers reads from that store.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TeltatroApi
{
    public class TeltatroApiServer : StandIns.JsonStandInServer
    {
        private readonly string _authorization;
        private readonly Dictionary<string, JToken> _store = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

        public TeltatroApiServer(int port, string apiKey, string email) : base(port)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("MigrationTool:" + apiKey));
            _store["account"] = new JObject { ["emailAddress"] = email };
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: TeltatroApi PORT APIKEY EMAIL");
                return;
            }
            Serve(new TeltatroApiServer(int.Parse(args[0]), args[1], args[2]), $"Teltatro API stand-in on http://127.0.0.1:{args[0]}/ (GET /_store shows what it holds)");
        }

        /// <summary>
        /// Everything the server holds, by path.
        /// </summary>
        public JObject Store()
        {
            lock (_store)
                return new JObject(_store.Select(item => new JProperty(item.Key, item.Value.DeepClone())));
        }

        protected override int Respond(HttpListenerRequest request, out JToken answer)
        {
            if (request.Headers["Authorization"] != _authorization)
            {
                answer = new JObject { ["error"] = "Unauthorized" };
                return 401;
            }

            var path = request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (_store)
                return Answer(request.HttpMethod, path, body.Length == 0 ? null : JToken.Parse(body), out answer);
        }

        private int Answer(string method, string path, JToken body, out JToken answer)
        {
            answer = null;
            switch (method)
            {
                case "GET":
                    if (path == "_store")
                        answer = Store();
                    else if (_store.TryGetValue(path, out var item))
                        answer = item;
                    else
                        answer = new JArray(Children(path).Select(key => _store[key]));
                    return 200;
                case "POST":
                    if (body is JObject created)
                    {
                        if (created["id"] == null || created["id"].Type == JTokenType.Null)
                            created["id"] = Guid.NewGuid().ToString();
                        _store[path + "/" + created["id"]] = created;
                    }
                    else
                        _store[path] = body;
                    answer = body;
                    return 201;
                case "PUT":
                    _store[ItemKey(path) ?? path] = body;
                    answer = body;
                    return 200;
                case "DELETE":
                    var key = ItemKey(path);
                    if (key == null)
                        return 404;
                    _store.Remove(key);
                    return 200;
                default:
                    return 405;
            }
        }

        /// <summary>
        /// The stored item a path names: the path itself, or the item of that collection whose id
        /// or code is the path's last part.
        /// </summary>
        private string ItemKey(string path)
        {
            if (_store.ContainsKey(path))
                return path;
            var slash = path.LastIndexOf('/');
            if (slash < 0)
                return null;
            var name = path.Substring(slash + 1);
            return Children(path.Substring(0, slash)).FirstOrDefault(key =>
                _store[key] is JObject item && (string.Equals((string)item["code"], name, StringComparison.OrdinalIgnoreCase) || string.Equals((string)item["id"], name, StringComparison.OrdinalIgnoreCase)));
        }

        private IEnumerable<string> Children(string collection)
        {
            var prefix = collection + "/";
            return _store.Keys.Where(key => key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && key.IndexOf('/', prefix.Length) < 0).ToList();
        }
    }
}
