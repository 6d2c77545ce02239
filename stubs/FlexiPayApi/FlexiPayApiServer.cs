// Stand-in for the FlexiPay online API, which can't be had here: a small HTTP server on 127.0.0.1
// that serves the company data of a folder of JSON files (one folder a directory, one file a
// resource), filtered by the path and query as the API does, to a Bearer token it was started with.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace FlexiPayApi
{
    public class FlexiPayApiServer : StandIns.JsonStandInServer
    {
        private readonly string _dataFolder;
        private readonly string _authorization;

        public FlexiPayApiServer(int port, string token, string dataFolder) : base(port)
        {
            _dataFolder = dataFolder;
            _authorization = "Bearer " + token;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: FlexiPayApi PORT TOKEN DATAFOLDER");
                return;
            }
            Serve(new FlexiPayApiServer(int.Parse(args[0]), args[1], args[2]), $"FlexiPay API stand-in on http://127.0.0.1:{args[0]}/ serving {args[2]}");
        }

        protected override int Respond(HttpListenerRequest request, out JToken answer)
        {
            answer = null;
            return request.Headers["Authorization"] != _authorization ? 401 : Answer(request, out answer);
        }

        /// <summary>
        /// directories, directories/{dir}/{resource}?field=value and directories/{dir}/{resource}/{payroll_ref}.
        /// pay_codes answers the first record matching the query as one object.
        /// </summary>
        private int Answer(HttpListenerRequest request, out JToken answer)
        {
            answer = null;
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            if (parts[0] != "directories")
                return 404;
            if (parts.Length == 1)
            {
                answer = new JArray(Directory.GetDirectories(_dataFolder).Select(Path.GetFileName).OrderBy(name => name));
                return 200;
            }

            var file = parts.Length >= 3 ? Path.Combine(_dataFolder, parts[1], parts[2] + ".json") : null;
            if (file == null || !File.Exists(file))
                return 404;

            var items = JArray.Parse(File.ReadAllText(file)).Children<JObject>().ToList();
            foreach (var key in request.QueryString.AllKeys)
                items = items.Where(item => (string)item[key] == request.QueryString[key]).ToList();

            if (parts.Length == 4)
                answer = items.FirstOrDefault(item => (string)item["payroll_ref"] == parts[3]);
            else if (parts[2] == "pay_codes")
                answer = items.FirstOrDefault() ?? new JObject();
            else
                answer = new JArray(items);
            return answer == null ? 404 : 200;
        }
    }
}
