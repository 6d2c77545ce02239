// Stand-in for the Quanelin API, which can't be had here: a small HTTP server on 127.0.0.1 that
// answers the payroll and employee calls from a folder holding payrolls.json and employees.json.
// Each payroll and employee keeps its values by variable number ("310", or "3330:2" for a cross
// reference); an export answers the values of the variables it asks for, in the order asked.
// A payroll's "objects" lists, by base file type, the objects an export of that type returns; an
// employee's "objects" its rows of each base file type but the employee itself (0), none where it
// holds none, each answered after the other with the employee's own values beside its own, and only
// those the export's date criteria select. An item's "blank" is the value its unset variables
// answer (the API gives "0000-00-00" for a blank date).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

namespace QuanelinApi
{
    public class QuanelinApiServer : StandIns.JsonStandInServer
    {
        private readonly string _dataFolder;

        public QuanelinApiServer(int port, string dataFolder) : base(port)
        {
            _dataFolder = dataFolder;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: QuanelinApi PORT DATAFOLDER");
                return;
            }
            Serve(new QuanelinApiServer(int.Parse(args[0]), args[1]), $"Quanelin API stand-in on http://127.0.0.1:{args[0]}/ serving {args[1]}");
        }

        protected override int Respond(HttpListenerRequest httpRequest, out JToken answer)
        {
            var body = new StreamReader(httpRequest.InputStream).ReadToEnd();
            var path = httpRequest.Url.AbsolutePath.Trim('/');
            answer = null;
            try
            {
                var request = body.Length > 0 ? JObject.Parse(body) : new JObject();
                switch (httpRequest.HttpMethod + " " + path)
                {
                    case "GET payroll/GetAll":
                        answer = new JObject { ["getAllPayrollsResponse"] = new JArray(Items("payrolls").Select(p => Without(p, "variables", "objects", "blank"))) };
                        break;
                    case "POST payroll":
                        answer = ExportPayroll(request);
                        break;
                    case "POST employee/GetAll":
                        answer = new JObject { ["getAllEmployeesResponse"] = new JArray(Employees(request, request).Select(e => Without(e, "variables", "status", "payrollNumber", "blank"))) };
                        break;
                    case "POST employee":
                        answer = ExportEmployees(request);
                        break;
                }
            }
            catch (JsonException)
            {
            }

            return answer == null ? 400 : 200;
        }

        private JObject ExportPayroll(JObject request)
        {
            var payroll = Items("payrolls").FirstOrDefault(p => (long)p["payrollNumber"] == (long)request["payrollNumber"]);
            var layout = (JObject)request["exportLayoutPayroll"];
            if (payroll == null)
                return new JObject { ["payrollNumber"] = request["payrollNumber"], ["successIndicator"] = false, ["errorMessage"] = "No such payroll." };

            var objects = payroll["objects"]?[(string)layout["baseFileType"]] as JArray ?? new JArray(payroll["variables"] ?? new JObject());
            return new JObject
            {
                ["payrollNumber"] = payroll["payrollNumber"],
                ["successIndicator"] = true,
                ["payrollObjects"] = new JArray(objects.Select(o => new JObject { ["exportVariableValues"] = Values((JObject)o, layout, (string)payroll["blank"]) }))
            };
        }

        private JObject ExportEmployees(JObject request)
        {
            var layout = (JObject)request["exportLayout"];
            var employees = Employees(request, new JObject { ["getLive"] = layout["includeLive"], ["getLeaver"] = layout["includeLeaver"], ["getArchived"] = layout["includeArchived"] }).ToList();
            var wanted = (request["getEmployees"] as JArray)?.Select(e => (string)e["employeeNumber"]).ToList();
            return new JObject
            {
                ["getEmployeesExport"] = new JArray(employees.Where(e => wanted == null || wanted.Contains((string)e["employeeNumber"])).Select(e => new JObject
                {
                    ["quanelinEmployeeID"] = e["quanelinEmployeeID"],
                    ["employeeNumber"] = e["employeeNumber"],
                    ["niNumber"] = e["niNumber"],
                    ["dateOfBirth"] = e["dateOfBirth"],
                    ["successIndicator"] = true,
                    ["exportVariableValues"] = new JArray(Rows(e, layout).SelectMany(row => Values(row, layout, (string)e["blank"])))
                }))
            };
        }

        /// <summary>
        /// The employee's rows of the layout's base file type that its criteria select: a P11
        /// history row by its pay date (4520) within the pay history dates, any row by each
        /// selection variable's date within its limits.
        /// </summary>
        private static IEnumerable<JObject> Rows(JObject employee, JObject layout)
        {
            var type = (string)layout["baseFileType"];
            var rows = type == "0" ? new[] { new JObject() } : (employee["objects"]?[type] as JArray ?? new JArray()).Cast<JObject>();
            var criteria = layout["exportCriteria"] as JObject ?? new JObject();
            var limits = (criteria["exportSelectionCriteria"] as JArray ?? new JArray()).Select(c => (Key(c), (string)c["lowerLimit"], (string)c["upperLimit"])).ToList();
            if (criteria["payHistoryStartDate"]?.Type == JTokenType.String)
                limits.Add(("4520", (string)criteria["payHistoryStartDate"], (string)criteria["payHistoryEndDate"]));
            return rows.Select(r =>
            {
                var row = (JObject)(employee["variables"] ?? new JObject()).DeepClone();
                row.Merge(r);
                return row;
            }).Where(row => limits.All(l => Date((string)row[l.Item1]) is DateTime date && date >= Date(l.Item2) && date <= Date(l.Item3)));
        }

        private static DateTime? Date(string text)
        {
            return DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "dd-MM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// The employees of the request's payroll whose status the flags ask for.
        /// </summary>
        private System.Collections.Generic.IEnumerable<JObject> Employees(JObject request, JObject flags)
        {
            return Items("employees").Where(e => (long)e["payrollNumber"] == (long)request["payrollNumber"]
                && ((string)e["status"] == "leaver" ? (bool?)flags["getLeaver"] == true
                    : (string)e["status"] == "archived" ? (bool?)flags["getArchived"] == true
                    : (bool?)flags["getLive"] != false));
        }

        private static JArray Values(JObject values, JObject layout, string blank)
        {
            return new JArray(((JArray)layout["exportVariables"]).Select(v =>
            {
                if (v.Type == JTokenType.Null)
                    return new JObject { ["value"] = blank ?? "" };
                return new JObject { ["value"] = (string)values[Key(v)] ?? blank ?? "" };
            }));
        }

        private static string Key(JToken variable)
        {
            return (long)variable["variableNumberXRef"] == 0 ? (string)variable["variableNumber"] : $"{variable["variableNumber"]}:{variable["variableNumberXRef"]}";
        }

        private JObject[] Items(string file)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(_dataFolder, file + ".json"))).Children<JObject>().ToArray();
        }

        private static JObject Without(JObject item, params string[] names)
        {
            var copy = (JObject)item.DeepClone();
            foreach (var name in names)
                copy.Remove(name);
            return copy;
        }
    }
}
